#!/usr/bin/env bash
# Installs what is missing, starts MariaDB, creates the database, builds the site and serves it at
# http://127.0.0.1:8080/ (fastcgi-mono-server4 behind nginx). stop.sh stops the site again.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
RUN=/tmp/dranevan
export MONO_IOMAP=all

need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v fastcgi-mono-server4 >/dev/null || need="$need mono-fastcgi-server4"
command -v nginx >/dev/null || need="$need nginx-light"
command -v mysqld >/dev/null || need="$need mariadb-server"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

mariadb-admin ping >/dev/null 2>&1 || service mariadb start >/dev/null
mariadb -e "CREATE DATABASE IF NOT EXISTS dranevan CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'dranevan'@'localhost' IDENTIFIED BY 'dranevan';
  CREATE USER IF NOT EXISTS 'dranevan'@'127.0.0.1' IDENTIFIED BY 'dranevan';
  GRANT ALL ON dranevan.* TO 'dranevan'@'localhost';
  GRANT ALL ON dranevan.* TO 'dranevan'@'127.0.0.1';"
if [ -z "$(mariadb -N dranevan -e 'SHOW TABLES')" ]; then
  mariadb dranevan < 002_DraneVan/src/App_Data/schema.sql
fi

dotnet build 002_DraneVan/src/DraneVan.Web.csproj -nologo -v q -clp:ErrorsOnly

mkdir -p $RUN/tmp
if [ ! -f $RUN/fastcgi.pid ] || ! kill -0 "$(cat $RUN/fastcgi.pid)" 2>/dev/null; then
  nohup fastcgi-mono-server4 /applications=/:$ROOT/002_DraneVan/src/ /socket=tcp:127.0.0.1:9000 \
    > $RUN/fastcgi.log 2>&1 &
  echo $! > $RUN/fastcgi.pid
fi
[ -f $RUN/nginx.pid ] && kill -0 "$(cat $RUN/nginx.pid)" 2>/dev/null || nginx -p $RUN/ -c $ROOT/deploy/nginx.conf

for i in $(seq 1 120); do
  curl -fs -o /dev/null http://127.0.0.1:8080/default.aspx && { echo "DraneVan: http://127.0.0.1:8080/"; exit 0; }
  sleep 1
done
echo "the site did not answer; see $RUN/fastcgi.log" >&2
exit 1
