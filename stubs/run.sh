#!/usr/bin/env bash
# Runs the command it is given against the server stand-in (stubs/server): maps the download host
# to this machine, starts the server on a copy of stubs/server/data, trusts its certificate through
# SSL_CERT_FILE, and stops the server afterwards. Needs root for /etc/hosts and port 443.
set -e
cd "$(dirname "$0")/.."
grep -q ' downloads.example$' /etc/hosts || echo '127.0.0.1 downloads.example' >> /etc/hosts
mkdir -p "$HOME/Documents"
export SERVER_DATA=$(mktemp -d)
cp -r stubs/server/data/. "$SERVER_DATA"
dotnet build stubs/server -nologo -v q -o "$SERVER_DATA/bin" > "$SERVER_DATA/build.log" || { cat "$SERVER_DATA/build.log"; exit 1; }
dotnet "$SERVER_DATA/bin/Server.dll" &
server=$!
trap 'kill $server' EXIT
until (echo > /dev/tcp/127.0.0.1/5080) 2>/dev/null; do kill -0 $server; sleep 0.2; done
cat /etc/ssl/certs/ca-certificates.crt "$SERVER_DATA/cert.pem" > "$SERVER_DATA/certificates.pem"
SSL_CERT_FILE="$SERVER_DATA/certificates.pem" "$@"
