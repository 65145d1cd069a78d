#!/usr/bin/env bash
# Starts the access-control service stand-in (Program.cs) unless it already answers: makes its
# self-signed certificate for localhost (never committed) and puts it in the system store, so that
# Mono trusts it, then runs it in the background on https://localhost:$STANDIN_PORT, with the output
# listener on 127.0.0.1:$STANDIN_OUTPUT_PORT. Its log is run/standin.log.
set -euo pipefail
cd "$(dirname "$0")"
export STANDIN_PORT="${STANDIN_PORT:-8443}" STANDIN_OUTPUT_PORT="${STANDIN_OUTPUT_PORT:-1234}"
if curl -skf "https://localhost:$STANDIN_PORT/standin/health" >/dev/null 2>&1; then
  exit 0
fi
mkdir -p run
if [ ! -f run/standin.pem ]; then
  # A subject of its own, so that Mono's store never mixes it up with an earlier stand-in certificate.
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=localhost/O=PANRServ stand-in/OU=$(date +%s%N)" \
    -addext "subjectAltName=DNS:localhost" -keyout run/standin-key.pem -out run/standin.pem 2>/dev/null
fi
if ! cmp -s run/standin.pem /usr/local/share/ca-certificates/panrserv-standin.crt; then
  cp run/standin.pem /usr/local/share/ca-certificates/panrserv-standin.crt
  update-ca-certificates >/dev/null 2>&1
fi
dotnet build -v q -nologo -o run/bin >/dev/null
ASPNETCORE_Kestrel__Certificates__Default__Path="$PWD/run/standin.pem" \
ASPNETCORE_Kestrel__Certificates__Default__KeyPath="$PWD/run/standin-key.pem" \
  nohup dotnet run/bin/AccessControlStandIn.dll --urls "https://localhost:$STANDIN_PORT" >run/standin.log 2>&1 &
echo $! >run/standin.pid
for _ in $(seq 1 60); do
  if curl -skf "https://localhost:$STANDIN_PORT/standin/health" >/dev/null 2>&1; then
    exit 0
  fi
  sleep 0.5
done
echo "the stand-in did not start; see $PWD/run/standin.log" >&2
exit 1
