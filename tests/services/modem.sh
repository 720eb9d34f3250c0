# The modem stand-in (stubs/modem): a modem on a pseudo-terminal, and the library that lets Mono's
# SerialPort open it, preloaded for the tests. OPENAPI_MODEM_PORT is its port; OPENAPI_MODEM_DIR
# holds "received" (all it received) and the FIFO "incoming" (a line "PHONE TEXT" comes in as +CMT:).
export OPENAPI_MODEM_DIR="$TEST_TMP/modem"
mkdir -p "$OPENAPI_MODEM_DIR"
gcc -O2 -o "$OPENAPI_MODEM_DIR/modem" stubs/modem/modem.c
gcc -O2 -shared -fPIC -o "$OPENAPI_MODEM_DIR/modemlines.so" stubs/modem/modemlines.c -ldl
"$OPENAPI_MODEM_DIR/modem" "$OPENAPI_MODEM_DIR" > "$OPENAPI_MODEM_DIR/port" &
STOP+=("kill $!")
for i in $(seq 50); do [ -s "$OPENAPI_MODEM_DIR/port" ] && break; sleep 0.1; done
export OPENAPI_MODEM_PORT=$(cat "$OPENAPI_MODEM_DIR/port")
export LD_PRELOAD="$OPENAPI_MODEM_DIR/modemlines.so${LD_PRELOAD:+:$LD_PRELOAD}"
