#!/usr/bin/env bash
# Builds WorkPlatform and starts it under Mono (under Xvfb when no DISPLAY is set).
# Its data lives beside the program: src/WorkPlatform/bin/Debug/net48/UserData.
set -eu
cd "$(dirname "$0")"
export LANG=C.UTF-8 MONO_IOMAP=all DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1

dotnet build src/WorkPlatform/WorkPlatform.csproj -nologo -v q -clp:ErrorsOnly
exe=src/WorkPlatform/bin/Debug/net48/WorkPlatform.exe

if [ -n "${DISPLAY:-}" ]; then
    exec mono "$exe" "$@"
else
    exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$exe" "$@"
fi
