#!/usr/bin/env bash
# Starts the program: builds it, runs the server stand-in in the background (its log, with the
# mail it sends, goes to server.log), then the stand-in device with the app on its first screen.
set -e
cd "$(dirname "$0")"
dotnet build BraleDex.sln -v q -nologo > /dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll > server.log 2>&1 &
servidor=$!
trap 'kill $servidor 2>/dev/null' EXIT
until (echo > /dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.2; done
dotnet stubs/Device/bin/Debug/net10.0/Device.dll
