/*
 * Produces one colour, RainbowColor, from one of four sources chosen by iColorMode: a random
 * value, the next entry of Colors, the averaged wallpaper image, or the averaged image of the
 * foreground window. MakeNextColor is the entry point. It does nothing while desktop composition
 * is off, and it leaves RainbowColor unchanged when a source fails or has not changed. The
 * wallpaper and window branches average the same way: they shrink the image to a 32×32 thumbnail
 * and take the mean of each channel. Static fields keep state between calls, which is how an
 * unchanged wallpaper or an unchanged foreground window is skipped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
namespace AeroRainbow
{
    public static class RainbowEngine
    {
        /// <summary>
        /// Settings file path, placed in the directory of the running executable.
        /// </summary>
        public static string cIniPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\AeroRainbow.ini";

        // Color Modes
        public const int COLOR_RANDOM = 0;
        public const int COLOR_LIST = 1;
        public const int COLOR_WALLPAPER = 2;
        public const int COLOR_ACTIVEWINDOW = 3;


        /// <summary>
        /// Output of MakeNextColor; it keeps its previous value when a call returns early or a
        /// branch fails.
        /// </summary>
        public static Color RainbowColor;
        public static Timer RainbowTimer;
        public static Timer WallpaperTimer;
        public static int iUIShow = 0;
        public static bool lTrayIcon = false;
        public static List<Color> Colors = new List<Color>();
        /// <summary>
        /// Position in Colors of the last colour used. It is advanced before reading, so starting
        /// from 0 the first list colour shown is Colors[1].
        /// </summary>
        public static int iColorIndex = 0;
        /// <summary>
        /// Selects the branch in MakeNextColor; any value other than the four constants falls to
        /// the default case and changes nothing.
        /// </summary>
        public static int iColorMode = RainbowEngine.COLOR_RANDOM;

        /// <summary>
        /// Last-write time of the wallpaper last averaged. MinValue makes the first comparison
        /// differ, so the first wallpaper is always processed.
        /// </summary>
        static DateTime dtWallpaper = DateTime.MinValue;
        /// <summary>
        /// Foreground window seen on the previous call in window mode; seeing the same one again
        /// makes MakeNextColor return without recapturing.
        /// </summary>
        static IntPtr _handle = new IntPtr(0);

        /// <summary>
        /// Captures the specified windows.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns></returns>
        private static Image CaptureActiveWindow(IntPtr handle)
        {
            // A zero handle yields null; the caller's Bitmap constructor then throws, and its
            // catch swallows the exception.
            if (handle == IntPtr.Zero)
                return null;
            
            // get te hDC of the target window
            IntPtr hdcSrc = User32.GetWindowDC(handle);
            // get the size
            User32.RECT windowRect = new User32.RECT();
            // Width and height come from the whole window rectangle, which matches the full-window
            // DC used as the copy source.
            User32.GetWindowRect(handle, ref windowRect);
            int width = windowRect.right - windowRect.left;
            int height = windowRect.bottom - windowRect.top;
            // create a device context we can copy to
            IntPtr hdcDest = GDI32.CreateCompatibleDC(hdcSrc);
            // create a bitmap we can copy it to
            IntPtr hBitmap = GDI32.CreateCompatibleBitmap(hdcSrc, width, height);
            // select the bitmap object
            IntPtr hOld = GDI32.SelectObject(hdcDest, hBitmap);
            // bitblt over
            GDI32.BitBlt(hdcDest, 0, 0, width, height, hdcSrc, 0, 0, GDI32.SRCCOPY);
            // restore selection
            GDI32.SelectObject(hdcDest, hOld);
            // clean up 
            GDI32.DeleteDC(hdcDest);
            // Both DCs are released before conversion because only hBitmap is still needed. The
            // managed Image does not take ownership of it, hence the DeleteObject after
            // FromHbitmap.
            User32.ReleaseDC(handle, hdcSrc);
            // get a .NET image object for it
            Image img = Image.FromHbitmap(hBitmap);
            // free up the Bitmap object
            GDI32.DeleteObject(hBitmap);
            return img;
        }

        /// <summary>
        /// Makes the next color.
        /// </summary>
        public static void MakeNextColor()
        {
            // Without composition no colour is computed. Because PreserveSig is false, a failing
            // HRESULT from this call surfaces as an exception.
            if (!DWM.DwmIsCompositionEnabled())
                return;

            switch (iColorMode)
            {
                case RainbowEngine.COLOR_RANDOM:
                    {
                        Random rand = new Random();
                        // Next's upper bound is exclusive, so each channel lies in 1..254, and
                        // FromArgb with three arguments sets alpha to 255.
                        RainbowColor = Color.FromArgb(rand.Next(1, 255), rand.Next(1, 255), rand.Next(1, 255));
                    }
                    break;
                case RainbowEngine.COLOR_LIST:
                    {
                        // Wraps to 0 after the last entry: with three colours the index goes
                        // 0→1→2→0. An empty list still reads Colors[0], so the list needs at least
                        // one entry.
                        iColorIndex = (iColorIndex < Colors.Count - 1) ? iColorIndex + 1 : 0;
                        RainbowColor = Colors[iColorIndex];
                    };
                    break;
                case RainbowEngine.COLOR_WALLPAPER:
                    {
                        // A 256-character buffer of nulls that the native call writes the path
                        // into.
                        String cWallpaper = new String('\0', 256);
                        // 0x0073 is passed as the action to read the wallpaper path into the
                        // buffer; the string is marshalled as UTF-16, so the call fills it in place.
                        NativeWindowApi.SystemParametersInfo(0x0073, (uint) cWallpaper.Length, cWallpaper, 0);
                        // Cuts at the first null; for example, a 20-character path makes IndexOf
                        // return 20 and keeps characters 0–19.
                        cWallpaper = cWallpaper.Substring(0, cWallpaper.IndexOf('\0'));
                        
                        if (File.Exists(cWallpaper))
                        {
                            try
                            {
                                DateTime dt = File.GetLastWriteTime(cWallpaper);
                                // Only a changed last-write time triggers the costly averaging;
                                // otherwise the previous colour stands.
                                if (!dt.Equals(dtWallpaper))
                                {
                                    Image imgBig = new Bitmap(cWallpaper);

                                    // Shrinking to 32×32 caps the loop at 1,024 pixels, whatever
                                    // the wallpaper's size.
                                    Image imgThumb = imgBig.GetThumbnailImage(32, 32, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
                                    Bitmap imgBitmap = new Bitmap(imgThumb);
                                    imgThumb.Dispose();
                                    imgBig.Dispose();
                                    long red = 0;
                                    long green = 0;
                                    long blue = 0;
                                    int count = 0;
                                    Color px;
                                    for (int x = 0; x < 32; x++)
                                    {
                                        for (int y = 0; y < 32; y++)
                                        {
                                            // Lets queued window messages run between pixel reads
                                            // so the UI keeps responding during the loop.
                                            Application.DoEvents();
                                            px = imgBitmap.GetPixel(x, y);
                                            red += px.R;
                                            green += px.G;
                                            blue += px.B;
                                            count += 1;
                                        }
                                    }
                                    imgBitmap.Dispose();
                                    // count is always 1,024, and integer division truncates: if
                                    // half the pixels have R 255 and half have R 0, red is 130560
                                    // / 1024 = 127.
                                    red = red / count;
                                    green = green / count;
                                    blue = blue / count;
                                    // The timestamp is stored only after a successful average, so
                                    // a failed attempt is retried on the next call.
                                    dtWallpaper = dt;
                                    RainbowColor = Color.FromArgb((int)red, (int)green, (int)blue);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    break;
                case RainbowEngine.COLOR_ACTIVEWINDOW:
                    try
                    {
                        IntPtr hActive = User32.GetForegroundWindow();
                        if (_handle == hActive)
                            return;

                        // _handle is updated before the capture, so if the capture fails, that
                        // window is not retried until focus moves away and comes back.
                        _handle = hActive;

                        Image imgCapture = RainbowEngine.CaptureActiveWindow(_handle);
                        // Copies the capture into a new Bitmap so the capture can be disposed at
                        // once.
                        Image imgBig = new Bitmap(imgCapture);
                        imgCapture.Dispose();

                        Image imgThumb = imgBig.GetThumbnailImage(32, 32, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
                        Bitmap imgBitmap = new Bitmap(imgThumb);
                        imgThumb.Dispose();
                        imgBig.Dispose();
                        long red = 0;
                        long green = 0;
                        long blue = 0;
                        int count = 0;
                        Color px;
                        for (int x = 0; x < 32; x++)
                        {
                            for (int y = 0; y < 32; y++)
                            {
                                Application.DoEvents();
                                px = imgBitmap.GetPixel(x, y);
                                red += px.R;
                                green += px.G;
                                blue += px.B;
                                count += 1;
                            }
                        }
                        imgBitmap.Dispose();
                        red = red / count;
                        green = green / count;
                        blue = blue / count;
                        // Unlike the wallpaper branch, no timestamp is kept here; the
                        // foreground-handle check alone prevents repeated work.
                        RainbowColor = Color.FromArgb((int)red, (int)green, (int)blue);
                    }
                    catch
                    {
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Abort callback required by GetThumbnailImage; returning false never asks for
        /// cancellation.
        /// </summary>
        private static bool ThumbnailCallback()
        {
            return false;
        }
    }
}
