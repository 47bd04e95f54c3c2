/* Stand-in for the Windows user32.dll functions that fenviRex P/Invokes, built as libuser32.so
 * (plus the name libUser32.so, because some imports spell it "User32.dll") and placed beside the
 * exe, where Mono's DllImport finds it.
 *
 * Functions: RegisterWindowMessage, FindWindow, GetWindowTextLength, GetWindowText, SendMessage,
 * ShowWindow, SetForegroundWindow. Mono looks up "NameW" first for CharSet.Unicode imports and
 * "Name" then "NameA" for Ansi/Auto ones (UTF-8 on Linux), so each string function is exported as
 * Name/NameA (UTF-8) and NameW (UTF-16).
 *
 * Shared state lives in a per-user directory D:
 *     D = $USER32_DIR, else $XDG_RUNTIME_DIR/user32, else ${TMPDIR:-/tmp}/user32-<uid>
 *
 * Registered window messages: D/messages, one name per line, guarded by flock. The n-th line
 * (from 0) is message id 0xC000 + n, so every process that registers the same name (compared
 * case-insensitively, as Windows does) gets the same id. '\' , CR and LF in names are stored as
 * \\ , \r and \n.
 *
 * "Windows" of other programs: D/windows/<pid>, one file per announced window, named by the
 * decimal pid of the process that owns it, holding two lines:
 *     <class name>\n<window title>\n
 * The handle of such a window is the pid. A window counts only while its process is alive
 * (kill(pid, 0), not a zombie); files of dead processes are removed when next seen. To announce:
 * write the file (best to a temporary name in D/windows, then rename it to the pid) and remove
 * it on exit. user32-window.sh does this for a shell, or wraps a command with exec so the pid is
 * the command's own. Example for the X-Plane stand-in: class "X-System", any title.
 *
 * Not possible here: the program's own windows are Mono WinForms (X11) windows, which native code
 * cannot send window messages into, so SendMessage answers only WM_GETTEXT/WM_GETTEXTLENGTH of an
 * announced window and otherwise returns 0 without delivering anything (HWND_BROADCAST included);
 * ShowWindow only reports whether an announced window exists, and SetForegroundWindow returns 0.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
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
#define WM_GETTEXT 0x000D
#define WM_GETTEXTLENGTH 0x000E

/* ---- shared directory ---- */

static void state_dir(char *out, size_t n, const char *sub)
{
    const char *d = getenv("USER32_DIR");
    const char *x = getenv("XDG_RUNTIME_DIR");
    char base[4096];
    if (d && *d) snprintf(base, sizeof base, "%s", d);
    else if (x && *x) snprintf(base, sizeof base, "%s/user32", x);
    else {
        const char *t = getenv("TMPDIR");
        snprintf(base, sizeof base, "%s/user32-%u", (t && *t) ? t : "/tmp", (unsigned)getuid());
    }
    mkdir(base, 0700);
    if (sub) {
        snprintf(out, n, "%s/%s", base, sub);
    } else {
        snprintf(out, n, "%s", base);
    }
}

static char *read_all(int fd, size_t *len)
{
    size_t cap = 4096, n = 0;
    char *buf = malloc(cap + 1);
    ssize_t r;
    while (buf && (r = read(fd, buf + n, cap - n)) > 0) {
        n += (size_t)r;
        if (n == cap) buf = realloc(buf, (cap *= 2) + 1);
    }
    if (buf) buf[n] = 0;
    *len = n;
    return buf;
}

/* ---- RegisterWindowMessage ---- */

static unsigned int register_message(const char *name)
{
    if (!name || !*name) { errno = EINVAL; return 0; }
    size_t nl = strlen(name), e = 0;
    char *enc = malloc(nl * 2 + 2);
    for (size_t i = 0; i < nl; i++) {
        char c = name[i];
        if (c == '\\') { enc[e++] = '\\'; enc[e++] = '\\'; }
        else if (c == '\n') { enc[e++] = '\\'; enc[e++] = 'n'; }
        else if (c == '\r') { enc[e++] = '\\'; enc[e++] = 'r'; }
        else enc[e++] = c;
    }
    enc[e] = 0;

    char path[4200];
    state_dir(path, sizeof path, "messages");
    int fd = open(path, O_RDWR | O_CREAT, 0600);
    if (fd < 0) { free(enc); return 0; }
    flock(fd, LOCK_EX);
    size_t len;
    char *data = read_all(fd, &len);
    unsigned int id = 0, count = 0;
    int partial = data && len > 0 && data[len - 1] != '\n';
    for (char *line = data; data && line < data + len; count++) {
        char *end = memchr(line, '\n', (size_t)(data + len - line));
        if (end) *end = 0;
        if (ci_equal(line, enc)) { id = 0xC000 + count; break; }
        if (!end) { count++; break; }
        line = end + 1;
    }
    if (!id && data && count < 0x4000) {
        /* an unterminated last line (counted above) is closed before the new name */
        lseek(fd, 0, SEEK_END);
        if ((!partial || write(fd, "\n", 1) == 1) && write(fd, enc, e) == (ssize_t)e && write(fd, "\n", 1) == 1)
            id = 0xC000 + count;
    }
    flock(fd, LOCK_UN);
    close(fd);
    free(data);
    free(enc);
    return id;
}

EXPORT unsigned int RegisterWindowMessageW(const wchar16 *name)
{
    char *s = w16_to_utf8(name);
    unsigned int id = register_message(s);
    free(s);
    return id;
}
EXPORT unsigned int RegisterWindowMessageA(const char *name) { return register_message(name); }
EXPORT unsigned int RegisterWindowMessage(const char *name) { return register_message(name); }

/* ---- window table ---- */

static int pid_alive(long pid)
{
    if (pid <= 0 || pid > 0x7FFFFFFF) return 0;
    if (kill((pid_t)pid, 0) != 0 && errno != EPERM) return 0;
    char path[64], buf[512];
    snprintf(path, sizeof path, "/proc/%ld/stat", pid);
    int fd = open(path, O_RDONLY);
    if (fd < 0) return 1; /* no /proc: trust kill() */
    ssize_t n = read(fd, buf, sizeof buf - 1);
    close(fd);
    if (n <= 0) return 1;
    buf[n] = 0;
    char *p = strrchr(buf, ')');
    return !(p && p[1] == ' ' && (p[2] == 'Z' || p[2] == 'X'));
}

/* Reads the announced window of pid into *cls and *title (malloc'd). 1 if it exists and lives. */
static int window_get(long pid, char **cls, char **title, time_t *mtime)
{
    char dir[4200], path[4300];
    if (!pid_alive(pid)) return 0;
    state_dir(dir, sizeof dir, "windows");
    snprintf(path, sizeof path, "%s/%ld", dir, pid);
    int fd = open(path, O_RDONLY);
    if (fd < 0) return 0;
    struct stat st;
    if (mtime) *mtime = fstat(fd, &st) == 0 ? st.st_mtime : 0;
    size_t len;
    char *data = read_all(fd, &len);
    close(fd);
    if (!data) return 0;
    char *nl = strchr(data, '\n');
    char *t = nl ? nl + 1 : data + len;
    if (nl) *nl = 0;
    char *tend = strchr(t, '\n');
    if (tend) *tend = 0;
    size_t cl = strlen(data), tl = strlen(t);
    if (cl && data[cl - 1] == '\r') data[cl - 1] = 0;
    if (tl && t[tl - 1] == '\r') t[tl - 1] = 0;
    *title = strdup(t);
    *cls = data;
    return 1;
}

static uintptr_t find_window(const char *cls, const char *title)
{
    char dir[4200];
    state_dir(dir, sizeof dir, "windows");
    mkdir(dir, 0700);
    DIR *d = opendir(dir);
    if (!d) return 0;
    long best = 0;
    time_t best_time = 0;
    struct dirent *de;
    while ((de = readdir(d)) != NULL) {
        char *end;
        long pid = strtol(de->d_name, &end, 10);
        if (!de->d_name[0] || *end || pid <= 0) continue;
        char *c, *t;
        time_t mt;
        if (!window_get(pid, &c, &t, &mt)) {
            if (!pid_alive(pid))
                unlinkat(dirfd(d), de->d_name, 0); /* stale: its process is gone */
            continue;
        }
        /* several matches: the most recently announced one, like the top of the z-order */
        if ((!cls || ci_equal(c, cls)) && (!title || ci_equal(t, title)) && (!best || mt > best_time || (mt == best_time && pid > best))) {
            best = pid;
            best_time = mt;
        }
        free(c);
        free(t);
    }
    closedir(d);
    return (uintptr_t)best;
}

EXPORT uintptr_t FindWindowW(const wchar16 *cls, const wchar16 *title)
{
    char *c = w16_to_utf8(cls), *t = w16_to_utf8(title);
    uintptr_t h = find_window(c, t);
    free(c);
    free(t);
    return h;
}
EXPORT uintptr_t FindWindowA(const char *cls, const char *title) { return find_window(cls, title); }
EXPORT uintptr_t FindWindow(const char *cls, const char *title) { return find_window(cls, title); }

static char *window_title(intptr_t hwnd)
{
    char *c, *t;
    if (!window_get((long)hwnd, &c, &t, NULL)) return NULL;
    free(c);
    return t;
}

EXPORT int GetWindowTextLengthA(intptr_t hwnd)
{
    char *t = window_title(hwnd);
    int n = t ? (int)strlen(t) : 0;
    free(t);
    return n;
}
EXPORT int GetWindowTextLength(intptr_t hwnd) { return GetWindowTextLengthA(hwnd); }
EXPORT int GetWindowTextLengthW(intptr_t hwnd)
{
    char *t = window_title(hwnd);
    size_t n = 0;
    if (t) free(utf8n_to_w16(t, strlen(t), &n));
    free(t);
    return (int)n;
}

/* Copies at most cch-1 characters and a NUL; returns the count copied (0 for no window). */
EXPORT long GetWindowTextA(intptr_t hwnd, char *buf, int cch)
{
    if (!buf || cch <= 0) return 0;
    char *t = window_title(hwnd);
    size_t n = t ? strlen(t) : 0;
    if (n > (size_t)cch - 1) n = (size_t)cch - 1;
    if (t) memcpy(buf, t, n);
    buf[n] = 0;
    free(t);
    return (long)n;
}
EXPORT long GetWindowText(intptr_t hwnd, char *buf, int cch) { return GetWindowTextA(hwnd, buf, cch); }
EXPORT long GetWindowTextW(intptr_t hwnd, wchar16 *buf, int cch)
{
    if (!buf || cch <= 0) return 0;
    char *t = window_title(hwnd);
    size_t n = 0;
    wchar16 *w = t ? utf8n_to_w16(t, strlen(t), &n) : NULL;
    if (n > (size_t)cch - 1) n = (size_t)cch - 1;
    if (w) memcpy(buf, w, n * sizeof(wchar16));
    buf[n] = 0;
    free(w);
    free(t);
    return (long)n;
}

/* ---- messages and window state ---- */

static intptr_t send_message(intptr_t hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam, int wide)
{
    int cch = (int)wparam; /* one import passes wParam as a 32-bit int */
    if (msg == WM_GETTEXTLENGTH)
        return wide ? GetWindowTextLengthW(hwnd) : GetWindowTextLengthA(hwnd);
    if (msg == WM_GETTEXT && lparam)
        return wide ? GetWindowTextW(hwnd, (wchar16 *)lparam, cch) : GetWindowTextA(hwnd, (char *)lparam, cch);
    return 0; /* nothing to deliver to: see the top of this file */
}

EXPORT intptr_t SendMessageW(intptr_t hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    return send_message(hwnd, msg, wparam, lparam, 1);
}
EXPORT intptr_t SendMessageA(intptr_t hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    return send_message(hwnd, msg, wparam, lparam, 0);
}
EXPORT intptr_t SendMessage(intptr_t hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    return send_message(hwnd, msg, wparam, lparam, 0);
}

static int table_window_exists(intptr_t hwnd)
{
    char *t = window_title(hwnd);
    free(t);
    return t != NULL;
}

/* Returns whether the window was visible before: an announced, live window counts as visible. */
EXPORT int ShowWindow(intptr_t hwnd, int cmd)
{
    (void)cmd;
    return table_window_exists(hwnd);
}

/* Nothing can be brought to the front from here, so this reports failure (0), as Windows does. */
EXPORT int SetForegroundWindow(intptr_t hwnd)
{
    (void)hwnd;
    return 0;
}
