/* Stands in for Windows' winmm.dll on machines without Windows, built into libwinmm.so, which Mono
   loads for DllImport("winmm.dll"). Nothing is heard: PlaySoundW takes a wave file that exists as
   the sound playing, and the MCI string commands keep the devices opened by alias with their
   mode, answering with the MCI error codes for what they cannot do. */
#include <stdio.h>
#include <stdlib.h>
#include <strings.h>
#include "win32.h"

#define SND_FILENAME 0x00020000
#define MCIERR_BASE 256
#define MCIERR_UNRECOGNIZED_KEYWORD (MCIERR_BASE + 3)
#define MCIERR_UNRECOGNIZED_COMMAND (MCIERR_BASE + 5)
#define MCIERR_INVALID_DEVICE_NAME (MCIERR_BASE + 7)
#define MCIERR_PARAM_OVERFLOW (MCIERR_BASE + 12)
#define MCIERR_MISSING_PARAMETER (MCIERR_BASE + 17)
#define MCIERR_FILE_NOT_FOUND (MCIERR_BASE + 19)
#define MCIERR_DUPLICATE_ALIAS (MCIERR_BASE + 33)

static const struct { int code; const char *text; } errors[] = {
    { MCIERR_UNRECOGNIZED_KEYWORD, "The command has a keyword that this device does not know." },
    { MCIERR_UNRECOGNIZED_COMMAND, "The command is not an MCI command." },
    { MCIERR_INVALID_DEVICE_NAME, "No device is open under this name or alias." },
    { MCIERR_PARAM_OVERFLOW, "The reply does not fit in the return buffer." },
    { MCIERR_MISSING_PARAMETER, "The command lacks a parameter it needs." },
    { MCIERR_FILE_NOT_FOUND, "The file was not found." },
    { MCIERR_DUPLICATE_ALIAS, "The alias is already used by an open device." },
};

typedef struct { char alias[256], file[4096], mode[16]; int id; } DEVICE;

static DEVICE devices[64];
static int nextId = 1;
static char playing[4096];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

BOOL PlaySoundW(const WCHAR *sound, HMODULE module, DWORD flags)
{
    char path[4096], head[12];
    BOOL played = FALSE;
    w2u(sound, path, sizeof path);
    pthread_mutex_lock(&lock);
    if (!sound || !*sound) {
        playing[0] = 0;
        played = TRUE;
    } else if (flags & SND_FILENAME) {
        FILE *f = fopen(path, "rb");
        if (f && fread(head, 1, 12, f) == 12 && !memcmp(head, "RIFF", 4) && !memcmp(head + 8, "WAVE", 4)) {
            strcpy(playing, path);
            played = TRUE;
        }
        if (f) fclose(f);
    }
    pthread_mutex_unlock(&lock);
    return played;
}

/* Splits a command into words; a quoted word may hold spaces. */
static int words(char *s, char **word, int max)
{
    int n = 0;
    while (n < max) {
        while (*s == ' ' || *s == '\t') s++;
        if (!*s) break;
        char end = *s == '"' ? '"' : ' ';
        if (end == '"') s++;
        word[n++] = s;
        while (*s && *s != end && !(end == ' ' && *s == '\t')) s++;
        if (*s) *s++ = 0;
    }
    return n;
}

static DEVICE *device(const char *alias)
{
    for (size_t i = 0; i < sizeof devices / sizeof *devices; i++)
        if (devices[i].id && !strcasecmp(devices[i].alias, alias)) return &devices[i];
    return NULL;
}

static int command(int n, char **word, char *reply, size_t size)
{
    DEVICE *d = n > 1 ? device(word[1]) : NULL;
    if (n < 1) return MCIERR_UNRECOGNIZED_COMMAND;
    if (!strcasecmp(word[0], "open")) {
        const char *alias = n > 1 ? word[1] : NULL;
        for (int i = 2; i + 1 < n; i++)
            if (!strcasecmp(word[i], "alias")) alias = word[i + 1];
        if (!alias) return MCIERR_MISSING_PARAMETER;
        FILE *f = fopen(word[1], "rb");
        if (!f) return MCIERR_FILE_NOT_FOUND;
        fclose(f);
        if (device(alias)) return MCIERR_DUPLICATE_ALIAS;
        for (size_t i = 0; i < sizeof devices / sizeof *devices; i++)
            if (!devices[i].id) {
                DEVICE *o = &devices[i];
                snprintf(o->alias, sizeof o->alias, "%s", alias);
                snprintf(o->file, sizeof o->file, "%s", word[1]);
                strcpy(o->mode, "stopped");
                o->id = nextId++;
                snprintf(reply, size, "%d", o->id);
                return 0;
            }
        return MCIERR_PARAM_OVERFLOW;
    }
    int known = !strcasecmp(word[0], "play") || !strcasecmp(word[0], "stop") ||
                !strcasecmp(word[0], "status") || !strcasecmp(word[0], "close");
    if (!known) return MCIERR_UNRECOGNIZED_COMMAND;
    if (n < 2) return MCIERR_MISSING_PARAMETER;
    if (!strcasecmp(word[0], "close") && !strcasecmp(word[1], "all")) {
        memset(devices, 0, sizeof devices);
        return 0;
    }
    if (!d) return MCIERR_INVALID_DEVICE_NAME;
    if (!strcasecmp(word[0], "play")) strcpy(d->mode, "playing");
    else if (!strcasecmp(word[0], "stop")) strcpy(d->mode, "stopped");
    else if (!strcasecmp(word[0], "close")) d->id = 0;
    else if (n < 3) return MCIERR_MISSING_PARAMETER;
    else if (!strcasecmp(word[2], "mode")) snprintf(reply, size, "%s", d->mode);
    else return MCIERR_UNRECOGNIZED_KEYWORD;
    return 0;
}

DWORD mciSendStringW(const WCHAR *commandText, WCHAR *returnText, UINT returnSize, HWND callback)
{
    char text[8192], reply[256] = "", *word[32];
    w2u(commandText, text, sizeof text);
    pthread_mutex_lock(&lock);
    int error = command(words(text, word, 32), word, reply, sizeof reply);
    pthread_mutex_unlock(&lock);
    if (!error && returnText && returnSize) {
        if (u2w(reply, returnText, returnSize) < strlen(reply)) return MCIERR_PARAM_OVERFLOW;
    }
    return (DWORD)error;
}

BOOL mciGetErrorStringW(DWORD error, WCHAR *text, UINT size)
{
    for (size_t i = 0; i < sizeof errors / sizeof *errors; i++)
        if (errors[i].code == (int)error) {
            u2w(errors[i].text, text, size);
            return TRUE;
        }
    if (size) text[0] = 0;
    return FALSE;
}
