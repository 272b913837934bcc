#!/bin/bash
# Starts/stops the project's MariaDB as a plain process on 127.0.0.1 with a server folder of its own
# (my.ini, data/, socket, pid, logs). Installs nothing: mariadb-server must be installed (.ci/run).
#
#   tools/mariadb.sh start    create the server folder on first use, start the server, create the user
#   tools/mariadb.sh stop     stop the server
#   tools/mariadb.sh status   exit 0 when the server answers
#
# Environment (defaults in brackets):
#   RENDANOR_DB_DIR       server folder [/tmp/rendanor-mariadb]; my.ini and data/ live there
#   RENDANOR_DB_HOST      address the server listens on [127.0.0.1]
#   RENDANOR_DB_PORT      TCP port [3306]
#   RENDANOR_DB_USER      TCP user created for tests and MesVis [ltt]
#   RENDANOR_DB_PASSWORD  its password [ltt]
#   RENDANOR_DB_SERVER_EXE  server binary [mariadbd from PATH or /usr/sbin]
set -euo pipefail

DIR="${RENDANOR_DB_DIR:-/tmp/rendanor-mariadb}"
HOST="${RENDANOR_DB_HOST:-127.0.0.1}"
PORT="${RENDANOR_DB_PORT:-3306}"
DBUSER="${RENDANOR_DB_USER:-ltt}"
DBPASS="${RENDANOR_DB_PASSWORD:-ltt}"
PATH="$PATH:/usr/sbin:/usr/bin"
SERVER="${RENDANOR_DB_SERVER_EXE:-$(command -v mariadbd || command -v mysqld || true)}"
INI="$DIR/my.ini"
SOCK="$DIR/mariadb.sock"
PIDFILE="$DIR/mariadb.pid"

client() { mariadb --no-defaults --socket="$SOCK" -uroot "$@"; }

running() {
    [ -S "$SOCK" ] && mariadb-admin --no-defaults --socket="$SOCK" -uroot --connect-timeout=2 ping >/dev/null 2>&1
}

write_ini() {
    {
        echo "[mysqld]"
        echo "datadir=$DIR/data"
        echo "port=$PORT"
        echo "bind-address=$HOST"
        echo "socket=$SOCK"
        echo "pid-file=$PIDFILE"
        echo "log-error=$DIR/mariadb.err"
        echo "skip-name-resolve"
        echo "character-set-server=utf8mb4"
        echo "collation-server=utf8mb4_general_ci"
        if [ "$(id -u)" = 0 ]; then echo "user=root"; fi
    } > "$INI"
}

start() {
    if [ -z "$SERVER" ]; then
        echo "mariadb.sh: mariadbd not found (install mariadb-server)" >&2
        exit 1
    fi
    mkdir -p "$DIR"
    if running; then
        echo "MariaDB already running ($INI)"
    else
        [ -f "$INI" ] || write_ini
        local datadir
        datadir="$(sed -n 's/^[[:space:]]*datadir[[:space:]]*=[[:space:]]*//p' "$INI" | tail -n1 | tr -d '\r')"
        if [ ! -d "$datadir/mysql" ]; then
            local userarg=()
            if [ "$(id -u)" = 0 ]; then userarg=(--user=root); fi
            mariadb-install-db --no-defaults --datadir="$datadir" "${userarg[@]}" \
                --auth-root-authentication-method=normal --skip-test-db >"$DIR/install.log" 2>&1 || {
                cat "$DIR/install.log" >&2
                exit 1
            }
        fi
        if (exec 3<>"/dev/tcp/$HOST/$PORT") 2>/dev/null; then
            echo "mariadb.sh: port $HOST:$PORT is taken by another server; set RENDANOR_DB_PORT or stop it" >&2
            exit 1
        fi
        nohup "$SERVER" --defaults-file="$INI" </dev/null >>"$DIR/mariadbd.out" 2>&1 &
        for _ in $(seq 1 120); do
            running && break
            sleep 0.5
        done
        if ! running; then
            echo "mariadb.sh: server did not start; see $DIR/mariadb.err" >&2
            tail -n 20 "$DIR/mariadb.err" >&2 || true
            exit 1
        fi
        echo "MariaDB started on $HOST:$PORT ($INI)"
    fi
    client <<SQL
CREATE USER IF NOT EXISTS '$DBUSER'@'%' IDENTIFIED BY '$DBPASS';
CREATE USER IF NOT EXISTS '$DBUSER'@'localhost' IDENTIFIED BY '$DBPASS';
ALTER USER '$DBUSER'@'%' IDENTIFIED BY '$DBPASS';
ALTER USER '$DBUSER'@'localhost' IDENTIFIED BY '$DBPASS';
GRANT ALL PRIVILEGES ON *.* TO '$DBUSER'@'%' WITH GRANT OPTION;
GRANT ALL PRIVILEGES ON *.* TO '$DBUSER'@'localhost' WITH GRANT OPTION;
FLUSH PRIVILEGES;
SQL
}

stop() {
    if ! running; then
        echo "MariaDB not running ($DIR)"
        return 0
    fi
    local pid=""
    [ -f "$PIDFILE" ] && pid="$(cat "$PIDFILE")"
    mariadb-admin --no-defaults --socket="$SOCK" -uroot shutdown
    if [ -n "$pid" ]; then
        for _ in $(seq 1 120); do
            # A zombie counts as stopped (nobody may reap it in a container).
            if [ ! -e "/proc/$pid" ] || grep -q '^[0-9]* (.*) Z' "/proc/$pid/stat" 2>/dev/null; then break; fi
            sleep 0.5
        done
    fi
    echo "MariaDB stopped ($DIR)"
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    status) running ;;
    *) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac
