/*
 * Stand-in for Windows' Kernel32.dll on Linux: the three functions the wrapper calls
 * (LoadLibrary, GetProcAddress, FreeLibrary) over dlopen/dlsym/dlclose.
 * Built as a shared object named Kernel32.dll into the program's folder.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <string.h>

#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127

/* Like Windows, looks first in its own (the application's) folder, then the normal search. */
void *LoadLibrary(const char *name)
{
    Dl_info info;
    char path[PATH_MAX];
    void *module = NULL;

    if (strchr(name, '/') == NULL && dladdr((void *)LoadLibrary, &info) && info.dli_fname) {
        char self[PATH_MAX];
        snprintf(self, sizeof self, "%s", info.dli_fname);
        snprintf(path, sizeof path, "%s/%s", dirname(self), name);
        module = dlopen(path, RTLD_NOW);
    }
    if (module == NULL)
        module = dlopen(name, RTLD_NOW);
    if (module == NULL)
        errno = ERROR_MOD_NOT_FOUND;
    return module;
}

void *GetProcAddress(void *module, const char *name)
{
    void *function = dlsym(module, name);
    if (function == NULL)
        errno = ERROR_PROC_NOT_FOUND;
    return function;
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
