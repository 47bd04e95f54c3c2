/* Stand-in helper for the Windows string conventions used by the user32/kernel32 stand-ins:
 * converts between UTF-16 (what Mono passes for CharSet.Unicode, "...W" entry points) and
 * UTF-8 (what Mono passes for CharSet.Ansi/Auto on Linux, and what files hold).
 * Bytes that are not valid UTF-8 are taken as Latin-1, so old code-page files still read. */
#ifndef WSTR_H
#define WSTR_H

#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

static size_t w16len(const wchar16 *s)
{
    size_t n = 0;
    while (s[n]) n++;
    return n;
}

/* NUL-terminated UTF-16 -> malloc'd NUL-terminated UTF-8; NULL stays NULL. */
static char *w16_to_utf8(const wchar16 *s)
{
    if (!s) return NULL;
    size_t n = w16len(s), o = 0;
    char *out = malloc(n * 3 + 1);
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        } else if (c >= 0xD800 && c <= 0xDFFF) {
            c = 0xFFFD;
        }
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = (char)(0xC0 | (c >> 6)); out[o++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out[o++] = (char)(0xE0 | (c >> 12)); out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
        else { out[o++] = (char)(0xF0 | (c >> 18)); out[o++] = (char)(0x80 | ((c >> 12) & 0x3F)); out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[o] = 0;
    return out;
}

/* n bytes of UTF-8 (may hold NULs) -> malloc'd UTF-16 units, count in *outn (plus a NUL).
 * Never more units than bytes: a 4-byte sequence gives a 2-unit surrogate pair. */
static wchar16 *utf8n_to_w16(const char *in, size_t n, size_t *outn)
{
    const unsigned char *s = (const unsigned char *)in;
    wchar16 *out = malloc((n + 1) * sizeof(wchar16));
    size_t o = 0, i = 0;
    if (!out) { *outn = 0; return NULL; }
    while (i < n) {
        uint32_t c = s[i];
        int len = c < 0x80 ? 1 : (c & 0xE0) == 0xC0 ? 2 : (c & 0xF0) == 0xE0 ? 3 : (c & 0xF8) == 0xF0 ? 4 : 0;
        int ok = len > 0 && i + len <= n;
        for (int k = 1; ok && k < len; k++)
            if ((s[i + k] & 0xC0) != 0x80) ok = 0;
        if (ok && len > 1) {
            c = len == 2 ? c & 0x1F : len == 3 ? c & 0x0F : c & 0x07;
            for (int k = 1; k < len; k++) c = (c << 6) | (s[i + k] & 0x3F);
            if ((len == 2 && c < 0x80) || (len == 3 && c < 0x800) || (len == 4 && (c < 0x10000 || c > 0x10FFFF))
                || (c >= 0xD800 && c <= 0xDFFF))
                ok = 0;
        }
        if (!ok) { c = s[i]; len = 1; } /* not UTF-8: take the byte as Latin-1 */
        i += len;
        if (c >= 0x10000) {
            c -= 0x10000;
            out[o++] = (wchar16)(0xD800 + (c >> 10));
            out[o++] = (wchar16)(0xDC00 + (c & 0x3FF));
        } else {
            out[o++] = (wchar16)c;
        }
    }
    out[o] = 0;
    *outn = o;
    return out;
}

/* ASCII case-insensitive compare, like Windows' name lookups for plain names. */
static int ci_equal(const char *a, const char *b)
{
    for (;; a++, b++) {
        unsigned char x = (unsigned char)*a, y = (unsigned char)*b;
        if (x >= 'A' && x <= 'Z') x += 32;
        if (y >= 'A' && y <= 'Z') y += 32;
        if (x != y) return 0;
        if (!x) return 1;
    }
}

#endif
