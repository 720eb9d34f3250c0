# Oracle stand-ins (sourced by tests/run.sh after mariadb.sh): a database ORCL of its own on the MariaDB
# server for the test user, a tnsnames.ora (TNS_ADMIN) whose alias OPENAPI names that server with ORCL as
# its SID (exported as OPENAPI_ORACLE_SID), and the stand-in for SQL*Loader (stubs/sqlldr), built and put
# on PATH as Sqlldr.exe.
export OPENAPI_ORACLE_SID=ORCL TNS_ADMIN="$TEST_TMP/tns"
mariadb --no-defaults -h "$OPENAPI_MYSQL_HOST" -P "$OPENAPI_MYSQL_PORT" -u "$OPENAPI_MYSQL_ROOT_USER" -p"$OPENAPI_MYSQL_ROOT_PASSWORD" \
    -e "CREATE DATABASE $OPENAPI_ORACLE_SID; GRANT ALL ON $OPENAPI_ORACLE_SID.* TO '$OPENAPI_MYSQL_USER'@'%'"
mkdir -p "$TNS_ADMIN"
cat >"$TNS_ADMIN/tnsnames.ora" <<TNS
OPENAPI =
  (DESCRIPTION =
    (ADDRESS = (PROTOCOL = TCP)(HOST = $OPENAPI_MYSQL_HOST)(PORT = $OPENAPI_MYSQL_PORT))
    (CONNECT_DATA = (SID = $OPENAPI_ORACLE_SID))
  )
TNS
dotnet build stubs/sqlldr -nologo -v q >"$TEST_TMP/sqlldr.log" 2>&1 || { cat "$TEST_TMP/sqlldr.log"; exit 1; }
chmod +x stubs/sqlldr/bin/Debug/net48/Sqlldr.exe
export PATH="$PWD/stubs/sqlldr/bin/Debug/net48:$PATH"
