#!/usr/bin/env bash
# Starts the service stand-in when it is not running, builds PANRServ and starts it under Mono, on the
# current display or, without one, under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
bash prepare.sh
bash stubs/AccessControlStandIn/start.sh
dotnet build PANRServ/PANRServ.csproj -v q -nologo
export MONO_IOMAP=all
export PATH="$PWD/stubs/bin:$PATH"
cd PANRServ/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then
  exec mono PANRServ.exe
else
  exec xvfb-run -a -s "-screen 0 1280x800x24" mono PANRServ.exe
fi
