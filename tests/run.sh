#!/usr/bin/env bash
# Sets up the machine, builds the library and its tests, and runs the tests under Mono inside
# Xvfb, one at a time. Fails when a test fails.
set -e
cd "$(dirname "$0")/.."
bash stubs/setup.sh
dotnet build tests/CreatePS.Tests.csproj -nologo -v q
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/CreatePS.Tests.dll -parallel none -noshadow "$@"
