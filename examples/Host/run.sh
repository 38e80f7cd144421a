#!/bin/sh
# Stand-in for the native host: starts examples/Host as built by `dotnet build InfoCenter.sln` (the newer of Debug and Release). Usage: run.sh [--keep] calls.txt
DIR="$(cd "$(dirname "$0")" && pwd)"
EXE="$(ls -t "$DIR"/bin/Debug/net48/Host.exe "$DIR"/bin/Release/net48/Host.exe 2>/dev/null | head -n 1)"
[ -n "$EXE" ] || { echo "run.sh: Host.exe not built (dotnet build InfoCenter.sln)" >&2; exit 2; }
exec xvfb-run -a mono "$EXE" "$@"
