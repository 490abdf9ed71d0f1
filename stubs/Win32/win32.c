/*
 * Stand-in for the Windows system DLLs (user32, dwmapi, kernel32, gdi32, iphlpapi, winhttp) that
 * 026 GALMEZA.UI.Core (Win32.cs, ShortCuts.cs) and 008 GALMEZA.ChineseBrokerCompliance
 * (VpnProxyDetector.cs) import, for running under Mono on Linux. The dllmaps in
 * GALMEZA.UI.Core.dll.config and GALMEZA.ChineseBrokerCompliance.dll.config point those imports here.
 * Window calls have no Windows behind them and give harmless results (nothing is changed on the
 * X11 window, calls report success); GetIpForwardTable reads this machine's routing table.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <dlfcn.h>
#include <stdlib.h>
#include <net/if.h>
#include <arpa/inet.h>
#include <sys/syscall.h>

typedef int32_t BOOL;
typedef uint32_t DWORD;

/* ---- user32 ---- */
static int hook_handle;

BOOL SetWindowPos(void *hWnd, int after, int x, int y, int cx, int cy, int flags) { return 1; }
/* The hook is accepted, so ShortCuts keeps its table of keys; no key events reach it under X11. */
void *SetWindowsHookEx(int idHook, void *proc, void *instance, int threadId) { return &hook_handle; }
BOOL UnhookWindowsHookEx(void *hook) { return hook == &hook_handle; }
int CallNextHookEx(void *hook, int code, int wParam, void *lParam) { return 0; }
int ToAscii(unsigned vk, unsigned scan, unsigned char *keyState, unsigned char *chars, unsigned flags) { return 0; }
BOOL GetKeyboardState(unsigned char *keyState) { memset(keyState, 0, 256); return 1; }
BOOL ReleaseCapture(void) { return 1; }
/* lParam is an int or, for EM_SETRECT, a RECT pointer: both arrive in one register. */
int SendMessage(void *hWnd, unsigned msg, intptr_t wParam, intptr_t lParam) { return 0; }
BOOL ShowWindow(void *hWnd, unsigned cmdShow) { return 0; }
DWORD GetWindowLong(void *hWnd, int index) { return 0; }
int SetWindowLong(void *hWnd, int index, DWORD value) { return 0; }
void *GetDC(void *hWnd) { return NULL; }
int ReleaseDC(void *hWnd, void *hDC) { return 1; }
BOOL HideCaret(void *hWnd) { return 1; }
int SetWindowRgn(void *hWnd, int rgn, BOOL redraw) { return 1; }
BOOL AnimateWindow(void *hWnd, int time, int flags) { return 1; }

/* ---- dwmapi (S_OK, composition off) ---- */
int DwmIsCompositionEnabled(int *enabled) { *enabled = 0; return 0; }
int DwmSetWindowAttribute(void *hWnd, int attr, int *value, int size) { return 0; }
int DwmExtendFrameIntoClientArea(void *hWnd, void *margins) { return 0; }

/* ---- gdi32 ---- */
void *CreateCompatibleDC(void *hDC) { return NULL; }
void *SelectObject(void *hDC, void *obj) { return NULL; }
BOOL DeleteDC(void *hDC) { return 1; }
BOOL DeleteObject(void *obj) { return 1; }
int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int w, int h) { return 1; }

/* ---- kernel32 ---- */
int GetCurrentThreadId(void) { return (int)syscall(SYS_gettid); }
void *GetModuleHandle(const char *name) { return dlopen(NULL, RTLD_LAZY | RTLD_NOLOAD); }
/* winhttp below hands out no memory, so there is nothing to free. */
void *GlobalFree(void *mem) { return NULL; }

/* ---- winhttp: no proxy configured for the user ---- */
typedef struct { BOOL autoDetect; void *autoConfigUrl; void *proxy; void *proxyBypass; } PROXY_CONFIG;
BOOL WinHttpGetIEProxyConfigForCurrentUser(PROXY_CONFIG *cfg) { memset(cfg, 0, sizeof *cfg); return 1; }

/* ---- iphlpapi: MIB_IPFORWARDTABLE from /proc/net/route ---- */
typedef struct
{
    DWORD dest, mask, policy, nextHop, ifIndex, type, proto, age, nextHopAS, metric1, metric2, metric3, metric4, metric5;
} MIB_IPFORWARDROW;

#define NO_ERROR 0
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NOT_SUPPORTED 50

static int read_routes(MIB_IPFORWARDROW *rows, int max)
{
    FILE *f = fopen("/proc/net/route", "r");
    char line[512], iface[64];
    unsigned dest, gw, flags, refcnt, use, metric, mask;
    int n = 0;
    if (!f)
    {
        return -1;
    }
    fgets(line, sizeof line, f); /* header */
    while (fgets(line, sizeof line, f))
    {
        if (sscanf(line, "%63s %x %x %x %u %u %u %x", iface, &dest, &gw, &flags, &refcnt, &use, &metric, &mask) != 8)
        {
            continue;
        }
        if (n < max)
        {
            MIB_IPFORWARDROW *r = &rows[n];
            memset(r, 0, sizeof *r);
            /* /proc gives the addresses as host-order hex of the network-order bytes, as Windows does. */
            r->dest = dest;
            r->mask = mask;
            r->nextHop = gw;
            r->ifIndex = if_nametoindex(iface);
            r->type = gw ? 4 : 3;   /* MIB_IPROUTE_TYPE_INDIRECT / DIRECT */
            r->proto = 3;           /* MIB_IPPROTO_NETMGMT */
            r->metric1 = metric;
            r->metric2 = r->metric3 = r->metric4 = r->metric5 = 0xFFFFFFFF;
        }
        n++;
    }
    fclose(f);
    return n;
}

/* bOrder: by destination, then next hop (both compared as addresses). */
static int compare_routes(const void *a, const void *b)
{
    const MIB_IPFORWARDROW *x = a, *y = b;
    if (x->dest != y->dest)
    {
        return ntohl(x->dest) < ntohl(y->dest) ? -1 : 1;
    }
    return ntohl(x->nextHop) < ntohl(y->nextHop) ? -1 : ntohl(x->nextHop) > ntohl(y->nextHop);
}

DWORD GetIpForwardTable(void *table, DWORD *size, BOOL order)
{
    int count = read_routes(NULL, 0), filled;
    MIB_IPFORWARDROW *rows;
    DWORD needed;
    if (count < 0)
    {
        return ERROR_NOT_SUPPORTED;
    }
    needed = 4 + (DWORD)count * sizeof(MIB_IPFORWARDROW);
    if (table == NULL || *size < needed)
    {
        *size = needed;
        return ERROR_INSUFFICIENT_BUFFER;
    }
    rows = (MIB_IPFORWARDROW *)((char *)table + 4);
    filled = read_routes(rows, count);
    count = filled < 0 ? 0 : (filled < count ? filled : count);
    if (order)
    {
        qsort(rows, count, sizeof *rows, compare_routes);
    }
    *(DWORD *)table = (DWORD)count;
    return NO_ERROR;
}
