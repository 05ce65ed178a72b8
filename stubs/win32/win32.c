/*
 * Stand-in for the Windows system libraries that the project calls through DllImport
 * (kernel32, user32, wininet), which don't exist on this system. Built three times, as
 * libkernel32.so, libuser32.so and libwininet.so, from this one file.
 * GetDiskFreeSpaceEx does the real work with statvfs; the network check answers connected;
 * the window calls do nothing and answer success.
 */
#include <stdint.h>
#include <sys/statvfs.h>

int GetDiskFreeSpaceEx(const char *path, int64_t *avail, int64_t *total, int64_t *free_bytes)
{
    struct statvfs st;
    if (path == 0 || path[0] == 0)
        path = "/";
    if (statvfs(path, &st) != 0)
        return 0;
    if (avail) *avail = (int64_t)st.f_bavail * st.f_frsize;
    if (total) *total = (int64_t)st.f_blocks * st.f_frsize;
    if (free_bytes) *free_bytes = (int64_t)st.f_bfree * st.f_frsize;
    return 1;
}

int InternetGetConnectedState(int *description, int reserved)
{
    if (description) *description = 0x02; /* connected through a LAN */
    return 1;
}

intptr_t SetParent(intptr_t child, intptr_t parent) { return 1; }
intptr_t FindWindow(const char *cls, const char *name) { return 0; }
intptr_t FindWindowW(const void *cls, const void *name) { return 0; }
intptr_t GetForegroundWindow(void) { return 0; }
int SetForegroundWindow(intptr_t hwnd) { return 1; }
intptr_t GetActiveWindow(void) { return 0; }
intptr_t SetActiveWindow(intptr_t hwnd) { return 0; }
int ShowWindow(intptr_t hwnd, unsigned int cmd) { return 1; }
int SetWindowPos(intptr_t hwnd, int after, int x, int y, int w, int h, int flags) { return 1; }
int SetWindowPosW(intptr_t hwnd, int after, int x, int y, int w, int h, int flags) { return 1; }
