#!/usr/bin/env bash
# Starts Insider with what it needs: MariaDB with the database `insider` (schema, a `users` row for
# the login insider/insider, the S3 settings of the cloud stand-in), a hosted client database
# `insider_client` on a `servers` row, the cloud stand-in, then the program.
# Without QS_CONNECTION_STRING the program shows its launcher; with it, it opens directly.
set -euo pipefail
cd "$(dirname "$0")/.."
bash tools/db.sh
# The desktop's opener, for the links the program opens.
command -v xdg-open >/dev/null || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq xdg-utils >/dev/null
if ! mariadb -uroot -e "USE insider" 2>/dev/null; then
	mariadb -uroot -e "CREATE DATABASE insider CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci"
	mariadb -uroot insider < Insider.Core/src/Schema/insider.sql
	mariadb -uroot -e "CREATE DATABASE IF NOT EXISTS insider_client CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci"
	mariadb -uroot insider_client < stubs/CloudServer/client_database.sql
	mariadb -uroot insider <<'SQL'
INSERT INTO users (name, login, email, admin) VALUES ('Администратор', 'insider', 'insider@localhost', 1);
INSERT INTO servers (server_address, service_user, service_password, comment) VALUES ('127.0.0.1', 'insider', 'insider', 'Этот компьютер');
INSERT INTO base_parameters (name, str_value) VALUES
	('S3ServiceUrl', 'http://127.0.0.1:5181'), ('S3LogoBucket', 'logos'), ('S3AccessKey', 'insider'), ('S3SecretKey', 'insider');
SQL
fi
data=${INSIDER_CLOUD_DATA:-${XDG_DATA_HOME:-$HOME/.local/share}/insider-cloud}
if ! (exec 3<>/dev/tcp/127.0.0.1/5180) 2>/dev/null; then bash tools/cloud.sh "$data" 5180 5181; fi
export INSIDER_CLOUD_URL=http://127.0.0.1:5180
dotnet build Insider/Insider.csproj -nologo -v q >/dev/null
exec dotnet Insider/bin/Debug/net10.0/Insider.dll "$@"
