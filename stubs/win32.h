/*
 * Part of the stand-in for the Windows host (see README): what the user32 and gdi32 stand-ins
 * share. A device context names an X window (GetWindowDC) or holds a selected libgdiplus bitmap
 * (CreateCompatibleDC). X errors, such as a vanished or unmapped window, are caught around each
 * call so that the call fails instead of ending the process.
 */
#include <X11/Xlib.h>

typedef struct {
    Display *display;
    Window window;
    void *bitmap;
} DC;

static int x_failed;

static int x_ignore(Display *d, XErrorEvent *e)
{
    (void)d; (void)e;
    x_failed = 1;
    return 0;
}

/* Starts catching X errors; returns the handler to put back with x_end. */
static XErrorHandler x_begin(void)
{
    x_failed = 0;
    return XSetErrorHandler(x_ignore);
}

/* Waits for the server's answer, puts the old handler back; 1 when an error came. */
static int x_end(Display *d, XErrorHandler old)
{
    XSync(d, False);
    XSetErrorHandler(old);
    return x_failed;
}
