#!/usr/bin/env bash
# Builds the whole solution and runs every test against a local MariaDB.
set -euo pipefail
cd "$(dirname "$0")/.."
bash tools/db.sh
dotnet build Insider.sln -nologo -v q
out=$(mktemp)
set +e
dotnet test tests/Insider.Tests/Insider.Tests.csproj --no-build -nologo 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
set -e
count() { grep -Eo "$1: +[0-9]+" "$out" | awk '{s+=$2} END {print s+0}'; }
echo "Tests: $(count Passed) passed, $(count Failed) failed"
rm -f "$out"
exit $rc
