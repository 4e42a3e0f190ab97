#!/usr/bin/env bash
# Installs what a clean machine lacks, then builds everything, stand-ins included.
# Sourced by test.sh and start.sh.
set -e
cd "$(dirname "${BASH_SOURCE[0]}")"

if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth
fi

dotnet build TorrovikKeyboard.slnx

# The Windows API stand-in: one library under each name that Mono looks for, kernel32's
# CreateFile found through LD_PRELOAD.
winapi=stubs/winapi/bin
mkdir -p $winapi
gcc -shared -fPIC -Wall -O2 -o $winapi/libwinapi.so stubs/winapi/winapi.c -lpthread -ldl
for name in hid setupapi user32; do ln -sf libwinapi.so $winapi/lib$name.so; done
export LD_LIBRARY_PATH="$PWD/$winapi${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# Preloaded into Mono alone (test host and program), not into dotnet's own processes.
winapi_preload="$PWD/$winapi/libwinapi.so"
export MONO_IOMAP=all
