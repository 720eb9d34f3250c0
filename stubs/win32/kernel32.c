/* Stands in for Windows' kernel32.dll on machines without Windows, built into libkernel32.so,
   which Mono loads for DllImport("kernel32.dll"). File systems here have no 8.3 short names, so a
   path that exists is its own short form. */
#include <unistd.h>
#include "win32.h"

/* Gives the length copied, or the size needed (with the terminating zero) when the buffer is too
   small; 0 when the path does not exist. */
DWORD GetShortPathNameW(const WCHAR *longPath, WCHAR *shortPath, DWORD size)
{
    char path[4096];
    w2u(longPath, path, sizeof path);
    if (!longPath || access(path, F_OK) != 0) return 0;
    size_t n = wlen(longPath);
    if (!shortPath || n >= size) return (DWORD)n + 1;
    memmove(shortPath, longPath, (n + 1) * sizeof(WCHAR));
    return (DWORD)n;
}
