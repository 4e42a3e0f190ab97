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
