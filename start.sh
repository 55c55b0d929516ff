#!/usr/bin/env bash
# Starts the game: the server stand-in on 127.0.0.1:$GAME_SERVER_PORT and the host example against it.
# Arguments go to the host example (`--script` runs the fixed session and exits); with one, new accounts skip the tutorial.
set -euo pipefail
cd "$(dirname "$0")"
export GAME_SERVER_PORT="${GAME_SERVER_PORT:-5080}"
build=$(dotnet build Game.slnx -v q -nologo 2>&1) || { grep -E ": error " <<<"$build" | sort -u || echo "$build"; echo "start.sh: the build failed"; exit 1; }
# The server keeps its players beside the host's PlayerPrefs, so a saved login finds its account again.
data="${UNITY_STANDIN_DATA:-${TMPDIR:-/tmp}/unity-standin/Game}"
mkdir -p "$data"
# With an argument (the scripted session) new accounts start with the tutorial done.
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$GAME_SERVER_PORT" --state "$data/server-state.json" ${1:+--tutorial -1} >"$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
listening=
# It says when it listens (a connection probe while .NET's HttpListener starts can crash it).
for _ in $(seq 150); do grep -q "^GameServer listening" "$data/server.log" && { listening=1; break; }; kill -0 $server 2>/dev/null || break; sleep 0.2; done
[ -n "$listening" ] || { cat "$data/server.log"; echo "start.sh: the server stand-in never listened on 127.0.0.1:$GAME_SERVER_PORT"; exit 1; }
dotnet examples/Host/bin/Debug/net10.0/Host.dll "$@"
