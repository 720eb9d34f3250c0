/* Stands in for Windows' user32.dll on machines without Windows, built into libuser32.so, which
   Mono loads for DllImport("user32.dll"). No window is drawn: a table of top-level windows keeps
   each one's class name, title and layered attributes. WM_CLOSE destroys a window, as the default
   window procedure does; any other message sent is kept, and PeekMessageW hands it back. Icon
   handles stand for icons of files that exist, and are released by DestroyIcon. */
#include <stdlib.h>
#include <sys/stat.h>
#include "win32.h"

#define WM_CLOSE 0x0010
#define PM_REMOVE 0x0001
#define LWA_COLORKEY 0x0001
#define LWA_ALPHA 0x0002

typedef struct { HWND hwnd; UINT message; WPARAM wParam; LPARAM lParam; DWORD time; LONG x, y; DWORD lPrivate; } MSG;

typedef struct {
    HWND handle, parent;
    WCHAR className[256], title[256];
    COLORREF key; BYTE alpha; DWORD flags;
    int kept; MSG last;
} WINDOW;

typedef struct { HICON handle; int cx, cy; } ICON;

static WINDOW windows[256];
static ICON icons[1024];
static uintptr_t nextHandle = 0x10010;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int wequal(const WCHAR *a, const WCHAR *b)   /* window names and classes ignore case */
{
    for (; *a && *b; a++, b++) {
        WCHAR x = *a >= 'a' && *a <= 'z' ? *a - 32 : *a, y = *b >= 'a' && *b <= 'z' ? *b - 32 : *b;
        if (x != y) return 0;
    }
    return *a == *b;
}

static void wcopy(WCHAR *to, const WCHAR *from, size_t size)
{
    size_t n = wlen(from);
    if (n >= size) n = size - 1;
    memcpy(to, from, n * sizeof(WCHAR));
    to[n] = 0;
}

static WINDOW *find(HWND h)
{
    for (size_t i = 0; h && i < sizeof windows / sizeof *windows; i++)
        if (windows[i].handle == h) return &windows[i];
    return NULL;
}

HWND CreateWindowExW(DWORD exStyle, const WCHAR *className, const WCHAR *windowName, DWORD style,
                     int x, int y, int width, int height, HWND parent, HMENU menu, HINSTANCE instance, void *param)
{
    HWND h = NULL;
    if (!className) return NULL;
    pthread_mutex_lock(&lock);
    WINDOW *w = NULL;
    for (size_t i = 0; !w && i < sizeof windows / sizeof *windows; i++)
        if (!windows[i].handle) w = &windows[i];
    if (w) {
        memset(w, 0, sizeof *w);
        w->handle = h = (HWND)(nextHandle += 2);
        w->parent = parent;
        wcopy(w->className, className, 256);
        wcopy(w->title, windowName ? windowName : (const WCHAR[]){ 0 }, 256);
    }
    pthread_mutex_unlock(&lock);
    return h;
}

BOOL IsWindow(HWND h)
{
    pthread_mutex_lock(&lock);
    BOOL found = find(h) != NULL;
    pthread_mutex_unlock(&lock);
    return found;
}

/* Searches the children of parent (top-level windows when it is NULL) that follow childAfter. */
HWND FindWindowExW(HWND parent, HWND childAfter, const WCHAR *className, const WCHAR *windowName)
{
    HWND h = NULL;
    pthread_mutex_lock(&lock);
    WINDOW *after = find(childAfter);
    for (size_t i = 0; !h && i < sizeof windows / sizeof *windows; i++) {
        WINDOW *w = &windows[i];
        if (!w->handle || w->parent != parent) continue;
        if (after) { if (w == after) after = NULL; continue; }
        if ((!className || wequal(w->className, className)) && (!windowName || wequal(w->title, windowName)))
            h = w->handle;
    }
    pthread_mutex_unlock(&lock);
    return h;
}

LRESULT SendMessageW(HWND h, UINT message, WPARAM wParam, LPARAM lParam)
{
    pthread_mutex_lock(&lock);
    WINDOW *w = find(h);
    if (w && message == WM_CLOSE) {
        w->handle = NULL;
    } else if (w) {
        MSG m = { h, message, wParam, lParam };
        w->last = m;
        w->kept = 1;
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

BOOL PeekMessageW(MSG *msg, HWND h, UINT filterMin, UINT filterMax, UINT remove)
{
    BOOL found = FALSE;
    pthread_mutex_lock(&lock);
    for (size_t i = 0; !found && i < sizeof windows / sizeof *windows; i++) {
        WINDOW *w = &windows[i];
        if (!w->handle || !w->kept || (h && w->handle != h)) continue;
        if ((filterMin || filterMax) && (w->last.message < filterMin || w->last.message > filterMax)) continue;
        *msg = w->last;
        if (remove & PM_REMOVE) w->kept = 0;
        found = TRUE;
    }
    pthread_mutex_unlock(&lock);
    return found;
}

/* No window takes the mouse capture here, so there is none to release. */
BOOL ReleaseCapture(void)
{
    return TRUE;
}

BOOL SetLayeredWindowAttributes(HWND h, COLORREF key, BYTE alpha, DWORD flags)
{
    pthread_mutex_lock(&lock);
    WINDOW *w = find(h);
    if (w) {
        if (flags & LWA_COLORKEY) w->key = key;
        if (flags & LWA_ALPHA) w->alpha = alpha;
        w->flags = flags;
    }
    pthread_mutex_unlock(&lock);
    return w != NULL;
}

BOOL GetLayeredWindowAttributes(HWND h, COLORREF *key, BYTE *alpha, DWORD *flags)
{
    pthread_mutex_lock(&lock);
    WINDOW *w = find(h);
    if (w) {
        if (key) *key = w->key;
        if (alpha) *alpha = w->alpha;
        if (flags) *flags = w->flags;
    }
    pthread_mutex_unlock(&lock);
    return w != NULL;
}

HICON CreateIcon(HINSTANCE instance, int width, int height, BYTE planes, BYTE bitsPixel, const BYTE *andBits, const BYTE *xorBits)
{
    HICON h = NULL;
    pthread_mutex_lock(&lock);
    for (size_t i = 0; !h && i < sizeof icons / sizeof *icons; i++)
        if (!icons[i].handle) {
            icons[i].handle = h = (HICON)(nextHandle += 2);
            icons[i].cx = width;
            icons[i].cy = height;
        }
    pthread_mutex_unlock(&lock);
    return h;
}

BOOL DestroyIcon(HICON h)
{
    BOOL found = FALSE;
    pthread_mutex_lock(&lock);
    for (size_t i = 0; h && !found && i < sizeof icons / sizeof *icons; i++)
        if (icons[i].handle == h) {
            icons[i].handle = NULL;
            found = TRUE;
        }
    pthread_mutex_unlock(&lock);
    return found;
}

/* Hands out one icon handle for each icon asked for, when the file exists; the ID is the index. */
UINT PrivateExtractIconsW(const WCHAR *file, int index, int cx, int cy, HICON *icons, UINT *ids, UINT count, UINT flags)
{
    char path[4096];
    struct stat st;
    w2u(file, path, sizeof path);
    if (!file || stat(path, &st) != 0 || !S_ISREG(st.st_mode)) return 0;
    if (!icons) return count;
    UINT made = 0;
    for (; made < count && (icons[made] = CreateIcon(NULL, cx, cy, 1, 32, NULL, NULL)); made++)
        if (ids) ids[made] = (UINT)(index + (int)made);
    return made;
}
