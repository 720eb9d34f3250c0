# SMS gateway stand-in (stubs/sms/gateway.py) on 127.0.0.1, on a free port; the SMS tests point
# LYSms's address settings at it.
export OPENAPI_SMS_PORT=
/usr/bin/python3 stubs/sms/gateway.py >"$TEST_TMP/sms.log" 2>&1 &
STOP+=("kill $!")
for _ in $(seq 50); do
    OPENAPI_SMS_PORT=$(sed -n 's/^port \([0-9]*\)$/\1/p' "$TEST_TMP/sms.log")
    [ -n "$OPENAPI_SMS_PORT" ] && break
    sleep 0.2
done
