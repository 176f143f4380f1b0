#!/usr/bin/env bash
# Starts the game (example/, Unity's part) together with the server stand-in. A second game on
# this machine joins the server already running: bash example/play.sh --data player2.json
set -e
cd "$(dirname "$0")/.."
PORT=${PORT:-3000}
dotnet build example/Example.csproj -nologo -v q >&2
[ -d stubs/server/node_modules ] || (cd stubs/server && npm ci --no-audit --no-fund >&2)
if ! (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
    PORT=$PORT node stubs/server/server.js > server.log 2>&1 &
    trap "kill $!" EXIT
    until (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.2; done
fi
mono example/bin/Debug/net48/Example.exe --server "http://127.0.0.1:$PORT" "$@"
