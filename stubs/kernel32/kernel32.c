/* Stand-in for the one kernel32 function CreatePS calls (Win32API.GetShortPathName), loaded
 * through the dllmap in CreatePS.dll.config where the OS is not Windows. Linux has no 8.3 names:
 * the short path of an existing file is the path itself. */
#include <string.h>
#include <sys/stat.h>

unsigned int GetShortPathName(const char *lpszLongPath, char *lpszShortPath, unsigned int cchBuffer)
{
    struct stat st;
    size_t len;

    if (lpszLongPath == NULL || stat(lpszLongPath, &st) != 0)
        return 0;
    len = strlen(lpszLongPath);
    /* As on Windows: a buffer too small gets nothing, and the size it needs is returned. */
    if (lpszShortPath == NULL || cchBuffer == 0 || len + 1 > cchBuffer)
        return (unsigned int)len + 1;
    memcpy(lpszShortPath, lpszLongPath, len + 1);
    return (unsigned int)len;
}
