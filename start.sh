#!/usr/bin/env bash
# Builds, then serves the Vacation page on localhost with the stand-ins of stubs/: the NAV server
# on 7777, fastcgi-mono-server4 and nginx. Ctrl-C stops all three.
# Usage: ./start.sh [--no-build]; PORT (default 8080) and FCGI_PORT (9000) may be set.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
[ "$1" = --no-build ] || dotnet build -nologo -v q
RUN=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$RUN"' EXIT
trap 'exit' INT TERM
sed -e "s|@RUN@|$RUN|; s|@SITE@|$PWD/002_Vacation/src|; s|@STUBS@|$PWD/stubs|" \
    -e "s|@PORT@|$PORT|; s|@FCGI@|$FCGI_PORT|" stubs/nginx.conf > "$RUN/nginx.conf"
mono stubs/NavServer/bin/Debug/net48/NavServer.exe 7777 &
fastcgi-mono-server4 /applications=/:002_Vacation/src /socket=tcp:127.0.0.1:$FCGI_PORT &
nginx -p "$RUN" -c "$RUN/nginx.conf" &
echo "Vacation page: http://localhost:$PORT/Vacation.aspx (user alice or bob, password vacation)"
wait
