/* Stand-in for the two kernel32 INI-file functions that Ini.IniFile calls (Mono has no kernel32). */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    for (e = s + strlen(s); e > s && isspace((unsigned char)e[-1]); ) *--e = 0;
    return s;
}

/* Reads the lines of the file at path, whose backslashes become slashes in fixed. */
static char **load(const char *path, char *fixed, int *n)
{
    char buf[1024], **lines = NULL, *p;
    FILE *f;
    snprintf(fixed, 4096, "%s", path);
    for (p = fixed; *p; p++) if (*p == '\\') *p = '/';
    *n = 0;
    if (!(f = fopen(fixed, "r"))) return NULL;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        lines = realloc(lines, (*n + 1) * sizeof *lines);
        lines[(*n)++] = strdup(buf);
    }
    fclose(f);
    return lines;
}

static void release(char **lines, int n)
{
    while (n > 0) free(lines[--n]);
    free(lines);
}

/* True when line is the header of section name (of any section when name is NULL). */
static int is_section(const char *line, const char *name)
{
    char tmp[1024], *s = trim(strcpy(tmp, line));
    size_t l = strlen(s);
    if (l < 2 || s[0] != '[' || s[l - 1] != ']') return 0;
    s[l - 1] = 0;
    return !name || strcasecmp(trim(s + 1), name) == 0;
}

/* The value when line is "key=value", else NULL (kept in a static buffer). */
static char *key_value(const char *line, const char *key)
{
    static char tmp[1024];
    char *eq = strchr(strcpy(tmp, line), '=');
    if (!eq || is_section(line, NULL)) return NULL;
    *eq = 0;
    return strcasecmp(trim(tmp), key) == 0 ? trim(eq + 1) : NULL;
}

/* Index of the section's header (-1 when missing); *end is the index after its last line. */
static int find_section(char **lines, int n, const char *section, int *end)
{
    int i, start = -1;
    for (i = 0; i < n && start < 0; i++) if (is_section(lines[i], section)) start = i;
    for (i = start + 1; start >= 0 && i < n && !is_section(lines[i], NULL); i++);
    *end = start < 0 ? n : i;
    return start;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char fixed[4096], *v;
    const char *value = def ? def : "";
    int n, i, end, start;
    char **lines = load(path, fixed, &n);
    start = find_section(lines, n, section, &end);
    for (i = start + 1; start >= 0 && i < end; i++)
        if ((v = key_value(lines[i], key))) { value = v; break; }
    snprintf(ret, size, "%s", value);
    release(lines, n);
    return (int)strlen(ret);
}

/* A NULL val deletes the key, a NULL key deletes the whole section. */
long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char fixed[4096];
    int n, i, end, start, k = -1;
    char **lines = load(path, fixed, &n);
    FILE *f;
    start = find_section(lines, n, section, &end);
    for (i = start + 1; start >= 0 && key && i < end && k < 0; i++) if (key_value(lines[i], key)) k = i;
    if (!(f = fopen(fixed, "w"))) { release(lines, n); return 0; }
    for (i = 0; i < n; i++) {
        if (start >= 0 && !key && i >= start && i < end) continue;
        if (i != k) fprintf(f, "%s\n", lines[i]);
        else if (val) fprintf(f, "%s=%s\n", key, val);
        if (key && val && k < 0 && i == end - 1 && start >= 0) fprintf(f, "%s=%s\n", key, val);
    }
    if (key && val && start < 0) fprintf(f, "[%s]\n%s=%s\n", section, key, val);
    fclose(f);
    release(lines, n);
    return 1;
}
