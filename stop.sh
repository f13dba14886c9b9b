#!/usr/bin/env bash
# Stops what start.sh started: nginx, the FastCGI server and MariaDB.
RUN=/tmp/dranevan
[ -f $RUN/nginx.pid ] && kill "$(cat $RUN/nginx.pid)" 2>/dev/null
[ -f $RUN/fastcgi.pid ] && kill "$(cat $RUN/fastcgi.pid)" 2>/dev/null
rm -f $RUN/nginx.pid $RUN/fastcgi.pid
service mariadb stop >/dev/null 2>&1
exit 0
