# A virtual X display for the tests that open windows (Windows Forms under Mono). Xvfb picks a free
# display number itself and writes it to fd 3; DISPLAY points the tests at it.
Xvfb -displayfd 3 -screen 0 1024x768x24 -nolisten tcp 3>"$TEST_TMP/xvfb.display" >/dev/null 2>&1 &
STOP+=("kill $!")
for _ in $(seq 100); do [ -s "$TEST_TMP/xvfb.display" ] && break; sleep 0.1; done
export DISPLAY=":$(cat "$TEST_TMP/xvfb.display")"
