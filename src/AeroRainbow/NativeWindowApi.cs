using System;
using System.Runtime.InteropServices;
namespace AeroRainbow
{

    public static class NativeWindowApi
    {
        [DllImport("user32", EntryPoint = "SendMessage")]
        public static extern uint SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// CharSet.Unicode hands over the string's own UTF-16 characters, as Auto does on current
        /// Windows, so the path written into the buffer comes back.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public extern static int SystemParametersInfo(
            uint action,
            uint uParam,
            string vParam,
            uint winIni);
    }
}
