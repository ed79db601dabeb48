/* Stand-in for the Posnet driver library (libposcmbth.dll, loaded by Mono as libposcmbth.so): no
 * device is driven; each request it is posted goes to the journal as the command and its
 * "name,value" parameters. A command named in FISKAL_FAIL ends with an error status. */
#include <stdlib.h>
#include <string.h>
#include "../journal.h"

typedef struct { char command[64]; char params[4096]; unsigned status; } request;
static int device;

void *POS_CreateDeviceHandle(int deviceType) { return &device; }
void POS_SetDebugLevel(void *device, unsigned level) { }
unsigned POS_SetDeviceParam(void *device, unsigned code, const char *value) { return 0; }
void *POS_OpenDevice(void *device) { return journal_fails("POS_OpenDevice") ? NULL : device; }
unsigned POS_CloseDevice(void *device) { return 0; }
unsigned POS_DestroyDeviceHandle(void *device) { return 0; }
unsigned POS_GetError(void *device) { return 1; }
char *POS_GetErrorString(unsigned code, const char *lang) { return NULL; }

static request *create(const char *command, const char *params)
{
    request *r = calloc(1, sizeof(request));
    strncpy(r->command, command ? command : "", sizeof r->command - 1);
    strncpy(r->params, params ? params : "", sizeof r->params - 1);
    return r;
}

void *POS_CreateRequest(void *device, const char *command) { return create(command, ""); }
void *POS_CreateRequestEx(void *device, const char *command, const char *params) { return create(command, params); }

unsigned POS_PushRequestParam(void *handle, const char *name, const char *value)
{
    request *r = handle;
    size_t len = strlen(r->params);
    snprintf(r->params + len, sizeof r->params - len, "%s%s,%s", len ? "\n" : "", name, value);
    return 0;
}

/* Parameters arrive as "name,value" lines; the journal shows them as name=value fields. */
unsigned POS_PostRequest(void *handle, unsigned char mode)
{
    request *r = handle;
    char fields[8192], *out = fields;
    const char *p = r->params;
    int first = 1, name = 1;
    if (journal_fails(r->command)) { r->status = 0x1000; return 0; }
    for (; *p && out < fields + sizeof fields - 4; p++) {
        if (first || *p == '\n') { *out++ = '\t'; first = 0; name = 1; if (*p == '\n') continue; }
        if (name && *p == ',') { *out++ = '='; name = 0; }
        else *out++ = *p == '\r' ? '|' : *p;
    }
    *out = 0;
    journal_write("posnet", r->command, "%s", fields);
    return 0;
}

unsigned POS_WaitForRequestCompleted(void *handle, unsigned timeout) { return 0; }
unsigned POS_GetRequestStatus(void *handle) { return ((request *)handle)->status; }
unsigned POS_DestroyRequest(void *handle) { free(handle); return 0; }
