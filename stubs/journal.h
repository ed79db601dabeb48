/* Stand-in helper shared by the native fiscal-device stand-ins: the journal of what a device
 * would print (FISKAL_JOURNAL, one tab-separated line per event) and the failure switch
 * (FISKAL_FAIL, comma-separated call names that fail as the device reports a failure). */
#ifndef FISKAL_JOURNAL_H
#define FISKAL_JOURNAL_H
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int journal_fails(const char *call)
{
    const char *list = getenv("FISKAL_FAIL");
    size_t n = strlen(call);
    while (list && *list) {
        while (*list == ' ' || *list == ',') list++;
        if (strncmp(list, call, n) == 0 && (list[n] == 0 || list[n] == ',' || list[n] == ' ')) return 1;
        list = strchr(list, ',');
    }
    return 0;
}

/* Writes driver, event and a printf-formatted rest (fields as "\tname=value"). */
static void journal_write(const char *driver, const char *event, const char *format, ...)
{
    const char *path = getenv("FISKAL_JOURNAL");
    FILE *f;
    va_list args;
    if (!path || !*path || !(f = fopen(path, "a"))) return;
    fprintf(f, "%s\t%s", driver, event);
    va_start(args, format);
    vfprintf(f, format, args);
    va_end(args);
    fputc('\n', f);
    fclose(f);
}
#endif
