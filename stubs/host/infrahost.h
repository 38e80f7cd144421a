/* Stand-in for the native host application's API (libinfrahost.so): only what InfoCenter and infraOMA call. */
#ifndef INFRAHOST_H
#define INFRAHOST_H

/* Conventions: 64-bit Linux, every function is plain C (cdecl); the host's "thiscall" members take `this` first.
   Strings are NUL-terminated UTF-8. Where a function hands a string back it writes it into an SCString the
   caller has constructed (SCStringConstruct) and later destroys (SCStringDestroy).
   The ini file is $INFRAHOST_INI (default: Host.ini next to libinfrahost.so); the record of what only the host
   can do (macros, IMA, callbacks, SysLog, help, mail, messages) goes, one line each, to stdout and to
   $INFRAHOST_LOG (default: infrahost.log next to libinfrahost.so). */

typedef void *HWND;

/* The host's string: a heap buffer, its length and its allocated size (always NUL-terminated, never NULL after
   construction). Managed twin: struct SCString in stubs/host/HostApi (GetBuffer() returns pszData). */
typedef struct SCString { char *pszData; int nLength; int nAlloc; } SCString;

/* A global variable of the host: a handle on one entry of the host's global-variable store. */
typedef struct SCGlbVarSTRING { void *pEntry; } SCGlbVarSTRING;

/* The host's own string types (GwString: a C string; GwUDStr: a string built from a GwString). */
typedef struct GwString { char *psz; } GwString;
typedef struct GwUDStr { char *psz; } GwUDStr;

/* The host's connection object, opaque. */
typedef struct GwCore GwCore;

/* ---- SCString (Module1 names these; overloads that C cannot tell apart have their own names) ---- */
SCString *SCStringConstruct(SCString *self);                                   /* empty string */
SCString *SCStringConstructChars(SCString *self, const char *psz);             /* copy of psz (NULL = empty) */
SCString *SCStringConstructRepeat(SCString *self, char ch, int nCount);        /* ch repeated nCount times */
SCString *SCStringConstructCopy(SCString *self, const SCString *src);          /* copy of src */
void SCStringDestroy(SCString *self);                                          /* frees the buffer */
int SCStringQueryLength(SCString *self);                                       /* length in bytes */
int SCStringQueryInt(SCString *self);                                          /* atoi of the text */
void SCStringClear(SCString *self);                                            /* makes it empty */
char SCStringCharAt(SCString *self, int nIndex);                               /* byte at nIndex, 0 outside */
char *SCStringChars(SCString *self);                                           /* the NUL-terminated buffer */
double SCStringToDouble(SCString *self);                                       /* strtod of the text */
SCString *SCStringAssign(SCString *self, const char *psz);                     /* self = psz; returns self */
SCString *SCStringAssignString(SCString *self, const SCString *src);           /* self = src; returns self */
SCString *SCStringLeft(SCString *self, SCString *result, int nCount);          /* constructs result = first nCount bytes; returns result */
SCString *SCStringRight(SCString *self, SCString *result, int nCount);         /* constructs result = last nCount bytes; returns result */
void SCStringSetCharAt(SCString *self, char ch, int nIndex);                   /* sets the byte at nIndex (inside the string) */
int SCStringFind(SCString *self, const char *pszSub, int nStart, int nIgnoreCase); /* index of pszSub from nStart, -1 if none */
int SCStringFindChar(SCString *self, char ch, int nStart);                     /* index of ch from nStart, -1 if none */
char *SCStringBuffer(SCString *self);                                          /* the writable buffer (same as Chars) */
SCString *SCStringAppend(SCString *self, const SCString *other);               /* self += other; returns self */
SCString *SCStringConcat(SCString *self, const SCString *other);               /* same as SCStringAppend */
void SCStringTrim(SCString *self);                                             /* strips leading/trailing white space */
SCString *SCStringCopy(SCString *self, const SCString *src);                   /* same as SCStringAssignString */
SCString *SCStringAdd(SCString *result, const SCString *a, const SCString *b); /* constructs result = a + b; returns result */
SCString *SCStringAddCharsString(SCString *result, const char *a, const SCString *b); /* constructs result = a + b */
SCString *SCStringAddStringChars(SCString *result, const SCString *a, const char *b); /* constructs result = a + b */
void FreeChars(char *psz);                                                     /* frees a buffer the host allocated */
int CompareChars(const char *a, const char *b, unsigned nLenA, unsigned nLenB); /* memcmp-style compare of two byte ranges: <0, 0, >0 */

/* ---- host strings ---- */
GwString *GwStringFromChars(GwString *self, const char *psz);                  /* constructs a GwString from psz */
void GwStringDestroy(GwString *self);                                          /* frees it */
GwUDStr *GwUDStrFromGwString(GwUDStr *self, const GwString *src);              /* constructs a GwUDStr from a GwString */
void GwUDStrDestroy(GwUDStr *self);                                            /* frees it */

/* ---- global variables (one store, kept for the life of the process) ---- */
SCGlbVarSTRING *SCGlbVarStringConstruct(SCGlbVarSTRING *self, const SCString *name, unsigned nFlags, short nScope); /* binds self to variable `name` (created empty if new) */
void SCGlbVarStringDestroy(SCGlbVarSTRING *self);                              /* unbinds; the value stays in the store */
SCString *SCGlbVarStringValue(SCGlbVarSTRING *self);                           /* the stored value (owned by the store) */
SCGlbVarSTRING *SCGlbVarStringAssign(SCGlbVarSTRING *self, const SCString *value); /* stores value; returns self */
void GlbVarSet(const char *name, const char *value, int nKeepCodePage);        /* set_gv: stores value under name */
int GlbVarGet(const char *name, SCString *value);                              /* get_gv: value into *value; 0 if set, -1 if unknown (value = "") */

/* ---- ini ---- */
int IniQueryValue(const char *section, const char *key, SCString *value);      /* 0 and value if [section] key exists, else -1 (value untouched) */
int IniQueryEntry(const char *section, unsigned nEntry, SCString *key, SCString *value); /* nEntry-th (1-based) entry of [section]: 0, else -1 */
int IniValueIsTrue(const SCString *section, const SCString *key, int *pFound); /* 1 if the value is 1/true/yes/on; *pFound (if not NULL) = 1 if the key exists */
int IniValueIsTrueChars(const char *section, const char *key, int *pFound);    /* the same with C strings */

/* ---- licence and components ---- */
int IsFeatureLicensed(const char *featureCode);                                /* always 0 (not licensed) */
int IsAvailable(const char *component);                                        /* 1 if the ini has [Components] component=1/true, else 0 */

/* ---- what only the host can do: recorded ---- */
int DoMacros(const char *text, SCString *result);                              /* records the text; result = text (nothing to expand), or "" for SendMailEx(...) (mail recorded as sent); returns 0 */
int ExecuteIma(const char *ima);                                               /* records "IMA ima"; returns 0 */
int ExecuteImaScript(const char *script);                                      /* records "IMASCRIPT script"; returns 0 */
int ExecuteCallback(const char *callback, const char *data);                   /* records "CALLBACK callback data"; returns 0 */
void SysLog(const char *msg, const char *source, int nError, int nType);       /* records "SYSLOG source error type msg" */
void OpenHelp(const char *actionType, const char *actionName);                 /* records "HELP type name" */
SCString *SilDo(SCString *result, const SCString *command, unsigned nFlags);   /* records "SIL command"; constructs result = ""; returns result */
GwCore *GwConnection(HWND hwnd);                                               /* the host's connection object (one static opaque object) */
short QueryShortValue(void);                                                   /* 0 */
char QueryCharFlag(void);                                                      /* 0 */

/* ---- windows and memory ---- */
HWND SetParent(HWND child, HWND newParent);                                    /* keeps child's parent; returns the previous one (NULL if none) */
HWND GetParent(HWND child);                                                    /* the parent kept by SetParent, NULL if none */
int SendMessageW(HWND hwnd, unsigned msg, unsigned wParam, int lParam);        /* records "MESSAGE hwnd msg wparam lparam"; returns 0 */
void Sleep(unsigned nMilliseconds);                                            /* sleeps */
void *new(unsigned nSize);                                                     /* operator new: nSize zeroed bytes */
void delete(void *p, unsigned nSize);                                          /* operator delete */
void DeleteArray(void *p, unsigned nSize);                                     /* operator delete[] */

#endif
