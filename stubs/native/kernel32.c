/* Stand-in for the Windows kernel32.dll functions that fenviRex P/Invokes, built as libkernel32.so
 * and placed beside the exe. Mono's global config sends "kernel32.dll" to its own runtime, so each
 * assembly importing kernel32 needs kernel32.dllmap.config beside it as <assembly>.dll.config.
 *
 * INI files, for real: GetPrivateProfileString and WritePrivateProfileString, exported as Name and
 * NameA (UTF-8 strings, CharSet.Ansi/Auto on Mono) and NameW (UTF-16, CharSet.Unicode; Mono looks
 * up NameW first for those). Windows semantics: section and key names compared case-insensitively
 * (ASCII) after trimming blanks; values trimmed and one pair of enclosing quotes removed; lines
 * starting with ';' are comments; the first matching section is used; a missing key gives the
 * default with trailing blanks removed; a NULL section lists the section names and a NULL key
 * lists the section's keys, each ending in NUL, plus a final NUL; truncation and return values
 * as on Windows. Writing creates the file and the section, replaces or adds the key, a NULL value
 * deletes the key and a NULL key deletes the section. Files may be UTF-8 (with or without BOM,
 * other bytes read as Latin-1) or UTF-16LE with BOM; the file's encoding and line ends are kept
 * (CRLF for a new file). Each access takes an flock on the file. A file name without '/' is taken
 * relative to the current directory (Windows would look in its Windows folder).
 *
 * Job objects: CreateJobObject, SetInformationJobObject, AssignProcessToJobObject, CloseHandle,
 * kept in a table inside this process (job names are not shared between processes). Information
 * classes 2 (basic) and 9 (extended limit) set the limit flags; with
 * JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE, closing the job (or this process exiting normally) sends
 * SIGKILL to its processes. A process handle can only be mapped to a Linux process when its value
 * is the pid of a live child of this process: under Mono a Process.Handle is a pointer to Mono's
 * own handle record, which native code cannot turn into a pid, so such handles are recorded (the
 * call succeeds) but cannot be ended by the job.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <unistd.h>
#include "wstr.h"

#define EXPORT __attribute__((visibility("default")))

/* ================= INI files ================= */

typedef struct { char *s; } Line; /* one line, without its line end */

typedef struct {
    Line *lines;
    size_t n;
    int crlf, utf16, bom8;
} Ini;

static void ini_free(Ini *ini)
{
    for (size_t i = 0; i < ini->n; i++) free(ini->lines[i].s);
    free(ini->lines);
    ini->lines = NULL;
    ini->n = 0;
}

static char *read_fd(int fd, size_t *len)
{
    size_t cap = 8192, n = 0;
    char *buf = malloc(cap + 2);
    ssize_t r;
    lseek(fd, 0, SEEK_SET);
    while (buf && (r = read(fd, buf + n, cap - n)) > 0) {
        n += (size_t)r;
        if (n == cap) buf = realloc(buf, (cap *= 2) + 2);
    }
    if (buf) buf[n] = buf[n + 1] = 0;
    *len = n;
    return buf;
}

/* Loads the file open on fd; an empty or new file gives no lines and CRLF line ends. */
static int ini_load(int fd, Ini *ini)
{
    size_t len;
    char *raw = read_fd(fd, &len), *text = raw;
    memset(ini, 0, sizeof *ini);
    ini->crlf = 1;
    if (!raw) return 0;
    if (len >= 2 && (unsigned char)raw[0] == 0xFF && (unsigned char)raw[1] == 0xFE) {
        size_t units = (len - 2) / 2;
        wchar16 *w = malloc((units + 1) * sizeof(wchar16));
        for (size_t i = 0; i < units; i++)
            w[i] = (wchar16)((unsigned char)raw[2 + 2 * i] | ((unsigned char)raw[3 + 2 * i] << 8));
        w[units] = 0;
        text = w16_to_utf8(w);
        free(w);
        ini->utf16 = 1;
        len = strlen(text);
    } else if (len >= 3 && memcmp(raw, "\xEF\xBB\xBF", 3) == 0) {
        ini->bom8 = 1;
        text = raw + 3;
        len -= 3;
    }
    if (len > 0) ini->crlf = 0;
    size_t cap = 64;
    ini->lines = malloc(cap * sizeof(Line));
    for (char *p = text; p < text + len;) {
        char *e = memchr(p, '\n', (size_t)(text + len - p));
        size_t l = e ? (size_t)(e - p) : (size_t)(text + len - p);
        if (l && p[l - 1] == '\r') { l--; ini->crlf = 1; }
        if (ini->n == cap) ini->lines = realloc(ini->lines, (cap *= 2) * sizeof(Line));
        ini->lines[ini->n].s = strndup(p, l);
        ini->n++;
        p = e ? e + 1 : text + len;
    }
    if (text != raw && ini->utf16) free(text);
    free(raw);
    return 1;
}

static int write_all(int fd, const char *p, size_t n)
{
    while (n) {
        ssize_t w = write(fd, p, n);
        if (w < 0) { if (errno == EINTR) continue; return 0; }
        p += w;
        n -= (size_t)w;
    }
    return 1;
}

static int ini_save(int fd, const Ini *ini)
{
    size_t total = 3;
    for (size_t i = 0; i < ini->n; i++) total += strlen(ini->lines[i].s) + 2;
    char *out = malloc(total + 1), *p = out;
    if (ini->bom8) { memcpy(p, "\xEF\xBB\xBF", 3); p += 3; }
    for (size_t i = 0; i < ini->n; i++) {
        size_t l = strlen(ini->lines[i].s);
        memcpy(p, ini->lines[i].s, l);
        p += l;
        if (ini->crlf) *p++ = '\r';
        *p++ = '\n';
    }
    int ok;
    if (lseek(fd, 0, SEEK_SET) != 0 || ftruncate(fd, 0) != 0) ok = 0;
    else if (ini->utf16) {
        size_t units;
        wchar16 *w = utf8n_to_w16(out, (size_t)(p - out), &units);
        unsigned char *b = malloc(units * 2 + 2);
        b[0] = 0xFF;
        b[1] = 0xFE;
        for (size_t i = 0; i < units; i++) { b[2 + 2 * i] = (unsigned char)(w[i] & 0xFF); b[3 + 2 * i] = (unsigned char)(w[i] >> 8); }
        ok = write_all(fd, (char *)b, units * 2 + 2);
        free(b);
        free(w);
    } else {
        ok = write_all(fd, out, (size_t)(p - out));
    }
    free(out);
    return ok;
}

static int is_blank(char c) { return c == ' ' || c == '\t'; }

/* Copy of s[0..n) with blanks trimmed at both ends. */
static char *trimmed(const char *s, size_t n)
{
    while (n && is_blank(*s)) { s++; n--; }
    while (n && is_blank(s[n - 1])) n--;
    return strndup(s, n);
}

/* A "[name]" line: returns the trimmed name (malloc'd), else NULL. */
static char *line_section(const char *s)
{
    while (is_blank(*s)) s++;
    if (*s != '[') return NULL;
    s++;
    const char *e = strchr(s, ']');
    return trimmed(s, e ? (size_t)(e - s) : strlen(s));
}

/* A key line: returns the trimmed key (malloc'd) and, if the line has '=', the value with
 * blanks and one pair of enclosing quotes removed. Blank, comment and section lines give NULL. */
static char *line_key(const char *s, char **value)
{
    const char *p = s;
    *value = NULL;
    while (is_blank(*p)) p++;
    if (!*p || *p == ';' || *p == '[') return NULL;
    const char *eq = strchr(p, '=');
    char *key = trimmed(p, eq ? (size_t)(eq - p) : strlen(p));
    if (!*key) { free(key); return NULL; }
    if (eq) {
        char *v = trimmed(eq + 1, strlen(eq + 1));
        size_t l = strlen(v);
        if (l >= 2 && (v[0] == '"' || v[0] == '\'') && v[l - 1] == v[0]) {
            memmove(v, v + 1, l - 2);
            v[l - 2] = 0;
        }
        *value = v;
    }
    return key;
}

/* Index of the header of the first section named app (or -1) and the end of that section. */
static long find_section(const Ini *ini, const char *app, size_t *end)
{
    long found = -1;
    for (size_t i = 0; i < ini->n; i++) {
        char *name = line_section(ini->lines[i].s);
        if (!name) continue;
        if (found >= 0) { free(name); *end = i; return found; }
        if (ci_equal(name, app)) found = (long)i;
        free(name);
    }
    *end = ini->n;
    return found;
}

static long find_key(const Ini *ini, size_t from, size_t to, const char *key, char **value)
{
    for (size_t i = from; i < to; i++) {
        char *v, *k = line_key(ini->lines[i].s, &v);
        if (!k) continue;
        int match = ci_equal(k, key);
        free(k);
        if (match) { *value = v; return (long)i; }
        free(v);
    }
    *value = NULL;
    return -1;
}

/* Appends a string plus its NUL to a growing byte list. */
static void list_add(char **buf, size_t *len, const char *s)
{
    size_t l = strlen(s);
    *buf = realloc(*buf, *len + l + 1);
    memcpy(*buf + *len, s, l + 1);
    *len += l + 1;
}

/* The answer in UTF-8 bytes: a value (*is_list 0) or a NUL-separated name list (*is_list 1). */
static char *profile_get(const char *app, const char *key, const char *def, const char *file, size_t *rlen, int *is_list)
{
    Ini ini;
    char *r = NULL;
    size_t n = 0;
    char *tapp = app ? trimmed(app, strlen(app)) : NULL, *tkey = key ? trimmed(key, strlen(key)) : NULL;
    int fd = file ? open(file, O_RDONLY) : -1;
    int loaded = 0;
    if (fd >= 0) {
        flock(fd, LOCK_SH);
        loaded = ini_load(fd, &ini);
        flock(fd, LOCK_UN);
        close(fd);
    }
    *is_list = !app || !key;
    if (!app) {
        for (size_t i = 0; loaded && i < ini.n; i++) {
            char *name = line_section(ini.lines[i].s);
            if (name) list_add(&r, &n, name);
            free(name);
        }
    } else if (!key) {
        size_t end;
        long s = loaded ? find_section(&ini, tapp, &end) : -1;
        for (size_t i = s + 1; s >= 0 && i < end; i++) {
            char *v, *k = line_key(ini.lines[i].s, &v);
            if (k) list_add(&r, &n, k);
            free(k);
            free(v);
        }
    } else {
        size_t end;
        char *v = NULL;
        long s = loaded ? find_section(&ini, tapp, &end) : -1;
        if (s >= 0) find_key(&ini, (size_t)s + 1, end, tkey, &v);
        if (!v) {
            const char *d = def ? def : "";
            size_t l = strlen(d);
            while (l && d[l - 1] == ' ') l--;
            v = strndup(d, l);
        }
        r = v;
        n = strlen(v);
    }
    if (loaded) ini_free(&ini);
    free(tapp);
    free(tkey);
    if (!r) r = calloc(1, 1);
    *rlen = n;
    return r;
}

/* Copies the answer into a buffer of size units (1 or 2 bytes each) with Windows' truncation:
 * a value is cut to size-1 and NUL-ended; a list that does not fit with its final NUL is cut to
 * size-2 and ends in two NULs, and the return is size-2. */
static void put_unit(void *buf, int wide, size_t i, unsigned int c)
{
    if (wide) ((wchar16 *)buf)[i] = (wchar16)c;
    else ((char *)buf)[i] = (char)c;
}

static unsigned int put_result(const char *r, size_t rlen, int is_list, void *buf, int size, int wide)
{
    if (!buf || size <= 0) return 0;
    size_t units = rlen, cap = (size_t)size, copy;
    wchar16 *w = wide ? utf8n_to_w16(r, rlen, &units) : NULL;
    if (!is_list) copy = units < cap ? units : cap - 1;
    else if (units + 1 <= cap) copy = units; /* each name already ends in NUL */
    else copy = cap >= 2 ? cap - 2 : 0;
    for (size_t i = 0; i < copy; i++) put_unit(buf, wide, i, wide ? w[i] : (unsigned char)r[i]);
    put_unit(buf, wide, copy, 0);
    if (is_list && copy + 1 < cap && (copy == 0 || copy < units)) put_unit(buf, wide, copy + 1, 0);
    free(w);
    return (unsigned int)copy;
}

EXPORT unsigned int GetPrivateProfileStringA(const char *app, const char *key, const char *def, char *buf, int size, const char *file)
{
    size_t n;
    int list;
    char *r = profile_get(app, key, def, file, &n, &list);
    unsigned int ret = put_result(r, n, list, buf, size, 0);
    free(r);
    return ret;
}

EXPORT unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def, char *buf, int size, const char *file)
{
    return GetPrivateProfileStringA(app, key, def, buf, size, file);
}

EXPORT unsigned int GetPrivateProfileStringW(const wchar16 *app, const wchar16 *key, const wchar16 *def, wchar16 *buf, int size, const wchar16 *file)
{
    char *a = w16_to_utf8(app), *k = w16_to_utf8(key), *d = w16_to_utf8(def), *f = w16_to_utf8(file);
    size_t n;
    int list;
    char *r = profile_get(a, k, d, f, &n, &list);
    unsigned int ret = put_result(r, n, list, buf, size, 1);
    free(r);
    free(a);
    free(k);
    free(d);
    free(f);
    return ret;
}

static void ini_insert(Ini *ini, size_t at, char *s)
{
    ini->lines = realloc(ini->lines, (ini->n + 1) * sizeof(Line));
    memmove(ini->lines + at + 1, ini->lines + at, (ini->n - at) * sizeof(Line));
    ini->lines[at].s = s;
    ini->n++;
}

static void ini_delete(Ini *ini, size_t from, size_t to)
{
    for (size_t i = from; i < to; i++) free(ini->lines[i].s);
    memmove(ini->lines + from, ini->lines + to, (ini->n - to) * sizeof(Line));
    ini->n -= to - from;
}

static char *key_line(const char *key, const char *val)
{
    char *s = malloc(strlen(key) + strlen(val) + 2);
    sprintf(s, "%s=%s", key, val);
    return s;
}

static unsigned int profile_write(const char *app, const char *key, const char *val, const char *file)
{
    if (!app) {
        if (!key && !val) return 1; /* Windows: flush the cache; nothing is cached here */
        errno = EINVAL;
        return 0;
    }
    if (!file) { errno = EINVAL; return 0; }
    int deleting = !key || !val;
    int fd = open(file, deleting ? O_RDWR : (O_RDWR | O_CREAT), 0644);
    if (fd < 0) return (deleting && errno == ENOENT) ? 1 : 0;
    flock(fd, LOCK_EX);
    Ini ini;
    unsigned int ok = 0;
    if (ini_load(fd, &ini)) {
        char *tapp = trimmed(app, strlen(app)), *tkey = key ? trimmed(key, strlen(key)) : NULL;
        size_t end;
        long s = find_section(&ini, tapp, &end);
        int changed = 1;
        if (!key) {
            if (s >= 0) ini_delete(&ini, (size_t)s, end);
            else changed = 0;
        } else if (s < 0) {
            if (val) {
                char *hdr = malloc(strlen(tapp) + 3);
                sprintf(hdr, "[%s]", tapp);
                ini_insert(&ini, ini.n, hdr);
                ini_insert(&ini, ini.n, key_line(tkey, val));
            } else {
                changed = 0;
            }
        } else {
            char *old;
            long k = find_key(&ini, (size_t)s + 1, end, tkey, &old);
            free(old);
            if (k >= 0 && !val) {
                ini_delete(&ini, (size_t)k, (size_t)k + 1);
            } else if (k >= 0) {
                char *v, *name = line_key(ini.lines[k].s, &v); /* keep the key as the file spells it */
                free(v);
                free(ini.lines[k].s);
                ini.lines[k].s = key_line(name, val);
                free(name);
            } else if (val) {
                size_t at = end; /* after the section's last non-blank line */
                while (at > (size_t)s + 1) {
                    const char *p = ini.lines[at - 1].s;
                    while (is_blank(*p)) p++;
                    if (*p) break;
                    at--;
                }
                ini_insert(&ini, at, key_line(tkey, val));
            } else {
                changed = 0;
            }
        }
        ok = changed ? (unsigned int)ini_save(fd, &ini) : 1;
        ini_free(&ini);
        free(tapp);
        free(tkey);
    }
    flock(fd, LOCK_UN);
    close(fd);
    return ok;
}

EXPORT unsigned int WritePrivateProfileStringA(const char *app, const char *key, const char *val, const char *file)
{
    return profile_write(app, key, val, file);
}

EXPORT unsigned int WritePrivateProfileString(const char *app, const char *key, const char *val, const char *file)
{
    return profile_write(app, key, val, file);
}

EXPORT unsigned int WritePrivateProfileStringW(const wchar16 *app, const wchar16 *key, const wchar16 *val, const wchar16 *file)
{
    char *a = w16_to_utf8(app), *k = w16_to_utf8(key), *v = w16_to_utf8(val), *f = w16_to_utf8(file);
    unsigned int ok = profile_write(a, k, v, f);
    free(a);
    free(k);
    free(v);
    free(f);
    return ok;
}

/* ================= Job objects ================= */

#define MAX_JOBS 64
#define MAX_PROCS 64
#define JOB_HANDLE_BASE 0x4A0B0000
#define JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE 0x2000

typedef struct {
    int used;
    unsigned int flags;
    int nproc;
    intptr_t handle[MAX_PROCS];
    long pid[MAX_PROCS]; /* 0 when the handle does not map to a process here */
} Job;

static Job jobs[MAX_JOBS];
static pthread_mutex_t jobs_lock = PTHREAD_MUTEX_INITIALIZER;

static Job *job_of(intptr_t h)
{
    intptr_t i = (h - JOB_HANDLE_BASE) / 4;
    if (h < JOB_HANDLE_BASE || (h - JOB_HANDLE_BASE) % 4 || i >= MAX_JOBS || !jobs[i].used) return NULL;
    return &jobs[i];
}

/* The pid a process handle stands for: only a live child of this process qualifies. */
static long child_pid(intptr_t h)
{
    if (h <= 0 || h > 0x3FFFFFFF) return 0;
    char path[64], buf[512];
    snprintf(path, sizeof path, "/proc/%ld/stat", (long)h);
    int fd = open(path, O_RDONLY);
    if (fd < 0) return 0;
    ssize_t n = read(fd, buf, sizeof buf - 1);
    close(fd);
    if (n <= 0) return 0;
    buf[n] = 0;
    char *p = strrchr(buf, ')');
    char state;
    long ppid;
    if (!p || sscanf(p + 1, " %c %ld", &state, &ppid) != 2) return 0;
    return (ppid == (long)getpid() && state != 'Z' && state != 'X') ? (long)h : 0;
}

static void job_end(Job *j)
{
    if (j->flags & JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE)
        for (int i = 0; i < j->nproc; i++)
            if (j->pid[i] && child_pid(j->pid[i]) == j->pid[i]) /* still ours: not a reused pid */
                kill((pid_t)j->pid[i], SIGKILL);
    memset(j, 0, sizeof *j);
}

static intptr_t create_job(void)
{
    intptr_t h = 0;
    pthread_mutex_lock(&jobs_lock);
    for (int i = 0; i < MAX_JOBS && !h; i++)
        if (!jobs[i].used) {
            memset(&jobs[i], 0, sizeof jobs[i]);
            jobs[i].used = 1;
            h = JOB_HANDLE_BASE + 4 * i;
        }
    pthread_mutex_unlock(&jobs_lock);
    if (!h) errno = ENOMEM;
    return h;
}

/* The security attributes and the name are ignored: jobs are not shared between processes. */
EXPORT intptr_t CreateJobObjectW(void *attrs, const wchar16 *name) { (void)attrs; (void)name; return create_job(); }
EXPORT intptr_t CreateJobObjectA(void *attrs, const char *name) { (void)attrs; (void)name; return create_job(); }
EXPORT intptr_t CreateJobObject(void *attrs, const char *name) { (void)attrs; (void)name; return create_job(); }

/* Classes 2 (JOBOBJECT_BASIC_LIMIT_INFORMATION) and 9 (JOBOBJECT_EXTENDED_LIMIT_INFORMATION):
 * LimitFlags is the DWORD at byte 16 of both. Other classes are refused. */
EXPORT int SetInformationJobObject(intptr_t job, int info_class, const void *info, unsigned int length)
{
    int ok = 0;
    pthread_mutex_lock(&jobs_lock);
    Job *j = job_of(job);
    if (!j) errno = EBADF;
    else if ((info_class != 2 && info_class != 9) || !info || length < 20) errno = EINVAL;
    else {
        memcpy(&j->flags, (const char *)info + 16, 4);
        ok = 1;
    }
    pthread_mutex_unlock(&jobs_lock);
    return ok;
}

EXPORT int AssignProcessToJobObject(intptr_t job, intptr_t process)
{
    int ok = 0;
    long pid = child_pid(process);
    pthread_mutex_lock(&jobs_lock);
    Job *j = job_of(job);
    if (!j || !process) errno = EBADF;
    else if (j->nproc >= MAX_PROCS) errno = ENOMEM;
    else {
        j->handle[j->nproc] = process;
        j->pid[j->nproc] = pid;
        j->nproc++;
        ok = 1;
    }
    pthread_mutex_unlock(&jobs_lock);
    return ok;
}

/* Only job handles are known here; any other handle is refused (FALSE). */
EXPORT int CloseHandle(intptr_t h)
{
    int ok = 0;
    pthread_mutex_lock(&jobs_lock);
    Job *j = job_of(h);
    if (j) { job_end(j); ok = 1; }
    else errno = EBADF;
    pthread_mutex_unlock(&jobs_lock);
    return ok;
}

/* Windows closes a process's handles when it exits, which ends kill-on-close jobs. */
__attribute__((destructor)) static void close_jobs_at_exit(void)
{
    for (int i = 0; i < MAX_JOBS; i++)
        if (jobs[i].used) job_end(&jobs[i]);
}
