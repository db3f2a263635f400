/*
 * Stand-in for amswsccomm.dll, the Windows Security Center library (AMSWSC_* functions) that the
 * engine's SavApiClient calls. Each call is appended as one line, with its arguments, to the file
 * named by the environment variable AMSWSC_LOG (nothing is written when it is unset), and answers
 * 0, the library's "done".
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

/* The library's authentication request (SavApiClient.AuthRequest). */
typedef struct {
    const uint16_t *pBufAuthTokenFile;
    const uint16_t *pBufApplicationKey;
    uint32_t ucType;
    uint32_t ucReserved2;
} AuthRequest;

/* The strings come as UTF-16; characters outside ASCII are written as '?'. */
static const char *text(const uint16_t *s, char *buf, size_t size)
{
    size_t i = 0;
    if (s == NULL)
        return "(null)";
    for (; s[i] != 0 && i + 1 < size; i++)
        buf[i] = s[i] < 128 ? (char)s[i] : '?';
    buf[i] = 0;
    return buf;
}

static int record(const char *format, ...)
{
    const char *path = getenv("AMSWSC_LOG");
    FILE *file;
    va_list args;
    if (path == NULL || (file = fopen(path, "a")) == NULL)
        return 0;
    va_start(args, format);
    vfprintf(file, format, args);
    va_end(args);
    fputc('\n', file);
    fclose(file);
    return 0;
}

void AMSWSC_set_log_callback(void *callback, int level, void *context)
{
    record("AMSWSC_set_log_callback %d", level);
}

int AMSWSC_authenticate(const AuthRequest *request)
{
    char file[1024], key[1024];
    return record("AMSWSC_authenticate %s %s %u %u", text(request->pBufAuthTokenFile, file, sizeof file),
                  text(request->pBufApplicationKey, key, sizeof key), request->ucType, request->ucReserved2);
}

int AMSWSC_register_remediation(const uint16_t *remediationPath, const uint16_t *guiPath, const uint16_t *interfaceVersion)
{
    char a[1024], b[1024], c[1024];
    return record("AMSWSC_register_remediation %s %s %s", text(remediationPath, a, sizeof a),
                  text(guiPath, b, sizeof b), text(interfaceVersion, c, sizeof c));
}

int AMSWSC_update_status(int status, int count)
{
    return record("AMSWSC_update_status %d %d", status, count);
}

int AMSWSC_update_settings_substatus(int status)
{
    return record("AMSWSC_update_settings_substatus %d", status);
}

int AMSWSC_update_protection_update_substatus(int status)
{
    return record("AMSWSC_update_protection_update_substatus %d", status);
}

int AMSWSC_update_scan_substatus(int status)
{
    return record("AMSWSC_update_scan_substatus %d", status);
}

int AMSWSC_prepare_uninstall(void)
{
    return record("AMSWSC_prepare_uninstall");
}

int AMSWSC_unregister_remediation(void)
{
    return record("AMSWSC_unregister_remediation");
}
