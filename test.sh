#!/usr/bin/env bash
# Builds everything and runs all tests under Mono and Xvfb, with the service stand-in running.
set -euo pipefail
cd "$(dirname "$0")"
bash prepare.sh
bash stubs/AccessControlStandIn/start.sh
trap 'bash stubs/AccessControlStandIn/stop.sh' EXIT
export MONO_IOMAP=all
xvfb-run -a dotnet test PANRServ.slnx
