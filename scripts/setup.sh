#!/usr/bin/env bash
# Installs what is missing, starts a MariaDB server of the project's own (data in .mariadb/, bound
# to localhost), creates the database obnoto and its user, loads src/obnoto.sql and builds.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v mariadbd >/dev/null || missing+=(mariadb-server)
command -v ffmpeg >/dev/null || missing+=(ffmpeg)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

data="$root/.mariadb"
sock="$data/mysqld.sock"
sql() { mariadb --socket="$sock" -uroot "$@"; }
if ! mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1; then
  if [ ! -d "$data/db/mysql" ]; then
    mariadb-install-db --user=root --datadir="$data/db" --lower_case_table_names=1 >/dev/null
  fi
  nohup mariadbd --user=root --datadir="$data/db" --socket="$sock" --pid-file="$data/mysqld.pid" \
    --bind-address=127.0.0.1 --port=3306 --lower_case_table_names=1 --skip-name-resolve \
    --log-error="$data/error.log" >/dev/null 2>&1 &
  for _ in $(seq 60); do
    mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
sql -e "CREATE DATABASE IF NOT EXISTS obnoto;
  CREATE USER IF NOT EXISTS 'obnoto'@'%' IDENTIFIED BY 'obnoto';
  GRANT ALL PRIVILEGES ON obnoto.* TO 'obnoto'@'%';"
sql obnoto < src/obnoto.sql

dotnet build src
