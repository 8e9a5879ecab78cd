/* Stand-in for the modem lines of a serial port on a pseudo-terminal, which has none. Loaded with LD_PRELOAD into
   the Mono process that opens the camera unit's port, it answers TIOCMGET and TIOCMSET for a pty, keeping the bits
   it was given, and passes every other ioctl on. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET) && isatty(fd))
    {
        if (request == TIOCMGET)
            *(int *)arg = modem_lines;
        else
            modem_lines = *(const int *)arg;
        result = 0;
    }
    return result;
}
