#!/usr/bin/env bash
# Builds every project and the native device stand-ins, starts the shop-panel and PDF-reader stand-ins, runs all
# tests under Mono (WinForms under Xvfb) and ends with "N passed, N failed". Needs root (the
# panel stand-in's CA and hosts lines, the reader's registry entries, undone on exit).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build FENROREX.Fiskalizator.slnx -nologo -v q -clp:ErrorsOnly
stubs/natives.sh
run=$(mktemp -d)
export PANEL_DIR="$run/panel"
trap 'stubs/panel/run.sh stop; stubs/pdfreader/run.sh uninstall' EXIT
stubs/panel/run.sh start
stubs/pdfreader/run.sh install
export PDFREADER_OUTPUT="$run/printouts" MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$run/eventlog" LD_LIBRARY_PATH="$PWD/stubs/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow -xml "$run/result.xml" || true
python3 - "$run/result.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
passed, failed = int(a.get('passed')), int(a.get('failed')) + int(a.get('errors') or 0)
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or not passed else 0)
PY
