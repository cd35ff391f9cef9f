#!/usr/bin/env bash
# Makes sure a local MariaDB (Debian's package) runs, with the login `insider`/`insider`.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null 2>&1; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server mariadb-client >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
	service mariadb start >/dev/null 2>&1 || (mkdir -p /run/mysqld && chown mysql /run/mysqld && (mariadbd-safe --user=mysql >/dev/null 2>&1 &))
	for i in $(seq 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -uroot <<'SQL'
CREATE USER IF NOT EXISTS 'insider'@'localhost' IDENTIFIED BY 'insider';
CREATE USER IF NOT EXISTS 'insider'@'127.0.0.1' IDENTIFIED BY 'insider';
GRANT ALL PRIVILEGES ON *.* TO 'insider'@'localhost' WITH GRANT OPTION;
GRANT ALL PRIVILEGES ON *.* TO 'insider'@'127.0.0.1' WITH GRANT OPTION;
SQL
