#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono and Xvfb; the last line is "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build Viewer.slnx -c Release -nologo -v q || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
# The tests write the user's folders and the registry as the program does: a fresh home and registry per run.
export HOME="$(mktemp -d)"
export MONO_REGISTRY_PATH="$HOME/registry"
rm -f tests/bin/results.xml
timeout 2400 xvfb-run -a mono "$runner" tests/bin/Release/net48/Tests.dll -noshadow -noappdomain -parallel none -xml tests/bin/results.xml "$@"
rc=$?
total=$(grep -o '<assembly [^>]*' tests/bin/results.xml 2>/dev/null | head -1)
passed=$(echo "$total" | grep -o 'passed="[0-9]*"' | grep -o '[0-9]*')
failed=$(echo "$total" | grep -o 'failed="[0-9]*"' | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-1} failed"
[ "$rc" -eq 0 ] && [ "${failed:-1}" -eq 0 ]
