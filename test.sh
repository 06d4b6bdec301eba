#!/usr/bin/env bash
# Builds the whole suite and runs every test under Mono on a virtual display. The modem-line
# library (stubs/modemlines.c) lets the serial tests open a pty as a serial port.
set -e
cd "$(dirname "$0")"
dotnet build Suite.sln
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
LD_PRELOAD=$PWD/stubs/KDevice/bin/Debug/net48/modemlines.so MONO_IOMAP=all FONTCONFIG_FILE=$PWD/fonts.conf xvfb-run -a \
    mono "$packages"xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll "$@"
