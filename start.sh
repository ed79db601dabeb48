#!/usr/bin/env bash
# Builds and starts the program under Mono (under xvfb-run where there is no display), with the
# stand-ins running: the panel stand-in (shop.test:8443), the PDF reader (printouts in .run/printouts),
# the native device libraries, the device
# journal, a local event log and a settings folder of its own, all under .run/. Needs root (the
# panel stand-in's CA and hosts lines, undone on exit).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build FENROREX.Fiskalizator.slnx -nologo -v q -clp:ErrorsOnly
stubs/natives.sh
run="$PWD/.run"
mkdir -p "$run"
export PANEL_DIR="$run/panel"
trap 'stubs/panel/run.sh stop; stubs/pdfreader/run.sh uninstall' EXIT
stubs/panel/run.sh start
stubs/pdfreader/run.sh install
export PDFREADER_OUTPUT="${PDFREADER_OUTPUT:-$run/printouts}" FISKALIZATOR_DATA_DIR="${FISKALIZATOR_DATA_DIR:-$run/settings}" FISKAL_JOURNAL="${FISKAL_JOURNAL:-$run/journal.txt}" \
  MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$run/eventlog" LD_LIBRARY_PATH="$PWD/stubs/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
display=()
[ -n "${DISPLAY:-}" ] || display=(xvfb-run -a -s "-screen 0 1280x1024x24")
"${display[@]}" mono 006_FENROREXFiskalizator/bin/Debug/net48/FENROREX.Fiskalizator.exe "$@"
