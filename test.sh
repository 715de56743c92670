#!/usr/bin/env bash
# Builds everything, then runs the tests under Mono inside Xvfb; prints "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
dotnet build All.slnx -c Release -nologo -v quiet -clp:ErrorsOnly || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
xvfb-run -a mono "$runner" tests/bin/Release/net48/Tests.dll -parallel none -noappdomain "$@" 2>&1 | tee "$log"
status=$?
summary=$(grep -E 'Total: [0-9]+' "$log" | tail -n 1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
rm -f "$log"
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$(( total - failed - errors - skipped )) passed, $(( failed + errors )) failed"
exit $status
