#!/bin/bash
# Builds and serves the three web roots as one site on 127.0.0.1:8080 (fastcgi-mono-server4 behind nginx),
# with the servers they need (databases created anew). `scripts/start.sh stop` stops it all again.
# PORT/FCGI_PORT choose other ports; SITE_ONLY=1 leaves the servers alone; BUILD names what to build.
set -e
cd "$(dirname "$0")/.."
ROOT=$(pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
RUN=$ROOT/run/site-$PORT
[ -f scripts/db.sh ] && . scripts/db.sh

stop() {
  [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
  pkill -f "fastcgi-mono-server4.exe.*tcp:127.0.0.1:$FCGI_PORT" 2>/dev/null || true
  [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
  rm -f "$RUN/fastcgi.pid"
  [ -n "$SITE_ONLY" ] && return 0
  pkill -f "stubs/mail/mailsink.py" 2>/dev/null || true
  [ -f stubs/ldap/slapd.sh ] && bash stubs/ldap/slapd.sh stop || true
  type db_stop >/dev/null 2>&1 && db_stop || true
}

if [ "$1" = "stop" ]; then stop; echo "stopped"; exit 0; fi

bash scripts/install.sh
dotnet build ${BUILD:-CyleLio.slnx} -v q -nologo -clp:ErrorsOnly
mkdir -p "$RUN" /tmp/DeepZoomView/Images
if [ -n "$WITH_TEST_PAGES" ]; then mkdir -p 002_CyleLio/src/test && cp tests/CyleLio.Tests/site/* 002_CyleLio/src/test/; else rm -rf 002_CyleLio/src/test; fi
stop >/dev/null 2>&1 || true

if [ -z "$SITE_ONLY" ]; then
  if type db_start >/dev/null 2>&1; then db_start; db_create; fi
  [ -f stubs/ldap/slapd.sh ] && bash stubs/ldap/slapd.sh start
  setsid nohup python3 stubs/mail/mailsink.py 2525 /tmp/cylelio-mail >"$ROOT/run/mailsink.log" 2>&1 < /dev/null &
fi

APPS=""
for app in /:002_CyleLio/src /DeepZoomView:001_DeepZoomViewWeb/src /security:003_TelerikSecurity/example; do
  [ -f "${app#*:}/web.config" ] && APPS="$APPS${APPS:+,}${app%%:*}:$ROOT/${app#*:}"
done
mkdir -p "$RUN/tmp"
# No file watching: Mono 6.8's server can crash while it unloads an application that a changed file restarts
# (setup.aspx writes web.config); the start script's restart serves new builds.
MONO_MANAGED_WATCHER=disabled TMPDIR="$RUN/tmp" setsid nohup fastcgi-mono-server4 /applications="$APPS" /socket=tcp:127.0.0.1:$FCGI_PORT \
  /logfile="$RUN/fastcgi.log" /loglevels=Error,Warning >"$RUN/fastcgi.out" 2>&1 < /dev/null &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log $RUN/nginx-access.log;
  client_max_body_size 50m;
  client_body_temp_path $RUN/nginx-body;
  fastcgi_temp_path $RUN/nginx-fastcgi;
  proxy_temp_path $RUN/nginx-proxy;
  server {
    listen 127.0.0.1:$PORT;
    location ~ ^(/|/security/)\$ { rewrite ^(.*)\$ \$1Default.aspx last; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf"
for i in $(seq 1 60); do
  curl -sf -o /dev/null "http://127.0.0.1:$PORT/DeepZoomView/WebForm1.aspx" && break
  sleep 1
done
echo "Site on http://127.0.0.1:$PORT/"
for app in ${APPS//,/ }; do echo "  http://127.0.0.1:$PORT${app%%:*}"; done
echo "  http://127.0.0.1:$PORT/DeepZoomView/WebForm1.aspx"
