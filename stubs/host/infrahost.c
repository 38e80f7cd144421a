/* Stand-in for the native host application: plain C implementation of infrahost.h (libinfrahost.so). */
#define _GNU_SOURCE
#include "infrahost.h"
#include <ctype.h>
#include <dlfcn.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

/* ---- SCString ---- */

static void sc_set(SCString *s, const char *p, int n)
{
    char *d = malloc(n + 1);
    if (n > 0)
        memcpy(d, p, n);
    d[n] = 0;
    free(s->pszData);
    s->pszData = d;
    s->nLength = n;
    s->nAlloc = n + 1;
}

static SCString *sc_init(SCString *s, const char *p, int n)
{
    s->pszData = NULL;
    sc_set(s, p, n);
    return s;
}

SCString *SCStringConstruct(SCString *self) { return sc_init(self, "", 0); }
SCString *SCStringConstructChars(SCString *self, const char *psz) { return sc_init(self, psz ? psz : "", psz ? (int)strlen(psz) : 0); }
SCString *SCStringConstructCopy(SCString *self, const SCString *src) { return sc_init(self, src->pszData, src->nLength); }

SCString *SCStringConstructRepeat(SCString *self, char ch, int nCount)
{
    sc_init(self, "", 0);
    if (nCount > 0) {
        char *p = malloc(nCount);
        memset(p, ch, nCount);
        sc_set(self, p, nCount);
        free(p);
    }
    return self;
}

void SCStringDestroy(SCString *self)
{
    free(self->pszData);
    self->pszData = NULL;
    self->nLength = self->nAlloc = 0;
}

int SCStringQueryLength(SCString *self) { return self->nLength; }
int SCStringQueryInt(SCString *self) { return atoi(self->pszData); }
void SCStringClear(SCString *self) { sc_set(self, "", 0); }
char SCStringCharAt(SCString *self, int nIndex) { return nIndex >= 0 && nIndex < self->nLength ? self->pszData[nIndex] : 0; }
char *SCStringChars(SCString *self) { return self->pszData; }
char *SCStringBuffer(SCString *self) { return self->pszData; }
double SCStringToDouble(SCString *self) { return strtod(self->pszData, NULL); }

SCString *SCStringAssign(SCString *self, const char *psz)
{
    sc_set(self, psz ? psz : "", psz ? (int)strlen(psz) : 0);
    return self;
}

SCString *SCStringAssignString(SCString *self, const SCString *src)
{
    if (self != src)
        sc_set(self, src->pszData, src->nLength);
    return self;
}

SCString *SCStringCopy(SCString *self, const SCString *src) { return SCStringAssignString(self, src); }

SCString *SCStringLeft(SCString *self, SCString *result, int nCount)
{
    if (nCount < 0) nCount = 0;
    if (nCount > self->nLength) nCount = self->nLength;
    return sc_init(result, self->pszData, nCount);
}

SCString *SCStringRight(SCString *self, SCString *result, int nCount)
{
    if (nCount < 0) nCount = 0;
    if (nCount > self->nLength) nCount = self->nLength;
    return sc_init(result, self->pszData + self->nLength - nCount, nCount);
}

void SCStringSetCharAt(SCString *self, char ch, int nIndex)
{
    if (nIndex >= 0 && nIndex < self->nLength)
        self->pszData[nIndex] = ch;
}

int SCStringFind(SCString *self, const char *pszSub, int nStart, int nIgnoreCase)
{
    if (nStart < 0) nStart = 0;
    if (nStart > self->nLength) return -1;
    const char *p = nIgnoreCase ? strcasestr(self->pszData + nStart, pszSub) : strstr(self->pszData + nStart, pszSub);
    return p ? (int)(p - self->pszData) : -1;
}

int SCStringFindChar(SCString *self, char ch, int nStart)
{
    if (nStart < 0) nStart = 0;
    for (int i = nStart; i < self->nLength; i++)
        if (self->pszData[i] == ch)
            return i;
    return -1;
}

static SCString *sc_join(SCString *result, const char *a, int na, const char *b, int nb)
{
    char *p = malloc(na + nb + 1);
    memcpy(p, a, na);
    memcpy(p + na, b, nb);
    sc_init(result, p, na + nb);
    free(p);
    return result;
}

SCString *SCStringAppend(SCString *self, const SCString *other)
{
    SCString t;
    sc_join(&t, self->pszData, self->nLength, other->pszData, other->nLength);
    free(self->pszData);
    *self = t;
    return self;
}

SCString *SCStringConcat(SCString *self, const SCString *other) { return SCStringAppend(self, other); }

void SCStringTrim(SCString *self)
{
    int b = 0, e = self->nLength;
    while (b < e && isspace((unsigned char)self->pszData[b])) b++;
    while (e > b && isspace((unsigned char)self->pszData[e - 1])) e--;
    memmove(self->pszData, self->pszData + b, e - b);
    self->pszData[e - b] = 0;
    self->nLength = e - b;
}

SCString *SCStringAdd(SCString *result, const SCString *a, const SCString *b) { return sc_join(result, a->pszData, a->nLength, b->pszData, b->nLength); }
SCString *SCStringAddCharsString(SCString *result, const char *a, const SCString *b) { return sc_join(result, a, (int)strlen(a), b->pszData, b->nLength); }
SCString *SCStringAddStringChars(SCString *result, const SCString *a, const char *b) { return sc_join(result, a->pszData, a->nLength, b, (int)strlen(b)); }

void FreeChars(char *psz) { free(psz); }

int CompareChars(const char *a, const char *b, unsigned nLenA, unsigned nLenB)
{
    int r = memcmp(a, b, nLenA < nLenB ? nLenA : nLenB);
    if (r != 0) return r;
    return nLenA < nLenB ? -1 : nLenA > nLenB ? 1 : 0;
}

/* ---- host strings ---- */

GwString *GwStringFromChars(GwString *self, const char *psz) { self->psz = strdup(psz ? psz : ""); return self; }
void GwStringDestroy(GwString *self) { free(self->psz); self->psz = NULL; }
GwUDStr *GwUDStrFromGwString(GwUDStr *self, const GwString *src) { self->psz = strdup(src->psz ? src->psz : ""); return self; }
void GwUDStrDestroy(GwUDStr *self) { free(self->psz); self->psz = NULL; }

/* ---- record: stdout and the log file ---- */

static void path_next_to_library(char *buf, size_t size, const char *name)
{
    Dl_info info;
    const char *slash = NULL;
    if (dladdr((void *)path_next_to_library, &info) && info.dli_fname)
        slash = strrchr(info.dli_fname, '/');
    if (slash)
        snprintf(buf, size, "%.*s/%s", (int)(slash - info.dli_fname), info.dli_fname, name);
    else
        snprintf(buf, size, "%s", name);
}

static void record(const char *fmt, ...) __attribute__((format(printf, 1, 2)));

static void record(const char *fmt, ...)
{
    static char path[4096];
    va_list ap;
    if (!path[0]) {
        const char *env = getenv("INFRAHOST_LOG");
        if (env && *env)
            snprintf(path, sizeof path, "%s", env);
        else
            path_next_to_library(path, sizeof path, "infrahost.log");
    }
    fputs("infrahost: ", stdout);
    va_start(ap, fmt);
    vprintf(fmt, ap);
    va_end(ap);
    fputc('\n', stdout);
    fflush(stdout);
    FILE *f = fopen(path, "a");
    if (f) {
        va_start(ap, fmt);
        vfprintf(f, fmt, ap);
        va_end(ap);
        fputc('\n', f);
        fclose(f);
    }
}

/* ---- global variables ---- */

typedef struct GlbVar { char *name; SCString value; struct GlbVar *next; } GlbVar;
static GlbVar *glbvars;

static GlbVar *glbvar(const char *name, int create)
{
    for (GlbVar *v = glbvars; v; v = v->next)
        if (strcasecmp(v->name, name) == 0)
            return v;
    if (!create)
        return NULL;
    GlbVar *v = calloc(1, sizeof *v);
    v->name = strdup(name);
    SCStringConstruct(&v->value);
    v->next = glbvars;
    glbvars = v;
    return v;
}

SCGlbVarSTRING *SCGlbVarStringConstruct(SCGlbVarSTRING *self, const SCString *name, unsigned nFlags, short nScope)
{
    (void)nFlags; (void)nScope;
    self->pEntry = glbvar(name->pszData, 1);
    return self;
}

void SCGlbVarStringDestroy(SCGlbVarSTRING *self) { self->pEntry = NULL; }
SCString *SCGlbVarStringValue(SCGlbVarSTRING *self) { return &((GlbVar *)self->pEntry)->value; }

SCGlbVarSTRING *SCGlbVarStringAssign(SCGlbVarSTRING *self, const SCString *value)
{
    SCStringAssignString(&((GlbVar *)self->pEntry)->value, value);
    return self;
}

void GlbVarSet(const char *name, const char *value, int nKeepCodePage)
{
    (void)nKeepCodePage;
    SCStringAssign(&glbvar(name, 1)->value, value);
}

int GlbVarGet(const char *name, SCString *value)
{
    GlbVar *v = glbvar(name, 0);
    SCStringAssign(value, v ? v->value.pszData : "");
    return v ? 0 : -1;
}

/* ---- ini ---- */

typedef struct IniEntry { char *section, *key, *value; struct IniEntry *next; } IniEntry;
static IniEntry *ini;
static int ini_loaded;

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) e--;
    *e = 0;
    return s;
}

static void ini_load(void)
{
    char path[4096], line[8192], section[1024] = "";
    IniEntry **tail = &ini;
    ini_loaded = 1;
    const char *env = getenv("INFRAHOST_INI");
    if (env && *env)
        snprintf(path, sizeof path, "%s", env);
    else
        path_next_to_library(path, sizeof path, "Host.ini");
    FILE *f = fopen(path, "r");
    if (!f) {
        record("INI %s not found", path);
        return;
    }
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line);
        if (*s == ';' || *s == '#' || !*s)
            continue;
        if (*s == '[') {
            char *e = strchr(s, ']');
            if (e) *e = 0;
            snprintf(section, sizeof section, "%s", trim(s + 1));
            continue;
        }
        char *eq = strchr(s, '=');
        if (!eq)
            continue;
        *eq = 0;
        IniEntry *n = calloc(1, sizeof *n);
        n->section = strdup(section);
        n->key = strdup(trim(s));
        n->value = strdup(trim(eq + 1));
        *tail = n;
        tail = &n->next;
    }
    fclose(f);
}

static IniEntry *ini_find(const char *section, const char *key)
{
    if (!ini_loaded)
        ini_load();
    for (IniEntry *e = ini; e; e = e->next)
        if (strcasecmp(e->section, section) == 0 && strcasecmp(e->key, key) == 0)
            return e;
    return NULL;
}

int IniQueryValue(const char *section, const char *key, SCString *value)
{
    IniEntry *e = ini_find(section, key);
    if (!e)
        return -1;
    SCStringAssign(value, e->value);
    return 0;
}

int IniQueryEntry(const char *section, unsigned nEntry, SCString *key, SCString *value)
{
    unsigned n = 0;
    if (!ini_loaded)
        ini_load();
    for (IniEntry *e = ini; e; e = e->next)
        if (strcasecmp(e->section, section) == 0 && ++n == nEntry) {
            SCStringAssign(key, e->key);
            SCStringAssign(value, e->value);
            return 0;
        }
    return -1;
}

int IniValueIsTrueChars(const char *section, const char *key, int *pFound)
{
    IniEntry *e = ini_find(section, key);
    if (pFound)
        *pFound = e != NULL;
    if (!e)
        return 0;
    return strcmp(e->value, "1") == 0 || strcasecmp(e->value, "true") == 0 || strcasecmp(e->value, "yes") == 0 || strcasecmp(e->value, "on") == 0;
}

int IniValueIsTrue(const SCString *section, const SCString *key, int *pFound)
{
    return IniValueIsTrueChars(section->pszData, key->pszData, pFound);
}

/* ---- licence and components ---- */

int IsFeatureLicensed(const char *featureCode)
{
    record("LICENSE %s: not licensed", featureCode ? featureCode : "");
    return 0;
}

int IsAvailable(const char *component) { return IniValueIsTrueChars("Components", component, NULL); }

/* ---- what only the host can do: recorded ---- */

int DoMacros(const char *text, SCString *result)
{
    if (!text) text = "";
    if (strncasecmp(text, "SendMailEx(", 11) == 0) {
        GlbVar *body = glbvar("GV_MAIL_BODY", 0);
        record("MAIL %s body=%d bytes", text, body ? body->value.nLength : 0);
        SCStringAssign(result, "");
        return 0;
    }
    record("MACRO %s", text);
    /* %NAME% stands for the global variable NAME where one is kept; any other text stays as it is. */
    size_t len = 0, cap = strlen(text) + 1;
    char *out = malloc(cap);
    for (const char *p = text; *p; ) {
        const char *end = *p == '%' ? strchr(p + 1, '%') : NULL;
        GlbVar *v = NULL;
        if (end && end > p + 1) {
            char *name = strndup(p + 1, end - p - 1);
            v = glbvar(name, 0);
            free(name);
        }
        const char *piece = v ? v->value.pszData : p;
        size_t n = v ? (size_t)v->value.nLength : 1;
        if (len + n + 1 > cap)
            out = realloc(out, cap = 2 * (len + n + 1));
        memcpy(out + len, piece, n);
        len += n;
        p = v ? end + 1 : p + 1;
    }
    sc_set(result, out, (int)len);
    free(out);
    return 0;
}

int ExecuteIma(const char *ima) { record("IMA %s", ima ? ima : ""); return 0; }
int ExecuteImaScript(const char *script) { record("IMASCRIPT %s", script ? script : ""); return 0; }
int ExecuteCallback(const char *callback, const char *data) { record("CALLBACK %s %s", callback ? callback : "", data ? data : ""); return 0; }
void SysLog(const char *msg, const char *source, int nError, int nType) { record("SYSLOG %s %d %d %s", source ? source : "", nError, nType, msg ? msg : ""); }
void OpenHelp(const char *actionType, const char *actionName) { record("HELP %s %s", actionType ? actionType : "", actionName ? actionName : ""); }

SCString *SilDo(SCString *result, const SCString *command, unsigned nFlags)
{
    record("SIL %s %u", command->pszData, nFlags);
    return SCStringConstruct(result);
}

struct GwCore { int nUnused; };
static GwCore core;
GwCore *GwConnection(HWND hwnd) { (void)hwnd; return &core; }
short QueryShortValue(void) { return 0; }
char QueryCharFlag(void) { return 0; }

/* ---- windows and memory ---- */

typedef struct Parent { HWND child, parent; struct Parent *next; } Parent;
static Parent *parents;

HWND SetParent(HWND child, HWND newParent)
{
    Parent *p;
    for (p = parents; p && p->child != child; p = p->next)
        ;
    if (!p) {
        p = calloc(1, sizeof *p);
        p->child = child;
        p->next = parents;
        parents = p;
    }
    HWND old = p->parent;
    p->parent = newParent;
    return old;
}

HWND GetParent(HWND child)
{
    for (Parent *p = parents; p; p = p->next)
        if (p->child == child)
            return p->parent;
    return NULL;
}

int SendMessageW(HWND hwnd, unsigned msg, unsigned wParam, int lParam)
{
    record("MESSAGE %p %u %u %d", hwnd, msg, wParam, lParam);
    return 0;
}

void Sleep(unsigned nMilliseconds) { usleep(nMilliseconds * 1000u); }
void *new(unsigned nSize) { return calloc(1, nSize ? nSize : 1); }
void delete(void *p, unsigned nSize) { (void)nSize; free(p); }
void DeleteArray(void *p, unsigned nSize) { (void)nSize; free(p); }
