/* Stand-in for the app's native syvonex-framework library (libsyvonex-framework.so of the APK),
 * which is not to be had here: the 8 calls that libsyvonex_android binds (ALVITIARetail/src/
 * PlatformAndroid/libsyvonex_android.cs; Cdecl, strings as null-terminated UTF-16), doing the same
 * work as libsyvonex_managed (ALVITIARetail/src/Framework/libsyvonex_native.cs): single-line
 * msgid/msgstr entries of .po files kept per language (two lower-case letters in a uint), the key
 * without its marker when there is no translation, a log buffer handed out and cleared, file copy
 * and move returning 0 on success. Built into libsyvonex-framework.so by App.Android.csproj. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef struct { uint32_t language; uint16_t *key, *text; } entry_t; /* language 0: a key without translation */

static entry_t *_entries; static size_t _count, _capacity;
static uint16_t *_log; static size_t _log_length;
static __thread uint16_t *_log_handed_out; /* per thread: another thread's call frees none that is still being read */
static uint32_t _language;
static pthread_mutex_t _lock = PTHREAD_MUTEX_INITIALIZER;
static uint16_t _empty[1];

static size_t u16len(const uint16_t *s) { size_t n = 0; while (s[n]) n++; return n; }
static int u16eq(const uint16_t *a, const uint16_t *b, size_t n) { return memcmp(a, b, n * 2) == 0 && b[n] == 0; }
static uint16_t *u16dup(const uint16_t *s, size_t n)
{
    uint16_t *d = malloc((n + 1) * 2); memcpy(d, s, n * 2); d[n] = 0; return d;
}

static uint16_t *utf8_to_utf16(const unsigned char *s, size_t n)
{
    uint16_t *d = malloc((n + 1) * 2); size_t j = 0;
    for (size_t i = 0; i < n; ) {
        uint32_t c = s[i], extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= extra ? 0x3F >> extra : 0x7F;
        for (i++; extra-- && i < n; i++) c = (c << 6) | (s[i] & 0x3F);
        if (c >= 0x10000) { c -= 0x10000; d[j++] = 0xD800 | (c >> 10); c = 0xDC00 | (c & 0x3FF); }
        d[j++] = c;
    }
    d[j] = 0; return d;
}

static char *utf16_to_utf8(const uint16_t *s)
{
    if (!s) s = _empty;
    char *d = malloc(u16len(s) * 3 + 1), *p = d;
    for (; *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0; return d;
}

static entry_t *find(uint32_t language, const uint16_t *key, size_t n)
{
    for (size_t i = 0; i < _count; i++)
        if (_entries[i].language == language && u16eq(key, _entries[i].key, n)) return &_entries[i];
    return NULL;
}

/* A text once handed out stays: a replaced translation is not freed. */
static entry_t *put(uint32_t language, const uint16_t *key, size_t n, uint16_t *text)
{
    entry_t *e = find(language, key, n);
    if (!e) {
        if (_count == _capacity) _entries = realloc(_entries, (_capacity = _capacity ? _capacity * 2 : 256) * sizeof(entry_t));
        e = &_entries[_count++]; e->language = language; e->key = u16dup(key, n);
    }
    e->text = text; return e;
}

static void log_line(const char *line)
{
    uint16_t *text = utf8_to_utf16((const unsigned char *)line, strlen(line)); size_t n = u16len(text);
    pthread_mutex_lock(&_lock);
    _log = realloc(_log, (_log_length + n + 2) * 2);
    if (_log_length) _log[_log_length++] = '\n';
    memcpy(_log + _log_length, text, (n + 1) * 2); _log_length += n;
    pthread_mutex_unlock(&_lock);
    free(text);
}

void dk_localization_set_language(uint32_t language) { _language = language; }

void dk_localization_load_from_string(const uint16_t *content, const uint16_t *format, uint32_t language)
{
    static const uint16_t msgid[] = u"msgid \"", msgstr[] = u"msgstr \"";
    const uint16_t *line = content ? content : _empty, *id = NULL; size_t id_length = 0, texts = 0;
    pthread_mutex_lock(&_lock);
    while (*line) {
        size_t n = 0; while (line[n] && line[n] != '\r' && line[n] != '\n') n++;
        if (n >= 8 && !memcmp(line, msgid, 14) && line[n - 1] == '"') { id = line + 7; id_length = n - 8; }
        else if (n >= 9 && !memcmp(line, msgstr, 16) && line[n - 1] == '"' && id && id_length)
            put(language, id, id_length, u16dup(line + 8, n - 9));
        line += n; while (*line == '\r' || *line == '\n') line++;
    }
    for (size_t i = 0; i < _count; i++) texts += _entries[i].language == language;
    pthread_mutex_unlock(&_lock);
    char text[64]; snprintf(text, sizeof text, "localization: %zu texts for %c%c", texts, (char)(language >> 8), (char)language);
    log_line(text);
}

void dk_localization_load_from_file(const uint16_t *full_path, const uint16_t *format, uint32_t language)
{
    char *path = utf16_to_utf8(full_path), text[64 + 4096];
    FILE *f = fopen(path, "rb");
    long n = f && fseek(f, 0, SEEK_END) == 0 ? ftell(f) : -1;
    unsigned char *bytes = n >= 0 ? malloc(n + 1) : NULL;
    if (bytes && fseek(f, 0, SEEK_SET) == 0 && fread(bytes, 1, n, f) == (size_t)n) {
        long bom = n >= 3 && !memcmp(bytes, "\xEF\xBB\xBF", 3) ? 3 : 0;
        uint16_t *content = utf8_to_utf16(bytes + bom, n - bom);
        dk_localization_load_from_string(content, format, language);
        free(content);
    } else {
        snprintf(text, sizeof text, "localization: cannot read %.4096s: %s", path, strerror(errno));
        log_line(text);
    }
    if (f) fclose(f);
    free(bytes); free(path);
}

/* The translation of "#text" or "EN#text", else the text without its marker; the pointer stays valid. */
const uint16_t *dk_localization_get_text(uint32_t language, const uint16_t *text)
{
    if (!text) return _empty;
    size_t n = u16len(text);
    const uint16_t *key = n >= 3 && text[2] == '#' ? text + 3 : text[0] == '#' ? text + 1 : text;
    n -= key - text;
    pthread_mutex_lock(&_lock);
    entry_t *e = find(language, key, n);
    if (!e || !e->text[0]) e = find(0, key, n);
    if (!e) e = put(0, key, n, u16dup(key, n));
    pthread_mutex_unlock(&_lock);
    return e->text;
}

/* The lines logged since the last call, which frees the buffer it handed out to this thread. */
const uint16_t *dk_log_get_buffer(void)
{
    pthread_mutex_lock(&_lock);
    free(_log_handed_out);
    _log_handed_out = _log; _log = NULL; _log_length = 0;
    pthread_mutex_unlock(&_lock);
    return _log_handed_out ? _log_handed_out : _empty;
}

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    char buffer[65536]; size_t n; int result = in && out ? 0 : -1;
    while (!result && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
        if (fwrite(buffer, 1, n, out) != n) result = -1;
    if (in && ferror(in)) result = -1;
    if (out && fclose(out)) result = -1;
    if (in) fclose(in);
    return result;
}

static int file_call(const uint16_t *full_path_1, const uint16_t *full_path_2, int move)
{
    char *from = utf16_to_utf8(full_path_1), *to = utf16_to_utf8(full_path_2);
    int result = move && rename(from, to) == 0 ? 0 : (!move || errno == EXDEV) && copy_file(from, to) == 0 ? (move ? remove(from) : 0) : -1;
    free(from); free(to);
    return result;
}

int dk_filesystem_copy_file(const uint16_t *full_path_1, const uint16_t *full_path_2) { return file_call(full_path_1, full_path_2, 0); }
int dk_filesystem_move_file(const uint16_t *full_path_1, const uint16_t *full_path_2) { return file_call(full_path_1, full_path_2, 1); }

int dk_filesystem_exists(const uint16_t *full_path)
{
    char *path = utf16_to_utf8(full_path); struct stat st;
    int exists = stat(path, &st) == 0 && S_ISREG(st.st_mode);
    free(path);
    return exists;
}
