#!/bin/bash
# Starts (`start`) or stops (`stop`) the slapd that stands in for Active Directory, on 127.0.0.1:389 with its data
# under run/ldap, freshly loaded from seed.ldif on every start. Idempotent; Debian's own slapd is stopped first.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
RUN=$(cd "$HERE/../.." && pwd)/run/ldap
running() { [ -f "$RUN/slapd.pid" ] && kill -0 "$(cat "$RUN/slapd.pid")" 2>/dev/null; }
case "$1" in
start)
  running && exit 0
  if [ -f /run/slapd/slapd.pid ] && kill -0 "$(cat /run/slapd/slapd.pid)" 2>/dev/null; then
    kill "$(cat /run/slapd/slapd.pid)"; sleep 1
  fi
  rm -rf "$RUN/data" && mkdir -p "$RUN/data"
  sed "s|@HERE@|$HERE|g; s|@RUN@|$RUN|g" "$HERE/slapd.conf" > "$RUN/slapd.conf"
  slapadd -q -f "$RUN/slapd.conf" -l "$HERE/seed.ldif"
  slapd -f "$RUN/slapd.conf" -h "ldap://127.0.0.1:389/"
  for i in $(seq 1 40); do
    ldapsearch -x -H ldap://127.0.0.1:389 -b dc=cylelio,dc=local -s base >/dev/null 2>&1 && exit 0
    sleep 0.25
  done
  echo "slapd did not start" >&2; exit 1 ;;
stop)
  if running; then
    kill "$(cat "$RUN/slapd.pid")"
    for i in $(seq 1 40); do running || break; sleep 0.25; done
  fi ;;
*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
