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
        /// CharSet.Auto marshals the string as Unicode on current Windows, selecting the wide entry
        /// point.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public extern static int SystemParametersInfo(
            uint action,
            uint uParam,
            string vParam,
            uint winIni);
    }
}
