/*
 * Declares gdi32 entry points for memory device contexts, compatible bitmaps, object selection
 * and the BitBlt copy. The library is named GDI32.dll: Windows ignores the case, and Mono's
 * config maps only gdi32 and gdi32.dll to libgdiplus, which lacks these calls.
 */
using System;
using System.Runtime.InteropServices;

namespace AeroRainbow
{
    public class GDI32
    {
        public const int SRCCOPY = 0x00CC0020;

        [DllImport("GDI32.dll")]
        public static extern bool BitBlt(IntPtr hDestDC, int x, int y, int nWidth, int nHeight,
            IntPtr hSrcDC, int xSrc, int ySrc, int dwRop);

        [DllImport("GDI32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int nWidth, int nHeight);

        [DllImport("GDI32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("GDI32.dll")]
        public static extern bool DeleteDC(IntPtr hDC);

        [DllImport("GDI32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Returns the object that was selected before, so it can be put back.
        /// </summary>
        [DllImport("GDI32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);
    }
}
