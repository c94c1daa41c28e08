#!/usr/bin/env bash
# Stand-in for the engine's player: starts the game server stand-in and the player together. The player
# takes its commands on standard input (screen, click, type, drag, wait, quit); the server stops with it.
set -euo pipefail
cd "$(dirname "$0")/../.."
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q >&2
dotnet build stubs/Player/Player.csproj -nologo -v q >&2
port="${GAME_SERVER_PORT:-7870}"
GAME_SERVER_PORT="$port" dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll >&2 &
server=$!
trap 'kill "$server" 2>/dev/null' EXIT
for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.1
done
GAME_SERVER_URL="${GAME_SERVER_URL:-ws://127.0.0.1:$port/}" dotnet stubs/Player/bin/Debug/net10.0/Player.dll
