#!/usr/bin/env bash
# Starts the host stand-in on the sample's design file (or the design file given) with the add-in loaded; type key-ins
# (e.g. "EBDOCLCmd CreateOCLSectionModels"), one a line, and "exit" to end. The working copy is
# made once in sample/work (delete that folder to start afresh).
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
dotnet build "$root/stubs/MicroStation" -v q -nologo >&2
dotnet build "$root/src" -v q -nologo >&2
[ -f "$root/sample/work/EBDSettings.xml" ] || bash "$root/sample/prepare.sh" "$root/sample/work" >/dev/null
export MONO_IOMAP=all EBD_SETTINGS="$root/sample/work/EBDSettings.xml" PATH="$root/stubs/bin:$PATH"
run=(mono "$root/stubs/MicroStation/bin/Debug/MicroStation.exe" "${1:-$root/sample/work/OCL.dgn}" "$root/src/bin/Debug/milavan.BIMDesign.OCL.dll")
if [ -z "${DISPLAY:-}" ]; then run=(xvfb-run -a "${run[@]}"); fi
exec "${run[@]}"
