#!/usr/bin/env bash
# Starts the Information Exchange stand-in in the background (setup.sh, build, start) and waits
# until its FTP port (2121) and its HTTPS port (8444) answer: run.sh [--store DIR]. "run.sh stop" ends it.
# Log: server.log; process ID: server.pid (both beside this script).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
cd "$here"
pidfile="$here/server.pid"

running() { [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; }

if [ "${1:-}" = "stop" ]; then
	if running; then kill "$(cat "$pidfile")"; fi
	rm -f "$pidfile"
	exit 0
fi
if running; then
	echo "Information Exchange stand-in already running (pid $(cat "$pidfile"))."
	exit 0
fi

"$here/setup.sh"
dotnet build "$here/InfoExchange.csproj" -c Release -nologo -v quiet -o "$here/bin/out" >"$here/server.log" 2>&1 \
	|| { cat "$here/server.log"; exit 1; }
nohup dotnet "$here/bin/out/InfoExchange.dll" "$@" >>"$here/server.log" 2>&1 &
echo $! >"$pidfile"

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
for _ in $(seq 1 120); do
	if answers 2121 && answers 8444; then
		echo "Information Exchange stand-in running (pid $(cat "$pidfile")): ftp://localhost:2121, https://localhost:8444/InfoExchangeFileTransfer/InfoExchangeFileTransfer.asmx"
		exit 0
	fi
	if ! running; then break; fi
	sleep 0.5
done
echo "Information Exchange stand-in did not start; see $here/server.log:" >&2
tail -20 "$here/server.log" >&2
exit 1
