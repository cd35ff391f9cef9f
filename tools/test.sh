#!/usr/bin/env bash
# Builds the whole solution and runs every test against a local MariaDB.
set -euo pipefail
cd "$(dirname "$0")/.."
bash tools/db.sh
# A fresh test database with Insider's schema, and a hosted "client database" for the tests that
# reach one through a server's service login.
mariadb -uroot -e "DROP DATABASE IF EXISTS insider_test; CREATE DATABASE insider_test CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;"
mariadb -uroot insider_test < Insider.Core/src/Schema/insider.sql
mariadb -uroot -e "DROP DATABASE IF EXISTS insider_client_test; CREATE DATABASE insider_client_test CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;"
mariadb -uroot insider_client_test < stubs/CloudServer/client_database.sql
dotnet build Insider.sln -nologo -v q
# The cloud stand-in on fixed test ports with a fresh data folder, stopped when the script ends.
cloud_data=$(mktemp -d)
CLOUD_NO_BUILD=1 bash tools/cloud.sh "$cloud_data" 5190 5191
trap 'kill "$(cat "$cloud_data/server.pid")" 2>/dev/null; rm -rf "$cloud_data"' EXIT
export INSIDER_CLOUD_URL=http://127.0.0.1:5190 INSIDER_CLOUD_S3_URL=http://127.0.0.1:5191 INSIDER_CLOUD_DATA="$cloud_data"
out=$(mktemp)
set +e
dotnet test tests/Insider.Tests/Insider.Tests.csproj --no-build -nologo 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
set -e
count() { grep -Eo "$1: +[0-9]+" "$out" | awk '{s+=$2} END {print s+0}'; }
echo "Tests: $(count Passed) passed, $(count Failed) failed"
rm -f "$out"
exit $rc
