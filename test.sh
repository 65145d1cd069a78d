#!/usr/bin/env bash
# Builds everything and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
bash prepare.sh
export MONO_IOMAP=all
xvfb-run -a dotnet test PANRServ.slnx
