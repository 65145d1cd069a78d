#!/usr/bin/env bash
# Stops the stand-in that start.sh started.
cd "$(dirname "$0")"
if [ -f run/standin.pid ]; then
  kill "$(cat run/standin.pid)" 2>/dev/null || true
  rm -f run/standin.pid
fi
