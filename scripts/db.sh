# Firebird 3 (002's data) and MariaDB (ep_Invit's prirotec_plik) for 002_CyleLio.
# Sourced by the start and test scripts; run as root: db_start, db_create, db_stop.
DB_ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
FB_DB=/var/lib/firebird/3.0/data/cylelio.fdb
FB_APP_USER=CYLELIO
FB_APP_PASSWORD=cyl3lio
MY_APP_USER=cylelio
MY_APP_PASSWORD=cyl3lio

db_port() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }

db_sysdba() { ( . /etc/firebird/3.0/SYSDBA.password; export ISC_USER ISC_PASSWORD; isql-fb -q -b "$@" ); }

db_start() {
  if ! db_port 3050; then
    pkill -x fbguard || true; pkill -x firebird || true; sleep 0.5
    mkdir -p /run/firebird3.0 && chown firebird:firebird /run/firebird3.0
    su firebird -s /bin/sh -c '/usr/sbin/fbguard -daemon -forever'
  fi
  if ! mariadb-admin ping >/dev/null 2>&1; then
    (mysqld_safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  fi
  local i
  for i in $(seq 120); do db_port 3050 && mariadb-admin ping >/dev/null 2>&1 && return 0; sleep 0.5; done
  echo "db_start: Firebird or MariaDB did not answer" >&2; return 1
}

db_create() {
  local h
  if [ -e "$FB_DB" ]; then
    ( . /etc/firebird/3.0/SYSDBA.password; gfix -shut single -force 0 -user "$ISC_USER" -password "$ISC_PASSWORD" "127.0.0.1:$FB_DB" )
    echo "DROP DATABASE;" | db_sysdba "127.0.0.1:$FB_DB" || return 1
  fi
  { echo "CREATE DATABASE '127.0.0.1:$FB_DB' DEFAULT CHARACTER SET UTF8;"
    cat "$DB_ROOT/002_CyleLio/db/cylelio.sql"
    cat <<SQL
CREATE OR ALTER USER $FB_APP_USER PASSWORD '$FB_APP_PASSWORD';
SET TERM ^;
EXECUTE BLOCK AS DECLARE S VARCHAR(200); BEGIN
  FOR SELECT 'ALL ON "' || TRIM(RDB\$RELATION_NAME) FROM RDB\$RELATIONS WHERE COALESCE(RDB\$SYSTEM_FLAG, 0) = 0
  UNION ALL SELECT 'EXECUTE ON PROCEDURE "' || TRIM(RDB\$PROCEDURE_NAME) FROM RDB\$PROCEDURES WHERE RDB\$PACKAGE_NAME IS NULL AND COALESCE(RDB\$SYSTEM_FLAG, 0) = 0
  UNION ALL SELECT 'EXECUTE ON FUNCTION "' || TRIM(RDB\$FUNCTION_NAME) FROM RDB\$FUNCTIONS WHERE RDB\$PACKAGE_NAME IS NULL AND COALESCE(RDB\$SYSTEM_FLAG, 0) = 0
  UNION ALL SELECT 'EXECUTE ON PACKAGE "' || TRIM(RDB\$PACKAGE_NAME) FROM RDB\$PACKAGES WHERE COALESCE(RDB\$SYSTEM_FLAG, 0) = 0
  INTO :S DO EXECUTE STATEMENT 'GRANT ' || S || '" TO USER $FB_APP_USER';
END^
SET TERM ;^
COMMIT;
SQL
  } | db_sysdba || return 1
  { echo "DROP DATABASE IF EXISTS prirotec_plik;"
    cat "$DB_ROOT/002_CyleLio/db/prirotec_plik.mariadb.sql"
    for h in 127.0.0.1 localhost; do
      echo "CREATE OR REPLACE USER '$MY_APP_USER'@'$h' IDENTIFIED BY '$MY_APP_PASSWORD';"
      echo "GRANT SELECT, INSERT, UPDATE, DELETE ON prirotec_plik.* TO '$MY_APP_USER'@'$h';"
    done
  } | mariadb
}

db_stop() {
  local pid i
  for pid in $(pgrep -u firebird -x -r D,R,S fbguard) $(pgrep -u firebird -x -r D,R,S firebird); do kill "$pid" 2>/dev/null; done
  mariadb-admin shutdown 2>/dev/null
  for i in $(seq 60); do db_port 3050 || db_port 3306 || return 0; sleep 0.5; done
  echo "db_stop: a server still answers" >&2; return 1
}
