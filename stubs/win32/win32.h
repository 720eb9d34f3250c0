/* Stands in for Windows: the Win32 types and UTF-16 string helpers that the stand-ins for the
   Windows DLLs (user32.c, kernel32.c, winmm.c, shell32.c) share. Mono hands "W" functions their
   strings as UTF-16, two bytes a character, whatever wchar_t is here. */
#ifndef WIN32_STANDIN_H
#define WIN32_STANDIN_H

#include <stdint.h>
#include <stddef.h>
#include <string.h>
#include <pthread.h>

typedef uint16_t WCHAR;
typedef int BOOL;
typedef uint8_t BYTE;
typedef uint16_t USHORT;
typedef uint32_t UINT, DWORD, ULONG, COLORREF;
typedef int32_t LONG, HRESULT;
typedef uintptr_t WPARAM;
typedef intptr_t LPARAM, LRESULT;
typedef void *HWND, *HICON, *HINSTANCE, *HMENU, *HMODULE;

#define TRUE 1
#define FALSE 0
#define MAX_PATH 260

static inline size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s && s[n]) n++;
    return n;
}

/* UTF-16 to UTF-8, cut to fit size bytes. */
static inline void w2u(const WCHAR *s, char *out, size_t size)
{
    size_t o = 0;
    for (; s && *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        int n = c < 0x80 ? 1 : c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
        if (o + n >= size) break;
        if (n == 1) { out[o++] = (char)c; continue; }
        out[o++] = (char)((n == 2 ? 0xC0 : n == 3 ? 0xE0 : 0xF0) | (c >> (6 * (n - 1))));
        for (int i = n - 2; i >= 0; i--) out[o++] = (char)(0x80 | ((c >> (6 * i)) & 0x3F));
    }
    if (size) out[o] = 0;
}

/* UTF-8 to UTF-16, cut to fit size characters; gives the length written. */
static inline size_t u2w(const char *s, WCHAR *out, size_t size)
{
    size_t o = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && o + 1 < size) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        for (; more && (*p & 0xC0) == 0x80; more--) c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (o + 2 >= size) break;
            c -= 0x10000;
            out[o++] = (WCHAR)(0xD800 + (c >> 10));
            c = 0xDC00 + (c & 0x3FF);
        }
        out[o++] = (WCHAR)c;
    }
    if (size) out[o] = 0;
    return o;
}

#endif
