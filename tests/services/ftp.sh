# FTP server for the FTP tests: Debian's pyftpdlib on 127.0.0.1, on a free port, serving a
# temporary folder to one user with write access.
export OPENAPI_FTP_ROOT="$TEST_TMP/ftp" OPENAPI_FTP_USER=openapi OPENAPI_FTP_PASSWORD=secret OPENAPI_FTP_PORT=
mkdir -p "$OPENAPI_FTP_ROOT"
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 0 -w -d "$OPENAPI_FTP_ROOT" \
    -u "$OPENAPI_FTP_USER" -P "$OPENAPI_FTP_PASSWORD" >"$TEST_TMP/ftp.log" 2>&1 &
STOP+=("kill $!")
for _ in $(seq 50); do
    OPENAPI_FTP_PORT=$(sed -n 's/.*starting FTP server on 127\.0\.0\.1:\([0-9]*\).*/\1/p' "$TEST_TMP/ftp.log")
    [ -n "$OPENAPI_FTP_PORT" ] && break
    sleep 0.2
done
