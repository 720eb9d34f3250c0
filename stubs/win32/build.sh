#!/usr/bin/env bash
# Stands in for Windows: builds the stand-ins for the Windows DLLs into the folder given, where
# Mono finds lib<name>.so for DllImport("<name>.dll"). shell32 takes its icons from user32.
set -eu
src=$(dirname "$0")
out=$1
for dll in user32 kernel32 winmm; do
    gcc -shared -fPIC -O2 -o "$out/lib$dll.so" "$src/$dll.c" -lpthread
done
gcc -shared -fPIC -O2 -o "$out/libshell32.so" "$src/shell32.c" -L"$out" -luser32 -Wl,-rpath,'$ORIGIN' -lpthread
# Mono's own config sends every kernel32.dll call to itself (__Internal); OpenApi's go to the stand-in.
cat > "$out/OpenApi.dll.config" <<'CONFIG'
<configuration>
  <dllmap dll="kernel32.dll" target="libkernel32.so" os="!windows" />
</configuration>
CONFIG
