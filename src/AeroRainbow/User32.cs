/*
 * Declares user32 entry points for the desktop window, window device contexts, window bounds and
 * the foreground window. It also declares the RECT layout that GetWindowRect fills.
 */
using System;
using System.Runtime.InteropServices;

namespace AeroRainbow
{
    public class User32
    {
        public User32() {
        }
        [DllImport("user32.dll", CharSet=CharSet.Auto)] 
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern IntPtr GetWindowDC(IntPtr hWnd) ;

        /// <summary>
        /// Each device context taken with GetWindowDC is given back here with the same window
        /// handle.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// C# structs are laid out sequentially by default, so the field order must stay left, top,
        /// right, bottom to match the native rectangle.
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
