#!/usr/bin/env bash
# Builds and runs every test. The Modbus RTU tests open socat pty pairs, so the serial-line
# stand-in (stubs/SerialLine) is built and preloaded for the test run. The test projects run one at a
# time (-m:1): they share the test host's user settings file and the stand-ins' fixed ports.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p stubs/SerialLine/bin
gcc -shared -fPIC -o stubs/SerialLine/bin/libserialline.so stubs/SerialLine/serialline.c -ldl
dotnet build FenleLix.slnx
# Every run starts from the programs' default user settings (the test host keeps them per user).
rm -rf "$HOME/.local/share/Mono development team"/TestHost*
LD_PRELOAD="$PWD/stubs/SerialLine/bin/libserialline.so" dotnet test FenleLix.slnx --no-build -m:1 "$@" -- RunConfiguration.DisableAppDomain=true
