#!/bin/bash
# Starts, loads and stops the MariaDB that stands in for SQL Server (database dbo, user app/app_pw, --sql-mode=MSSQL,NO_BACKSLASH_ESCAPES: backslashes in literals stay as in T-SQL).
#   mariadb.sh start [FOLDER]   fresh data dir in FOLDER (default /tmp/icdb), server on 127.0.0.1:3306, schema loaded
#   mariadb.sh load FILE [FOLDER]   runs FILE into database dbo
#   mariadb.sh stop [FOLDER]
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
CMD="$1"
case "$CMD" in
    load) FILE="$2"; BASE="${3:-/tmp/icdb}" ;;
    *) BASE="${2:-/tmp/icdb}" ;;
esac
DATA="$BASE/data"
SOCK="$BASE/mysqld.sock"
PID="$BASE/mysqld.pid"
LOG="$BASE/mysqld.err"

client() { mariadb --socket="$SOCK" -uroot "$@"; }

case "$CMD" in
start)
    if [ -f "$PID" ] && kill -0 "$(cat "$PID")" 2>/dev/null; then
        echo "mariadb already running (pid $(cat "$PID"))" >&2; exit 1
    fi
    rm -rf "$DATA"; mkdir -p "$DATA"
    mariadb-install-db --user=root --datadir="$DATA" --auth-root-authentication-method=normal --skip-test-db >"$BASE/install.log" 2>&1
    mariadbd --user=root --datadir="$DATA" --socket="$SOCK" --pid-file="$PID" --port=3306 --bind-address=127.0.0.1 \
        --sql-mode=MSSQL,NO_BACKSLASH_ESCAPES --character-set-server=utf8mb4 --log-error="$LOG" >/dev/null 2>&1 &
    for i in $(seq 1 60); do
        mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1 && break
        sleep 0.5
    done
    mariadb-admin --socket="$SOCK" -uroot ping >/dev/null || { cat "$LOG" >&2; exit 1; }
    client <<'SQL'
CREATE DATABASE dbo;
CREATE USER 'app'@'127.0.0.1' IDENTIFIED BY 'app_pw';
CREATE USER 'app'@'localhost' IDENTIFIED BY 'app_pw';
GRANT ALL ON dbo.* TO 'app'@'127.0.0.1';
GRANT ALL ON dbo.* TO 'app'@'localhost';
SQL
    client dbo < "$ROOT/001_InfoCenter/sql/schema.sql"
    echo "mariadb running on 127.0.0.1:3306 (pid $(cat "$PID"))"
    ;;
load)
    [ -n "$FILE" ] || { echo "usage: $0 load FILE [FOLDER]" >&2; exit 2; }
    client dbo < "$FILE"
    ;;
stop)
    if [ -f "$PID" ]; then
        P="$(cat "$PID")"
        kill "$P" 2>/dev/null || true
        for i in $(seq 1 60); do kill -0 "$P" 2>/dev/null || break; sleep 0.5; done
        rm -f "$PID"
    fi
    ;;
*)
    echo "usage: $0 start [FOLDER] | load FILE [FOLDER] | stop [FOLDER]" >&2; exit 2 ;;
esac
