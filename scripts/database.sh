#!/bin/bash
# The repository's database server: installs mariadb-server if missing, starts it on 127.0.0.1,
# creates the database and the user that the repository's connection settings name, and loads
# the schema of 006 (existing tables and rows are kept). Run or sourced by the test and start
# scripts; running it again changes nothing.
PMREP_DATABASE=${PMREP_DATABASE:-pmrep}
PMREP_USER=${PMREP_USER:-pmrep}
PMREP_PASSWORD=${PMREP_PASSWORD:-pmrep}
PMREP_PORT=${PMREP_PORT:-3306}
export PMREP_DATABASE PMREP_USER PMREP_PASSWORD PMREP_PORT

pmrep_root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"

if ! command -v mariadbd >/dev/null 2>&1 && ! command -v mysqld >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server mariadb-client >/dev/null
fi

if ! mariadb-admin --protocol=socket -uroot ping >/dev/null 2>&1; then
  if [ ! -d /var/lib/mysql/mysql ]; then
    mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  fi
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --user=mysql --bind-address=127.0.0.1 --port="$PMREP_PORT" >/dev/null 2>&1 &)
  for _ in $(seq 1 60); do
    mariadb-admin --protocol=socket -uroot ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb-admin --protocol=socket -uroot ping >/dev/null || { echo "MariaDB did not start" >&2; return 1 2>/dev/null || exit 1; }

mariadb --protocol=socket -uroot <<SQL
CREATE DATABASE IF NOT EXISTS \`$PMREP_DATABASE\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$PMREP_USER'@'127.0.0.1' IDENTIFIED BY '$PMREP_PASSWORD';
CREATE USER IF NOT EXISTS '$PMREP_USER'@'localhost' IDENTIFIED BY '$PMREP_PASSWORD';
GRANT ALL PRIVILEGES ON \`$PMREP_DATABASE\`.* TO '$PMREP_USER'@'127.0.0.1';
GRANT ALL PRIVILEGES ON \`$PMREP_DATABASE\`.* TO '$PMREP_USER'@'localhost';
FLUSH PRIVILEGES;
SQL
mariadb --protocol=socket -uroot "$PMREP_DATABASE" < "$pmrep_root/006_PelvoLinProcessModelerDatabase/sql/pmrep.sql"
