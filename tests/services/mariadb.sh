# MariaDB for the data-layer tests (sourced by tests/run.sh): a server of its own on 127.0.0.1, with its
# data folder under $TEST_TMP and a free port, table names case-insensitive (lower_case_table_names=1).
# Exports OPENAPI_MYSQL_HOST / _PORT / _SOCKET / _DATABASE / _USER / _PASSWORD (the test database and
# its user) and OPENAPI_MYSQL_ROOT_USER / _ROOT_PASSWORD (root, by socket or over TCP).
mysql_dir="$TEST_TMP/mariadb"
mkdir -p "$mysql_dir/data"
export OPENAPI_MYSQL_HOST=127.0.0.1 OPENAPI_MYSQL_SOCKET="$mysql_dir/mysqld.sock"
# A free port: one that nothing answers on.
while OPENAPI_MYSQL_PORT=$((20000 + RANDOM % 40000)); (exec 3<>/dev/tcp/127.0.0.1/$OPENAPI_MYSQL_PORT) 2>/dev/null; do :; done
export OPENAPI_MYSQL_PORT
export OPENAPI_MYSQL_DATABASE=openapi OPENAPI_MYSQL_USER=openapi OPENAPI_MYSQL_PASSWORD=openapi
export OPENAPI_MYSQL_ROOT_USER=root OPENAPI_MYSQL_ROOT_PASSWORD=root
cat >"$mysql_dir/init.sql" <<SQL
FLUSH PRIVILEGES;
CREATE DATABASE $OPENAPI_MYSQL_DATABASE;
CREATE USER '$OPENAPI_MYSQL_USER'@'%' IDENTIFIED BY '$OPENAPI_MYSQL_PASSWORD';
CREATE USER '$OPENAPI_MYSQL_USER'@'localhost' IDENTIFIED BY '$OPENAPI_MYSQL_PASSWORD';
GRANT ALL ON $OPENAPI_MYSQL_DATABASE.* TO '$OPENAPI_MYSQL_USER'@'%';
GRANT ALL ON $OPENAPI_MYSQL_DATABASE.* TO '$OPENAPI_MYSQL_USER'@'localhost';
CREATE OR REPLACE USER 'root'@'127.0.0.1' IDENTIFIED BY '$OPENAPI_MYSQL_ROOT_PASSWORD';
GRANT ALL ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION;
ALTER USER 'root'@'localhost' IDENTIFIED BY '$OPENAPI_MYSQL_ROOT_PASSWORD';
SQL
mysql_options=(--no-defaults --user="$(id -un)" --datadir="$mysql_dir/data" --lower-case-table-names=1
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci)
mariadb-install-db "${mysql_options[@]}" --auth-root-authentication-method=normal --skip-test-db \
    --skip-name-resolve --extra-file="$mysql_dir/init.sql" >"$mysql_dir/install.log" 2>&1 \
    || { cat "$mysql_dir/install.log"; exit 1; }
mariadbd "${mysql_options[@]}" --bind-address=127.0.0.1 --port="$OPENAPI_MYSQL_PORT" --skip-name-resolve \
    --socket="$OPENAPI_MYSQL_SOCKET" --pid-file="$mysql_dir/mysqld.pid" --tmpdir="$mysql_dir" \
    --log-error="$mysql_dir/error.log" --innodb-buffer-pool-size=32M --lock-wait-timeout=30 \
    --innodb-lock-wait-timeout=30 >/dev/null 2>&1 &
mysql_pid=$!
STOP+=("kill $mysql_pid; timeout 30 tail --pid=$mysql_pid -f /dev/null")
for mysql_try in $(seq 150); do
    mariadb-admin --no-defaults -S "$OPENAPI_MYSQL_SOCKET" -u root -p"$OPENAPI_MYSQL_ROOT_PASSWORD" ping >/dev/null 2>&1 && break
    kill -0 $mysql_pid 2>/dev/null && [ $mysql_try != 150 ] || { cat "$mysql_dir/error.log"; exit 1; }
    sleep 0.2
done
