#!/usr/bin/env bash
# Builds the frame and runs it on this machine: MariaDB in Oracle mode (schema + seed) for Oracle,
# fastcgi-mono-server4 behind nginx for IIS, all on loopback, the app under the virtual path /frame.
#   bash run.sh test    build, start, run the tests, stop
#   bash run.sh start   build, start, print the sign-in URL and the seed's users (bash run.sh stop ends it)
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD RUN=$PWD/run DB_PORT=3399 FCGI_PORT=9099 WEB_PORT=8088
export FRAME_URL=http://127.0.0.1:$WEB_PORT/frame

install() {
  local missing=()
  for p in mono-devel mono-fastcgi-server4 nginx-light mariadb-server; do
    dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
  done
  if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
  fi
}

stop() {
  for p in nginx fastcgi mariadb; do
    [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
    rm -f "$RUN/$p.pid"
  done
  sleep 1
}

start_db() {
  mkdir -p "$RUN/db"
  local opts=(--user=root --datadir="$RUN/db" --lower-case-table-names=1)
  [ -d "$RUN/db/mysql" ] || mariadb-install-db "${opts[@]}" --auth-root-authentication-method=normal >/dev/null
  mariadbd "${opts[@]}" --socket="$RUN/mysql.sock" --port=$DB_PORT --bind-address=127.0.0.1 \
    --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.log" --skip-name-resolve >/dev/null 2>&1 &
  for _ in $(seq 60); do mariadb-admin -S "$RUN/mysql.sock" ping >/dev/null 2>&1 && break; sleep 1; done
  local sql=(mariadb -S "$RUN/mysql.sock" -u root)
  "${sql[@]}" -e "DROP DATABASE IF EXISTS isor; CREATE DATABASE isor CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'isor'@'127.0.0.1' IDENTIFIED BY 'isor'; GRANT ALL ON isor.* TO 'isor'@'127.0.0.1';"
  "${sql[@]}" isor < db/schema.sql
  "${sql[@]}" isor < stubs/seed.sql
}

start_web() {
  mkdir -p "$RUN/nginx" /tmp/frame-mail
  fastcgi-mono-server4 --applications=/frame:"$ROOT/src" --socket=tcp:127.0.0.1:$FCGI_PORT \
    >"$RUN/fastcgi.log" 2>&1 &
  echo $! > "$RUN/fastcgi.pid"
  cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/nginx/body; fastcgi_temp_path $RUN/nginx/fastcgi;
  proxy_temp_path $RUN/nginx/proxy; uwsgi_temp_path $RUN/nginx/uwsgi; scgi_temp_path $RUN/nginx/scgi;
  server {
    listen 127.0.0.1:$WEB_PORT;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $ROOT/src\$fastcgi_script_name;
    }
  }
}
CONF
  nginx -c "$RUN/nginx.conf" -p "$RUN"
  for _ in $(seq 120); do
    curl -sf -A Mozilla/5.0 -o /dev/null "$FRAME_URL/pub/WebFormLogin2.aspx" && return; sleep 1
  done
  echo "the frame did not answer; see $RUN/fastcgi.log" >&2
  return 1
}

start() {
  install
  stop
  dotnet build examples/Example/Example.csproj -nologo -v q
  start_db
  start_web
}

case "${1:-}" in
  test)
    start
    trap stop EXIT
    dotnet test tests/Frame.Tests.csproj -nologo -v q
    ;;
  start)
    start
    echo "Sign-in: $FRAME_URL/pub/WebFormLogin2.aspx"
    echo "Users (name / password): novak / heslo1, svoboda / heslo2 (also automatic), dvorak / heslo3 (automatic only), admin / admin1 (administrator)"
    echo "Automatic sign-in: send the header X-Windows-User: DOMAIN\\svoboda. Stop with: bash run.sh stop"
    ;;
  stop) stop ;;
  *) echo "usage: bash run.sh test|start|stop" >&2; exit 2 ;;
esac
