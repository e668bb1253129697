#!/usr/bin/env bash
# Starts the DORDANOR exchange stand-in in the background and waits until it answers:
#   stubs/DordanorService/run.sh [--store DIR]
#   stubs/DordanorService/run.sh stop
# It runs setup.sh (certificate and trust) and builds first. Log: server.log, process id:
# server.pid, both in this folder.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
cd "$here"

if [ -s server.pid ] && kill -0 "$(cat server.pid)" 2>/dev/null; then
	if [ "${1:-}" = "stop" ]; then
		pid="$(cat server.pid)"
		kill "$pid"
		for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
		rm -f server.pid
		echo "run.sh: stopped"
		exit 0
	fi
	echo "run.sh: already running (process $(cat server.pid))"
	exit 0
fi
[ "${1:-}" != "stop" ] || { rm -f server.pid; echo "run.sh: not running"; exit 0; }

./setup.sh
dotnet build -c Release -nologo -v quiet DordanorService.csproj >/dev/null

url="https://127.0.0.1:8443"
nohup dotnet bin/Release/net10.0/DordanorService.dll "$@" >server.log 2>&1 &
echo $! >server.pid

for _ in $(seq 1 60); do
	if curl -s -o /dev/null --cacert cert/localhost.crt "$url/api/token"; then
		echo "run.sh: DORDANOR stand-in answers at $url (process $(cat server.pid))"
		exit 0
	fi
	kill -0 "$(cat server.pid)" 2>/dev/null || break
	sleep 1
done
echo "run.sh: the stand-in did not answer at $url; server.log:" >&2
cat server.log >&2
exit 1
