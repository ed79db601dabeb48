#!/usr/bin/env bash
# Registers the PDF reader stand-in (pdfreader.py) in Mono's registry as the installed
# Adobe Reader (AcroRd32.exe) and Foxit Reader (foxitreader.exe), under App Paths, where the
# program looks readers up; "uninstall" removes both entries. Needs root (/etc/mono/registry).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
paths="/etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/app paths"
case "${1:-}" in
install)
  chmod +x "$here/pdfreader.py"
  for reader in acrord32.exe foxitreader.exe; do
    mkdir -p "$paths/$reader"
    printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$here/pdfreader.py" > "$paths/$reader/values.xml"
  done ;;
uninstall)
  rm -rf "$paths/acrord32.exe" "$paths/foxitreader.exe" ;;
*)
  echo "usage: $0 install|uninstall" >&2; exit 2 ;;
esac
