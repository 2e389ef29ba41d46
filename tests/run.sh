#!/usr/bin/env bash
# Runs the built tests with the xunit console runner under mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
run=(timeout 1200 xvfb-run -a mono "$runner" tests/FFXIV_ACT_Plugin.Tests/bin/Debug/net48/FFXIV_ACT_Plugin.Tests.dll "$@")
output=$(mktemp)
status=0
"${run[@]}" 2>&1 | tee "$output" || status=$?
# On a machine that had just installed Xvfb, its first run once refused mono's connection: run again.
if grep -q "Could not open display" "$output"; then
  status=0
  "${run[@]}" || status=$?
fi
rm -f "$output"
exit $status
