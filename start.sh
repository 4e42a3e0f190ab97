#!/usr/bin/env bash
# Installs and builds when needed (setup.sh), then starts the program with the stand-ins: a copy of
# the sample stand-in folder (one connected keyboard) and the Windows API stand-in loaded.
source "$(dirname "$0")/setup.sh"
export KEYBOARD_STUB_DIR="$(mktemp -d)"
cp -r stubs/sample/. "$KEYBOARD_STUB_DIR"
echo "Stand-in folder: $KEYBOARD_STUB_DIR"
# Started from its output folder, the program finds the Definitions folder of its project.
cd TorrovikKeyboardProgrammer/bin/Debug/net48
if [ -n "$DISPLAY" ]; then
    LD_PRELOAD="$winapi_preload" mono TorrovikKeyboardProgrammer.exe
else
    xvfb-run -a env LD_PRELOAD="$winapi_preload" mono TorrovikKeyboardProgrammer.exe
fi
