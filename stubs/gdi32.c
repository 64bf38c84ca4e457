/*
 * Stand-in for Windows' gdi32.dll (see README), loaded by Mono as libGDI32.so: memory device
 * contexts, and bitmaps that are libgdiplus bitmaps, so that Mono's Image.FromHbitmap takes them.
 * BitBlt copies an X window's pixels (XGetImage) into the bitmap selected in a memory context.
 */
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xutil.h>
#include "win32.h"

/* From libgdiplus. */
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipBitmapSetPixel(void *bitmap, int x, int y, uint32_t argb);
int GdipDisposeImage(void *image);
#define PixelFormat32bppARGB 0x0026200A
#define SRCCOPY 0x00CC0020

DC *CreateCompatibleDC(DC *hdc)
{
    DC *dc = calloc(1, sizeof *dc);
    dc->display = hdc ? hdc->display : NULL;
    return dc;
}

void *CreateCompatibleBitmap(DC *hdc, int width, int height)
{
    void *bitmap = NULL;
    (void)hdc;
    if (GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
        return NULL;
    return bitmap;
}

void *SelectObject(DC *hdc, void *object)
{
    void *old = hdc->bitmap;
    hdc->bitmap = object;
    return old;
}

/* SRCCOPY only, from a window context into a memory context; a 24-bit TrueColor display. */
int BitBlt(DC *dest, int x, int y, int width, int height, DC *src, int xSrc, int ySrc, int rop)
{
    XErrorHandler old;
    XImage *img;
    int i, j;
    if (rop != SRCCOPY || !dest || !dest->bitmap || !src || !src->display || !src->window)
        return 0;
    old = x_begin();
    img = XGetImage(src->display, src->window, xSrc, ySrc, width, height, AllPlanes, ZPixmap);
    if (x_end(src->display, old) || !img)
        return 0;
    for (j = 0; j < height; j++)
        for (i = 0; i < width; i++)
            GdipBitmapSetPixel(dest->bitmap, x + i, y + j, 0xFF000000u | (XGetPixel(img, i, j) & 0xFFFFFF));
    XDestroyImage(img);
    return 1;
}

int DeleteDC(DC *hdc)
{
    free(hdc);
    return 1;
}

int DeleteObject(void *object)
{
    return object && GdipDisposeImage(object) == 0;
}
