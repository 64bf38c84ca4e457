/*
 * Stand-in for Windows' user32.dll on X11 (see README), loaded by Mono as libuser32.so: the
 * window lookup and messages, the wallpaper path, and the foreground window with its rectangle
 * and device context. It opens its own connection to the display in DISPLAY.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "win32.h"

static Display *dpy;

static Display *display(void)
{
    if (!dpy)
        dpy = XOpenDisplay(NULL);
    return dpy;
}

/* The first window under w named title, or 0. */
static Window find(Display *d, Window w, const char *title)
{
    Window root, parent, *kids = NULL, found = 0;
    unsigned n, i;
    char *name = NULL;
    if (XFetchName(d, w, &name) && name) {
        int same = strcmp(name, title) == 0;
        XFree(name);
        if (same)
            return w;
    }
    if (!XQueryTree(d, w, &root, &parent, &kids, &n))
        return 0;
    for (i = 0; i < n && !found; i++)
        found = find(d, kids[i], title);
    if (kids)
        XFree(kids);
    return found;
}

/* Mono's WinForms names its top-level X window, and its form handle is that window's child. */
uintptr_t FindWindow(const char *className, const char *title)
{
    Display *d = display();
    Window root, parent, *kids = NULL, w;
    unsigned n;
    XErrorHandler old;
    (void)className;
    if (!d || !title)
        return 0;
    old = x_begin();
    w = find(d, DefaultRootWindow(d), title);
    if (w && XQueryTree(d, w, &root, &parent, &kids, &n) && n > 0)
        w = kids[0];
    if (kids)
        XFree(kids);
    return x_end(d, old) ? 0 : w;
}

/* Posts the message the way Mono's X11 driver posts its own, which hands it to the WndProc. */
unsigned SendMessage(uintptr_t hwnd, unsigned msg, unsigned wParam, unsigned lParam)
{
    Display *d = display();
    XEvent ev;
    if (!d)
        return 0;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.window = hwnd;
    ev.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = hwnd;
    ev.xclient.data.l[1] = msg;
    ev.xclient.data.l[2] = wParam;
    ev.xclient.data.l[3] = lParam;
    XSendEvent(d, hwnd, False, NoEventMask, &ev);
    XFlush(d);
    return 0;
}

/* 0x73 (the wallpaper path): the path in STUB_WALLPAPER as UTF-16, NUL-terminated, in n chars. */
int SystemParametersInfo(unsigned action, unsigned n, uint16_t *buffer, unsigned winIni)
{
    const unsigned char *s = (const unsigned char *)getenv("STUB_WALLPAPER");
    unsigned i = 0;
    (void)winIni;
    if (action != 0x73 || n == 0)
        return 0;
    while (s && *s && i + 1 < n) {
        if (*s < 0x80)
            buffer[i++] = *s++;
        else if (*s < 0xE0 && s[1])
            buffer[i++] = (uint16_t)((s[0] & 0x1F) << 6 | (s[1] & 0x3F)), s += 2;
        else if (s[1] && s[2])
            buffer[i++] = (uint16_t)((s[0] & 0x0F) << 12 | (s[1] & 0x3F) << 6 | (s[2] & 0x3F)), s += 3;
        else
            break;
    }
    buffer[i] = 0;
    return 1;
}

/* The focused window; with focus at PointerRoot, as without a window manager, that is the
   top-level window under the pointer. 0 when there is none. */
uintptr_t GetForegroundWindow(void)
{
    Display *d = display();
    Window w = None, root, child = None;
    int revert, x, y;
    unsigned mask;
    if (!d)
        return 0;
    XGetInputFocus(d, &w, &revert);
    if (w == PointerRoot && XQueryPointer(d, DefaultRootWindow(d), &root, &child, &x, &y, &x, &y, &mask))
        w = child;
    return w == PointerRoot ? 0 : w;
}

typedef struct { int32_t left, top, right, bottom; } RECT;

uintptr_t GetWindowRect(uintptr_t hwnd, RECT *rect)
{
    Display *d = display();
    XWindowAttributes a;
    Window child;
    int x = 0, y = 0, ok;
    XErrorHandler old;
    if (!d)
        return 0;
    old = x_begin();
    ok = XGetWindowAttributes(d, hwnd, &a) && XTranslateCoordinates(d, hwnd, a.root, 0, 0, &x, &y, &child);
    if (x_end(d, old) || !ok)
        return 0;
    rect->left = x;
    rect->top = y;
    rect->right = x + a.width;
    rect->bottom = y + a.height;
    return 1;
}

uintptr_t GetWindowDC(uintptr_t hwnd)
{
    DC *dc = calloc(1, sizeof *dc);
    dc->display = display();
    dc->window = hwnd;
    return (uintptr_t)dc;
}

uintptr_t ReleaseDC(uintptr_t hwnd, DC *dc)
{
    (void)hwnd;
    free(dc);
    return 1;
}
