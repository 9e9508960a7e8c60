#!/usr/bin/env bash
# Builds everything and runs all tests under Mono inside Xvfb (MariaDB must be running: see .ci/run).
set -eu
cd "$(dirname "$0")"
dotnet build VelviDor.slnx -c Release -nologo -v q
cd tests/VelviDor.Tests/bin/Release/net48
MONO_IOMAP=all xvfb-run -a mono xunit.console.exe VelviDor.Tests.dll -parallel none -noshadow
