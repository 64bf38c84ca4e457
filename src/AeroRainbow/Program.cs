/*
 * Parses the command-line switches and then does one of three things: opens the settings form,
 * asks a running copy to close, or starts the tray form when no copy is running. A running copy is
 * found by looking up a window titled AeroRainbowHNDLR. It is told to quit by sending it the
 * message number that Form1.WndProc answers by closing. The first argument chooses the action by a
 * case-insensitive substring match, and a second argument containing "silent" turns off the
 * prompts.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AeroRainbow
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            #region "Init"
            // The UI culture is copied from the formatting culture, so localized resources follow
            // the user's regional setting.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            // This value must equal the one Form1.WndProc checks, or the running copy ignores the
            // request.
            uint WM_USER_CLOSE = 0x0401;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool silent = false;
            // Silent is read only from the second argument. A lone "silent" as the first argument
            // matches neither switch, and the program ends without running anything.
            if (args.Length>1)
            {
                silent = args[1].ToLower().Contains("silent");
            }
            #endregion
            
            #region "Parce Line"
            if (args.Length > 0)
            {
                // Contains is used, so forms such as "/config" or "-CONFIG" match too.
                if (args[0].ToLower().Contains("config"))
                {
                    // A running tray copy is closed first, and the settings form then runs as this
                    // process's only form.
                    IntPtr ptr = NativeWindowApi.FindWindow(null, "AeroRainbowHNDLR");
                    if (ptr != IntPtr.Zero)
                    {
                        NativeWindowApi.SendMessage(ptr, WM_USER_CLOSE, 0, 0);
                    }
                    Application.Run(new ConfigForm());
                }
                else if (args[0].ToLower().Contains("close"))
                {
                    IntPtr ptr = NativeWindowApi.FindWindow(null, "AeroRainbowHNDLR");
                    if (ptr != IntPtr.Zero)
                    {
                        if (!silent)
                        {
                            if (MessageBox.Show("Did you really want to close AeroRainbow?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                            {
                                NativeWindowApi.SendMessage(ptr, WM_USER_CLOSE, 0, 0);
                            }
                        }
                        else
                        {
                            NativeWindowApi.SendMessage(ptr, WM_USER_CLOSE, 0, 0);
                        }
                    }
                    else
                    {
                        if (!silent)
                        {
                            MessageBox.Show("Looks like AeroRainbow not running", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    // Main ends after this branch whether or not a copy was found.
                    Application.Exit();
                }
            }
            else
            {
                #region "AlreadyRuning"
                // With no arguments, a second tray copy is refused while one is running.
                IntPtr ptr = NativeWindowApi.FindWindow(null, "AeroRainbowHNDLR");
                if (ptr != IntPtr.Zero)
                {
                    MessageBox.Show("Looks like AeroRainbow already running", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Application.Exit();
                    return;
                }
                #endregion
                // The message loop runs until Form1 closes, either from its Exit menu item or from
                // the close message.
                Application.Run(new Form1());
            }
            #endregion
        }
    }
}
