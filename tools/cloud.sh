#!/usr/bin/env bash
# Starts the cloud stand-in (stubs/CloudServer) in the background and waits until it answers.
# Usage: bash tools/cloud.sh DATA_FOLDER [PORT=5180] [S3_PORT=5181]; CLOUD_NO_BUILD=1 skips the build.
# Its process id goes to DATA_FOLDER/server.pid, its log to DATA_FOLDER/server.log.
set -euo pipefail
cd "$(dirname "$0")/.."
data=$(mkdir -p "$1" && cd "$1" && pwd); port=${2:-5180}; s3port=${3:-5181}
if [ -z "${CLOUD_NO_BUILD:-}" ]; then dotnet build stubs/CloudServer/CloudServer.csproj -nologo -v q >/dev/null; fi
nohup dotnet stubs/CloudServer/bin/Debug/net10.0/CloudServer.dll --CLOUD_PORT "$port" --CLOUD_S3_PORT "$s3port" \
	--CLOUD_DATA "$data" >"$data/server.log" 2>&1 &
echo $! >"$data/server.pid"
for i in $(seq 60); do
	if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && (exec 3<>"/dev/tcp/127.0.0.1/$s3port") 2>/dev/null; then
		echo "Cloud stand-in: http://127.0.0.1:$port (S3 http://127.0.0.1:$s3port), data $data, pid $(cat "$data/server.pid")"
		exit 0
	fi
	kill -0 "$(cat "$data/server.pid")" 2>/dev/null || break
	sleep 0.5
done
echo "Cloud stand-in did not start; see $data/server.log" >&2
exit 1
