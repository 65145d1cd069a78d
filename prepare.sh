#!/usr/bin/env bash
# Installs what a fresh machine lacks to build, test and start PANRServ: Mono (the net48 runtime)
# and Xvfb (a display for Windows Forms when there is none).
set -euo pipefail
missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v xvfb-run >/dev/null || missing+=(xvfb)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi
