/* A plain stand-in for nfapi, the packet-filter driver's native library (nfapi.dll, which opens a
 * Windows kernel driver and can't be had here). It has only the functions the project calls
 * (002 FirewallApi): the driver opens and takes rules, intercepting nothing, and a process's image
 * path is read from /proc. Built as libnfapi.so next to the program (TotalSecurityEngine.csproj). */
#include <stdio.h>
#include <unistd.h>

int nf_init(const char *driverName, void *eventHandler) { return 0; }

void nf_free(void) { }

void nf_adjustProcessPriviledges(void) { }

void nf_setOptions(unsigned int optionMask, unsigned int optionValue) { }

int nf_addRule(void *rule, int toHead) { return 0; }

/* The image path of a process, as UTF-16 into processName (maxLength characters with the
 * terminator); 0 when the process is unknown. */
int nf_getProcessNameFromKernel(unsigned int processId, unsigned short *processName, int maxLength)
{
    char link[32], path[1024];
    int i;
    ssize_t length;
    snprintf(link, sizeof link, "/proc/%u/exe", processId);
    length = readlink(link, path, sizeof path);
    if (length <= 0 || length >= maxLength)
        return 0;
    for (i = 0; i < length; i++)
        processName[i] = (unsigned char)path[i];
    processName[length] = 0;
    return 1;
}

int nf_getProcessNameW(unsigned int processId, unsigned short *processName, int maxLength)
{
    return nf_getProcessNameFromKernel(processId, processName, maxLength);
}
