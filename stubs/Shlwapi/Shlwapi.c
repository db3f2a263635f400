/*
 * Plain stand-in for the Windows path functions of Shlwapi.dll that PathHelper (002 src) imports,
 * built as libShlwapi.so where the OS is not Windows (Mono looks for that name next to the
 * program). Mono passes CharSet.Auto strings as UTF-8 here, so these are the ANSI forms.
 * Windows paths use '\' alone; a path starting with '/' has no root in their terms, as there.
 * PathGetArgs is handed a copy of the caller's string that Mono frees when the call returns, so
 * it answers with a pointer into its own copy of the arguments, which stays readable until the
 * thread's next call.
 */
#include <string.h>
#include <sys/stat.h>

static __thread char args_copy[4096];

/* The text after the first space outside double quotes, or the empty end of the string. */
static char *find_args(char *path)
{
    int quoted = 0;
    for (; *path; path++) {
        if (*path == ' ' && !quoted)
            return path + 1;
        if (*path == '"')
            quoted = !quoted;
    }
    return path;
}

char *PathGetArgs(const char *path)
{
    strncpy(args_copy, find_args((char *)path), sizeof(args_copy) - 1);
    return args_copy;
}

/* Cuts the arguments and the space before them, or a lone trailing space. */
void PathRemoveArgs(char *path)
{
    char *args = find_args(path);
    if (*args)
        args[-1] = '\0';
    else if (args > path && args[-1] == ' ')
        args[-1] = '\0';
}

/* "\"a b\"" becomes "a b"; a string not both starting and ending with a quote is left alone. */
void PathUnquoteSpaces(char *path)
{
    size_t len = strlen(path);
    if (len >= 2 && path[0] == '"' && path[len - 1] == '"') {
        memmove(path, path + 1, len - 2);
        path[len - 2] = '\0';
    }
}

int PathFileExists(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0;
}

/* Leaves the root ("C:\", "C:", "\\server\share" or "\"); FALSE for a path without one. */
int PathStripToRoot(char *path)
{
    if (path[0] == '\\' && path[1] == '\\') {
        char *end = strchr(path + 2, '\\');
        if (end)
            end = strchr(end + 1, '\\');
        if (end)
            *end = '\0';
        return 1;
    }
    if (path[0] && path[1] == ':') {
        path[path[2] == '\\' ? 3 : 2] = '\0';
        return 1;
    }
    if (path[0] == '\\') {
        path[1] = '\0';
        return 1;
    }
    return 0;
}
