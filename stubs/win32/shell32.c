/* Stands in for Windows' shell32.dll on machines without Windows, built into libshell32.so, which
   Mono loads for DllImport("shell32.dll"). The shell namespace is the file system: the desktop is
   its root "/", and an item ID list (PIDL) holds one item per path segment, each item its size
   (2 bytes) and the segment's UTF-8 name with a zero, ended by a zero size. Lists are allocated
   with malloc, which Marshal.FreeCoTaskMem releases under Mono. The desktop IShellFolder and the
   folders bound from it parse, enumerate and describe the real folders; the special folders are
   those under HOME. Icons come from user32 (CreateIcon). */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <strings.h>
#include <sys/stat.h>
#include "win32.h"

#define S_OK 0
#define S_FALSE 1
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_FILE_NOT_FOUND ((HRESULT)0x80070002)   /* HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND) */

#define SFGAO_HIDDEN 0x00080000u
#define SFGAO_FILESYSANCESTOR 0x10000000u
#define SFGAO_FOLDER 0x20000000u
#define SFGAO_FILESYSTEM 0x40000000u
#define SFGAO_HASSUBFOLDER 0x80000000u
#define SHCONTF_FOLDERS 0x20
#define SHCONTF_NONFOLDERS 0x40
#define SHCONTF_INCLUDEHIDDEN 0x80
#define SHGFI_SMALLICON 0x0001
#define SHGFI_PIDL 0x0008
#define SHGFI_ICON 0x0100
#define SHGFI_DISPLAYNAME 0x0200
#define SHGFI_TYPENAME 0x0400
#define SHGFI_ICONLOCATION 0x1000
#define SHGFI_SYSICONINDEX 0x4000

typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef BYTE *PIDL;
typedef struct { HICON hIcon; int iIcon; DWORD dwAttributes; WCHAR szDisplayName[MAX_PATH]; WCHAR szTypeName[80]; } SHFILEINFOW;

HICON CreateIcon(HINSTANCE instance, int width, int height, BYTE planes, BYTE bitsPixel, const BYTE *andBits, const BYTE *xorBits);

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IShellFolder = { 0x000214E6, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IEnumIDList = { 0x000214F2, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

/* A COM object: its vtable, its count of references, and for a folder its path ("" for "/"),
   for an enumerator its entry names. */
typedef struct {
    void **vtbl;
    volatile long refs;
    const GUID *iid;
    char path[4096];
    char **names;
    int count, next;
} OBJECT;

/* item ID lists */

static USHORT itemSize(const BYTE *item) { return (USHORT)(item[0] | item[1] << 8); }

UINT ILGetSize(PIDL pidl)
{
    UINT size = 0;
    if (!pidl) return 0;
    for (USHORT n; (n = itemSize(pidl + size)); ) size += n;
    return size + 2;
}

PIDL ILClone(PIDL pidl)
{
    if (!pidl) return NULL;
    PIDL copy = malloc(ILGetSize(pidl));
    memcpy(copy, pidl, ILGetSize(pidl));
    return copy;
}

PIDL ILCombine(PIDL first, PIDL second)
{
    if (!first || !second) return ILClone(first ? first : second);
    UINT a = ILGetSize(first) - 2, b = ILGetSize(second);
    PIDL both = malloc(a + b);
    memcpy(both, first, a);
    memcpy(both + a, second, b);
    return both;
}

PIDL ILFindLastID(PIDL pidl)
{
    PIDL last = pidl;
    for (USHORT n; pidl && (n = itemSize(pidl)); pidl += n) last = pidl;
    return last;
}

BOOL ILRemoveLastID(PIDL pidl)
{
    if (!pidl || !itemSize(pidl)) return FALSE;
    PIDL last = ILFindLastID(pidl);
    last[0] = last[1] = 0;
    return TRUE;
}

BOOL ILIsEqual(PIDL first, PIDL second)
{
    return first && second && ILGetSize(first) == ILGetSize(second) && !memcmp(first, second, ILGetSize(first));
}

/* The list of the segments of a relative path, one item each; NULL when the path goes up. */
static PIDL pathToList(const char *path)
{
    size_t length = strlen(path);
    PIDL pidl = malloc(length * 2 + 4), at = pidl;
    while (*path) {
        size_t n = strcspn(path, "/");
        if (n == 2 && !strncmp(path, "..", 2)) { free(pidl); return NULL; }
        if (n && !(n == 1 && *path == '.')) {
            USHORT size = (USHORT)(n + 3);
            at[0] = (BYTE)size; at[1] = (BYTE)(size >> 8);
            memcpy(at + 2, path, n);
            at[2 + n] = 0;
            at += size;
        }
        path += n + (path[n] == '/');
    }
    at[0] = at[1] = 0;
    return pidl;
}

/* The absolute path of a list relative to a folder's path ("" for the root). */
static void listToPath(const char *folder, PIDL pidl, char *path, size_t size)
{
    size_t n = (size_t)snprintf(path, size, "%s", folder);
    for (USHORT item; pidl && (item = itemSize(pidl)) && n < size; pidl += item)
        n += (size_t)snprintf(path + n, size - n, "/%s", (const char *)pidl + 2);
    if (!*path) snprintf(path, size, "/");
}


/* IShellFolder and IEnumIDList */

static void *folderVtbl[13], *enumVtbl[7];

static OBJECT *create(void **vtbl, const GUID *iid, const char *path)
{
    OBJECT *o = calloc(1, sizeof *o);
    o->vtbl = vtbl;
    o->refs = 1;
    o->iid = iid;
    snprintf(o->path, sizeof o->path, "%s", strcmp(path, "/") ? path : "");
    return o;
}

static HRESULT QueryInterface(OBJECT *self, const GUID *iid, void **object)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) && memcmp(iid, self->iid, sizeof(GUID))) {
        *object = NULL;
        return E_NOINTERFACE;
    }
    __sync_add_and_fetch(&self->refs, 1);
    *object = self;
    return S_OK;
}

static ULONG AddRef(OBJECT *self) { return (ULONG)__sync_add_and_fetch(&self->refs, 1); }

static ULONG Release(OBJECT *self)
{
    long refs = __sync_sub_and_fetch(&self->refs, 1);
    if (!refs) {
        for (int i = 0; i < self->count; i++) free(self->names[i]);
        free(self->names);
        free(self);
    }
    return (ULONG)refs;
}

static HRESULT NotImplemented(void) { return E_NOTIMPL; }

/* The SFGAO_ attributes of a path, or 0 when it does not exist. */
static ULONG attributesOf(const char *path)
{
    struct stat st;
    if (stat(path, &st) != 0) return 0;
    const char *name = strrchr(path, '/');
    ULONG attributes = SFGAO_FILESYSTEM | (name && name[1] == '.' ? SFGAO_HIDDEN : 0);
    if (S_ISDIR(st.st_mode)) {
        attributes |= SFGAO_FOLDER | SFGAO_FILESYSANCESTOR;
        DIR *dir = opendir(path);
        char child[4096];
        for (struct dirent *e; dir && (e = readdir(dir)); ) {
            if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
            snprintf(child, sizeof child, "%s/%s", strcmp(path, "/") ? path : "", e->d_name);
            if (stat(child, &st) == 0 && S_ISDIR(st.st_mode)) { attributes |= SFGAO_HASSUBFOLDER; break; }
        }
        if (dir) closedir(dir);
    }
    return attributes;
}

static HRESULT ParseDisplayName(OBJECT *self, HWND owner, void *bindContext, const WCHAR *name,
                                ULONG *eaten, PIDL *pidl, ULONG *attributes)
{
    char relative[4096], path[4096];
    w2u(name, relative, sizeof relative);
    *pidl = pathToList(relative);
    listToPath(self->path, *pidl, path, sizeof path);
    if (!*pidl || !attributesOf(path)) {
        free(*pidl);
        *pidl = NULL;
        return *relative ? E_FILE_NOT_FOUND : E_INVALIDARG;
    }
    if (eaten) *eaten = (ULONG)wlen(name);
    if (attributes) *attributes &= attributesOf(path);
    return S_OK;
}

static int byName(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

static HRESULT EnumObjects(OBJECT *self, HWND owner, DWORD flags, OBJECT **list)
{
    DIR *dir = opendir(*self->path ? self->path : "/");
    if (!dir) return E_FILE_NOT_FOUND;
    OBJECT *e = create(enumVtbl, &IID_IEnumIDList, self->path);
    char child[4096];
    for (struct dirent *d; (d = readdir(dir)); ) {
        snprintf(child, sizeof child, "%s/%s", self->path, d->d_name);
        ULONG attributes = attributesOf(child);
        if (!strcmp(d->d_name, ".") || !strcmp(d->d_name, "..") || !attributes) continue;
        if ((attributes & SFGAO_HIDDEN) && !(flags & SHCONTF_INCLUDEHIDDEN)) continue;
        if (!(flags & (attributes & SFGAO_FOLDER ? SHCONTF_FOLDERS : SHCONTF_NONFOLDERS))) continue;
        e->names = realloc(e->names, (e->count + 1) * sizeof *e->names);
        e->names[e->count++] = strdup(d->d_name);
    }
    closedir(dir);
    qsort(e->names, e->count, sizeof *e->names, byName);
    *list = e;
    return S_OK;
}

static HRESULT BindToObject(OBJECT *self, PIDL pidl, void *bindContext, const GUID *iid, OBJECT **folder)
{
    char path[4096];
    *folder = NULL;
    if (memcmp(iid, &IID_IShellFolder, sizeof(GUID))) return E_NOINTERFACE;
    listToPath(self->path, pidl, path, sizeof path);
    if (!pidl || !itemSize(pidl) || !(attributesOf(path) & SFGAO_FOLDER)) return E_INVALIDARG;
    *folder = create(folderVtbl, &IID_IShellFolder, path);
    return S_OK;
}

/* The attributes asked for in *attributes that all the items have. */
static HRESULT GetAttributesOf(OBJECT *self, UINT count, PIDL *items, ULONG *attributes)
{
    char path[4096];
    for (UINT i = 0; i < count; i++) {
        listToPath(self->path, items[i], path, sizeof path);
        ULONG has = attributesOf(path);
        if (!has) return E_INVALIDARG;
        *attributes &= has;
    }
    return S_OK;
}

static HRESULT Next(OBJECT *self, ULONG count, PIDL *items, ULONG *fetched)
{
    ULONG n = 0;
    for (; n < count && self->next < self->count; n++) items[n] = pathToList(self->names[self->next++]);
    if (fetched) *fetched = n;
    return n == count ? S_OK : S_FALSE;
}

static HRESULT Skip(OBJECT *self, ULONG count)
{
    self->next = self->next + (int)count < self->count ? self->next + (int)count : self->count;
    return self->next < self->count ? S_OK : S_FALSE;
}

static HRESULT Reset(OBJECT *self) { self->next = 0; return S_OK; }

static void *folderVtbl[13] = { QueryInterface, AddRef, Release, ParseDisplayName, EnumObjects, BindToObject,
    NotImplemented, NotImplemented, NotImplemented, GetAttributesOf, NotImplemented, NotImplemented, NotImplemented };
static void *enumVtbl[7] = { QueryInterface, AddRef, Release, Next, Skip, Reset, NotImplemented };


HRESULT SHGetDesktopFolder(OBJECT **folder)
{
    *folder = create(folderVtbl, &IID_IShellFolder, "");
    return S_OK;
}

/* The desktop, and the special folders under HOME that the CSIDL values name. */
HRESULT SHGetSpecialFolderLocation(HWND owner, int csidl, PIDL *pidl)
{
    static const struct { int csidl; const char *folder; } folders[] = {
        { 0x0005, "/Documents" }, { 0x000d, "/Music" }, { 0x000e, "/Videos" }, { 0x0010, "/Desktop" },
        { 0x001a, "/.config" }, { 0x001c, "/.local/share" }, { 0x0027, "/Pictures" }, { 0x0028, "" },
    };
    char path[4096];
    const char *home = getenv("HOME");
    *pidl = NULL;
    if ((csidl & 0xFF) == 0) { *pidl = pathToList(""); return S_OK; }
    for (size_t i = 0; i < sizeof folders / sizeof *folders; i++)
        if (folders[i].csidl == (csidl & 0xFF)) {
            snprintf(path, sizeof path, "%s%s", home ? home : "", folders[i].folder);
            if (!home || !(attributesOf(path) & SFGAO_FOLDER)) return E_FILE_NOT_FOUND;
            *pidl = pathToList(path);
            return S_OK;
        }
    return E_INVALIDARG;
}

BOOL SHGetPathFromIDListW(PIDL pidl, WCHAR *path)
{
    char name[4096];
    if (!pidl) return FALSE;
    listToPath("", pidl, name, sizeof name);
    if (strlen(name) >= MAX_PATH) { *path = 0; return FALSE; }
    u2w(name, path, MAX_PATH);
    return TRUE;
}

/* With SHGFI_SYSICONINDEX gives the system image list (a handle for each size) even when the
   path is "", otherwise nonzero when the item exists. Folders have index 3, files 0; only a file
   that holds icons (.ico, .exe, .dll) is its own icon location. */
void *SHGetFileInfoW(const void *item, DWORD fileAttributes, SHFILEINFOW *info, UINT size, UINT flags)
{
    char path[4096];
    if (flags & SHGFI_PIDL) listToPath("", (PIDL)item, path, sizeof path);
    else w2u(item, path, sizeof path);
    ULONG attributes = *path ? attributesOf(path) : 0;
    void *list = (flags & SHGFI_SYSICONINDEX) ? (void *)(uintptr_t)(0x1000 + (flags & SHGFI_SMALLICON)) : NULL;
    if (!attributes) return list;

    int folder = (attributes & SFGAO_FOLDER) != 0;
    const char *slash = strrchr(path, '/'), *name = !strcmp(path, "/") ? "Desktop" : slash ? slash + 1 : path;
    const char *dot = strrchr(name, '.');
    char text[MAX_PATH];
    if (flags & SHGFI_DISPLAYNAME) u2w(name, info->szDisplayName, MAX_PATH);
    if (flags & SHGFI_TYPENAME) {
        if (folder) snprintf(text, sizeof text, "File folder");
        else if (dot && dot != name && dot[1]) {
            int n = snprintf(text, sizeof text, "%s File", dot + 1);
            for (int i = 0; i < n - 5 && text[i]; i++) text[i] = (char)(text[i] >= 'a' && text[i] <= 'z' ? text[i] - 32 : text[i]);
        }
        else snprintf(text, sizeof text, "File");
        u2w(text, info->szTypeName, 80);
    }
    if (flags & (SHGFI_SYSICONINDEX | SHGFI_ICON)) info->iIcon = folder ? 3 : 0;
    if (flags & SHGFI_ICON) {
        int side = flags & SHGFI_SMALLICON ? 16 : 32;
        info->hIcon = CreateIcon(NULL, side, side, 1, 32, NULL, NULL);
    }
    if (flags & SHGFI_ICONLOCATION) {
        int own = !folder && dot && (!strcasecmp(dot, ".ico") || !strcasecmp(dot, ".exe") || !strcasecmp(dot, ".dll"));
        u2w(own ? path : "", info->szDisplayName, MAX_PATH);
        info->iIcon = 0;
    }
    return list ? list : (void *)1;
}
