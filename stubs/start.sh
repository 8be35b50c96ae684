#!/usr/bin/env bash
# Starts the game as a user would: the game server stand-in on 127.0.0.1, then the Player, which reads
# its commands (frames N, screen, click TEXT, tap X Y, drag X1 Y1 X2 Y2, wheel 1|-1, type TEXT, quit) from standard input.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-8080}
dotnet build stubs/Player/Player.csproj -nologo -v q >&2
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$port" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
export UNITY_HOSTS="gameserver.example=127.0.0.1:$port,ajax.googleapis.com=127.0.0.1:$port"
dotnet stubs/Player/bin/Debug/net10.0/Player.dll
