/*
 * Stand-in for the Win32 serial API of kernel32 (Windows is not on these machines).
 * Built into libkernel32.so, it holds only the functions that APISerialPort.CommAPI imports,
 * over POSIX termios. A handle is a file descriptor; CreateFile maps \\.\COMn to the device
 * path held in the environment variable COMn.
 */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

typedef uint32_t DWORD;
typedef int BOOL;

typedef struct {
    DWORD DCBlength, BaudRate, flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct {
    DWORD ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
    DWORD WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

typedef struct {
    DWORD flags, cbInQue, cbOutQue;
} COMSTAT;

#define MAX_HANDLES 1024
static COMMTIMEOUTS timeouts[MAX_HANDLES];

static int valid(intptr_t h) {
    if (h < 0 || h >= MAX_HANDLES || fcntl((int)h, F_GETFD) < 0) {
        errno = EBADF;
        return 0;
    }
    return 1;
}

static long long now_ms(void) {
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

intptr_t CreateFile(const char *name, DWORD access, DWORD share, void *security, DWORD disposition,
                    DWORD attributes, void *template_file) {
    const char *port = strncmp(name, "\\\\.\\", 4) == 0 ? name + 4 : name;
    const char *path = getenv(port);
    if (path == NULL) {
        errno = ENOENT;
        return -1;
    }
    int fd = open(path, O_RDWR | O_NOCTTY);
    if (fd >= MAX_HANDLES) {
        close(fd);
        errno = EMFILE;
        return -1;
    }
    if (fd >= 0)
        memset(&timeouts[fd], 0, sizeof(COMMTIMEOUTS));
    return fd;
}

BOOL SetupComm(intptr_t h, DWORD in_queue, DWORD out_queue) {
    return valid(h);
}

static speed_t speed_of(DWORD baud) {
    static const struct { DWORD baud; speed_t speed; } speeds[] = {
        {1200, B1200}, {2400, B2400}, {4800, B4800}, {9600, B9600}, {19200, B19200},
        {38400, B38400}, {57600, B57600}, {115200, B115200}, {230400, B230400}};
    for (size_t i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
        if (speeds[i].baud == baud)
            return speeds[i].speed;
    return 0;
}

BOOL SetCommState(intptr_t h, const DCB *dcb) {
    struct termios t;
    speed_t speed = speed_of(dcb->BaudRate);
    if (!valid(h) || tcgetattr((int)h, &t) < 0)
        return 0;
    if (speed == 0 || dcb->ByteSize < 5 || dcb->ByteSize > 8 || dcb->Parity > 4 || dcb->StopBits > 2) {
        errno = EINVAL;
        return 0;
    }
    cfmakeraw(&t);
    cfsetispeed(&t, speed);
    cfsetospeed(&t, speed);
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB);
    t.c_cflag |= CLOCAL | CREAD;
    t.c_cflag |= dcb->ByteSize == 5 ? CS5 : dcb->ByteSize == 6 ? CS6 : dcb->ByteSize == 7 ? CS7 : CS8;
    if (dcb->Parity != 0) /* 1 odd, 2 even, 3 mark, 4 space */
        t.c_cflag |= PARENB | (dcb->Parity == 1 || dcb->Parity == 3 ? PARODD : 0) | (dcb->Parity >= 3 ? CMSPAR : 0);
    if (dcb->StopBits != 0) /* 1.5 and 2 stop bits */
        t.c_cflag |= CSTOPB;
    /* TCSETS, not tcsetattr: a pseudo-terminal drops parity and data size, which tcsetattr would report as EINVAL */
    return ioctl((int)h, TCSETS, &t) == 0;
}

BOOL SetCommTimeouts(intptr_t h, const COMMTIMEOUTS *ct) {
    if (!valid(h))
        return 0;
    timeouts[h] = *ct;
    return 1;
}

BOOL SetCommMask(intptr_t h, DWORD mask) {
    return valid(h);
}

/* Returns when the buffer is full, the total read time is up, or the interval between two bytes is exceeded. */
BOOL ReadFile(intptr_t h, uint8_t *buffer, DWORD count, DWORD *read_count, void *overlapped) {
    *read_count = 0;
    if (!valid(h))
        return 0;
    COMMTIMEOUTS *ct = &timeouts[h];
    long long total = (long long)ct->ReadTotalTimeoutMultiplier * count + ct->ReadTotalTimeoutConstant;
    long long deadline = now_ms() + total;
    while (*read_count < count) {
        long long left = deadline - now_ms();
        int wait = total == 0 ? -1 : left > 0 ? (int)left : 0;
        if (*read_count > 0 && ct->ReadIntervalTimeout != 0 && (wait < 0 || wait > (int)ct->ReadIntervalTimeout))
            wait = (int)ct->ReadIntervalTimeout;
        struct pollfd p = {(int)h, POLLIN, 0};
        if (poll(&p, 1, wait) <= 0)
            break;
        ssize_t n = read((int)h, buffer + *read_count, count - *read_count);
        if (n <= 0)
            return *read_count > 0;
        *read_count += (DWORD)n;
    }
    return 1;
}

BOOL WriteFile(intptr_t h, const uint8_t *buffer, DWORD count, DWORD *written, void *overlapped) {
    *written = 0;
    if (!valid(h))
        return 0;
    while (*written < count) {
        ssize_t n = write((int)h, buffer + *written, count - *written);
        if (n < 0)
            return 0;
        *written += (DWORD)n;
    }
    return 1;
}

/* A device that has gone away (hang-up) fails, as a removed port does under Windows. */
BOOL ClearCommError(intptr_t h, DWORD *errors, COMSTAT *stat) {
    int queued = 0;
    struct pollfd p = {(int)h, 0, 0};
    *errors = 0;
    if (!valid(h))
        return 0;
    if (poll(&p, 1, 0) > 0 && (p.revents & POLLHUP)) {
        errno = EIO;
        return 0;
    }
    if (stat != NULL) {
        memset(stat, 0, sizeof(COMSTAT));
        if (ioctl((int)h, FIONREAD, &queued) == 0)
            stat->cbInQue = (DWORD)queued;
        if (ioctl((int)h, TIOCOUTQ, &queued) == 0)
            stat->cbOutQue = (DWORD)queued;
    }
    return 1;
}

BOOL CloseHandle(intptr_t h) {
    return valid(h) && close((int)h) == 0;
}
