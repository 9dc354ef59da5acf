/* Stand-in for Mono's path mapping (MONO_IOMAP), which Mono 6.8 no longer applies to folders.
 * Preloaded into the mono process (LD_PRELOAD), it turns each backslash in a path handed to the C library
 * into a slash, so the program's Windows paths ("./\BRIVATRA\...\Report\...") name nested folders on Linux.
 * Build: gcc -shared -fPIC -O2 -o libbackslashpaths.so backslashpaths.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <dirent.h>
#include <utime.h>
#include <sys/stat.h>
#include <sys/statfs.h>
#include <sys/statvfs.h>
#include <sys/inotify.h>
#include <sys/time.h>
#include <unistd.h>

#define REAL(name) static __typeof__(name) *real; if (!real) real = (__typeof__(name) *)dlsym(RTLD_NEXT, #name)

/* The path with backslashes turned into slashes, in buf; the path itself when it has none. */
static const char *mapped(const char *path, char *buf)
{
    if (!path || !strchr(path, '\\') || strlen(path) >= PATH_MAX) return path;
    for (int i = 0;; i++) { buf[i] = path[i] == '\\' ? '/' : path[i]; if (!path[i]) break; }
    return buf;
}

int open(const char *path, int flags, ...)
{
    REAL(open); char b[PATH_MAX]; mode_t mode = 0;
    if (flags & (O_CREAT | O_TMPFILE)) { va_list a; va_start(a, flags); mode = va_arg(a, mode_t); va_end(a); }
    return real(mapped(path, b), flags, mode);
}
FILE *fopen(const char *path, const char *m) { REAL(fopen); char b[PATH_MAX]; return real(mapped(path, b), m); }
int stat(const char *path, struct stat *s) { REAL(stat); char b[PATH_MAX]; return real(mapped(path, b), s); }
int lstat(const char *path, struct stat *s) { REAL(lstat); char b[PATH_MAX]; return real(mapped(path, b), s); }
int access(const char *path, int m) { REAL(access); char b[PATH_MAX]; return real(mapped(path, b), m); }
int chdir(const char *path) { REAL(chdir); char b[PATH_MAX]; return real(mapped(path, b)); }
int chmod(const char *path, mode_t m) { REAL(chmod); char b[PATH_MAX]; return real(mapped(path, b), m); }
int rmdir(const char *path) { REAL(rmdir); char b[PATH_MAX]; return real(mapped(path, b)); }
int unlink(const char *path) { REAL(unlink); char b[PATH_MAX]; return real(mapped(path, b)); }
DIR *opendir(const char *path) { REAL(opendir); char b[PATH_MAX]; return real(mapped(path, b)); }
ssize_t readlink(const char *path, char *out, size_t n) { REAL(readlink); char b[PATH_MAX]; return real(mapped(path, b), out, n); }
char *realpath(const char *path, char *out) { REAL(realpath); char b[PATH_MAX]; return real(mapped(path, b), out); }
int utime(const char *path, const struct utimbuf *t) { REAL(utime); char b[PATH_MAX]; return real(mapped(path, b), t); }
int utimes(const char *path, const struct timeval t[2]) { REAL(utimes); char b[PATH_MAX]; return real(mapped(path, b), t); }
int statfs(const char *path, struct statfs *s) { REAL(statfs); char b[PATH_MAX]; return real(mapped(path, b), s); }
int statvfs(const char *path, struct statvfs *s) { REAL(statvfs); char b[PATH_MAX]; return real(mapped(path, b), s); }
int inotify_add_watch(int fd, const char *path, uint32_t m)
{ REAL(inotify_add_watch); char b[PATH_MAX]; return real(fd, mapped(path, b), m); }
int rename(const char *from, const char *to)
{ REAL(rename); char b[PATH_MAX], c[PATH_MAX]; return real(mapped(from, b), mapped(to, c)); }
int link(const char *from, const char *to)
{ REAL(link); char b[PATH_MAX], c[PATH_MAX]; return real(mapped(from, b), mapped(to, c)); }
int symlink(const char *from, const char *to)
{ REAL(symlink); char b[PATH_MAX], c[PATH_MAX]; return real(mapped(from, b), mapped(to, c)); }

/* Mono creates "a\b\c" as one folder, so the folders before it are made first, as Windows would have them. */
int mkdir(const char *path, mode_t m)
{
    REAL(mkdir); char b[PATH_MAX]; const char *p = mapped(path, b);
    if (p == b)
        for (char *s = strchr(b + 1, '/'); s; s = strchr(s + 1, '/')) {
            *s = 0; if (real(b, m) != 0 && errno != EEXIST) { *s = '/'; break; } *s = '/';
        }
    return real(p, m);
}
