#!/usr/bin/env bash
# Builds the native device-library stand-ins into stubs/bin, where the test and start commands
# point LD_LIBRARY_PATH: libelzabdr.so (Elzab's elzabdr.dll) and libposcmbth.so (Posnet's libposcmbth.dll).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/libelzabdr.so elzabdr/elzabdr.c
gcc -shared -fPIC -O2 -o bin/libposcmbth.so poscmbth/poscmbth.c
