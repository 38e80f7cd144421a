#!/usr/bin/env bash
# Builds everything and runs the tests under Mono and Xvfb; results in tests/results.xml.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build InfoCenter.sln -c Release -nologo -v q || exit 1
RUNNER=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
cd tests/InfoCenter.Tests/bin/Release/net48
MONO_IOMAP=all xvfb-run -a mono "$RUNNER" InfoCenter.Tests.dll -nologo -noshadow -xml ../../../../results.xml
