#!/bin/bash
# Installs what the program needs (as root, idempotent, non-interactive) and restores the NuGet packages.
set -e
cd "$(dirname "$0")/.."
PKGS="python3 mono-complete mono-fastcgi-server4 nginx-light firebird3.0-server mariadb-server slapd ldap-utils curl"
missing=""
for p in $PKGS; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq $missing >/dev/null
fi
dotnet restore CyleLio.slnx -v q >/dev/null
