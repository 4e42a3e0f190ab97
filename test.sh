#!/usr/bin/env bash
# Installs and builds (setup.sh), then runs the tests under Mono with an X display.
source "$(dirname "$0")/setup.sh"
xvfb-run -a dotnet test TorrovikKeyboard.slnx --no-build -e LD_PRELOAD="$winapi_preload"
