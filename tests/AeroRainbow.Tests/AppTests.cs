/*
 * xUnit tests that drive Form1, RainbowEngine and ConfigForm through a temporary ini file and
 * check the glass color, the two timers and the saved settings. Each test calls Start before
 * touching the engine, and xUnit builds a new instance per test and calls Dispose after it. Glass
 * and SetGlass read and write the DWM colorization color, so a test can set a starting color and
 * read back what DoRainbow made. RainbowEngine's state is static, so these tests depend on the
 * assembly-wide attribute in IniFileTests that turns off parallel runs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ini;
using Xunit;

namespace AeroRainbow.Tests
{
    /// <summary>
    /// Runs the program's own classes against the Windows stand-in in stubs/, with a fresh ini
    /// at RainbowEngine.cIniPath; each test's timers are stopped and its forms closed after it.
    /// </summary>
    public class AppTests : IDisposable
    {
        Form1 form;

        /// <summary>
        /// cIniPath is set before Form1 is built, because its constructor reads the ini; the static
        /// Colors list is cleared first so it holds only what this test's ini gives.
        /// </summary>
        void Start(string ini)
        {
            RainbowEngine.cIniPath = Path.GetTempFileName();
            File.WriteAllText(RainbowEngine.cIniPath, ini);
            RainbowEngine.Colors.Clear();
            form = new Form1();
        }

        /// <summary>
        /// The timers are static and outlive the form, so they are turned off here; otherwise they
        /// could keep ticking during the next test.
        /// </summary>
        public void Dispose()
        {
            RainbowEngine.RainbowTimer.Enabled = false;
            RainbowEngine.WallpaperTimer.Enabled = false;
            form.Dispose();
        }

        /// <summary>
        /// ColorizationColor is a uint, and the cast to int keeps its bits, so an alpha of 255
        /// gives a negative ARGB int.
        /// </summary>
        static Color Glass()
        {
            DWM.DwmColorParams p;
            DWM.DwmpGetColorizationParameters(out p);
            return Color.FromArgb((int)p.ColorizationColor);
        }

        /// <summary>
        /// Reads the whole parameter set first so that only the color is replaced and the other
        /// fields are written back unchanged.
        /// </summary>
        static void SetGlass(Color c)
        {
            DWM.DwmColorParams p;
            DWM.DwmpGetColorizationParameters(out p);
            p.ColorizationColor = (uint)c.ToArgb();
            DWM.DwmpSetColorizationParameters(ref p, true);
        }

        /// <summary>
        /// The 32x32 thumbnail's filtering may move a channel of the average by one.
        /// </summary>
        static void AssertNear(Color expected, Color actual)
        {
            // Alpha is not compared; each of R, G and B may differ by one either way.
            Assert.InRange(actual.R, expected.R - 1, expected.R + 1);
            Assert.InRange(actual.G, expected.G - 1, expected.G + 1);
            Assert.InRange(actual.B, expected.B - 1, expected.B + 1);
        }

        [Fact]
        public void DoRainbowStepsByFiveClampsAtTheTargetAndIsTrueOnlyOnAMatch()
        {
            Start("");
            SetGlass(Color.FromArgb(255, 252, 100, 10));
            Color target = Color.FromArgb(255, 255, 98, 30);
            // Each call moves each channel by up to 5, clamped at the target, so R goes 252 to
            // 255, G 100 to 98 and B 10 to 15. The next three calls take B to 20, 25 and 30, and
            // the fourth still returns false. Only the fifth call, which starts on a match,
            // returns true.
            Assert.False(form.DoRainbow(target));
            Assert.Equal(Color.FromArgb(255, 255, 98, 15).ToArgb(), Glass().ToArgb());
            Assert.False(form.DoRainbow(target));
            Assert.False(form.DoRainbow(target));
            Assert.False(form.DoRainbow(target));
            Assert.Equal(target.ToArgb(), Glass().ToArgb());
            Assert.True(form.DoRainbow(target));
        }

        [Fact]
        public void RandomModeRunsTheRainbowTimerTowardARandomColor()
        {
            Start("[general]\nColorMode=0\ninterval=40\n");
            Color c = RainbowEngine.RainbowColor;
            Assert.True(RainbowEngine.RainbowTimer.Enabled);
            Assert.False(RainbowEngine.WallpaperTimer.Enabled);
            Assert.Equal(40, RainbowEngine.RainbowTimer.Interval);
            // With mode 0 the constructor picks a color whose R, G and B lie in 1 to 254, with
            // full alpha.
            Assert.All(new[] { c.R, c.G, c.B }, v => Assert.InRange(v, 1, 254));
            Assert.Equal(255, c.A);
        }

        [Fact]
        public void ListModeCyclesThroughTheColorsSection()
        {
            Start("[general]\nColorMode=1\n[colors]\n-65536=\n-16711936=\n-16776961=\n");
            var seen = new[] { RainbowEngine.RainbowColor.ToArgb() }.ToList();
            for (int i = 0; i < 3; i++)
            {
                RainbowEngine.MakeNextColor();
                seen.Add(RainbowEngine.RainbowColor.ToArgb());
            }
            // Right after construction RainbowColor is already the second listed key; each
            // MakeNextColor moves one on and wraps from the last key back to the first.
            Assert.Equal(new[] { -16711936, -16776961, -65536, -16711936 }, seen);
        }

        [Fact]
        public void WallpaperModeAveragesTheWallpaper()
        {
            string png = Path.GetTempFileName() + ".png";
            using (Bitmap b = new Bitmap(64, 48))
            {
                using (Graphics g = Graphics.FromImage(b)) { g.Clear(Color.FromArgb(200, 40, 90)); }
                b.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Set before Start so that the constructor's color comes from this solid 64x48 PNG,
            // whose average is its one color.
            Environment.SetEnvironmentVariable("STUB_WALLPAPER", png);
            Start("[general]\nColorMode=2\n");
            Assert.True(RainbowEngine.WallpaperTimer.Enabled);
            Assert.False(RainbowEngine.RainbowTimer.Enabled);
            AssertNear(Color.FromArgb(200, 40, 90), RainbowEngine.RainbowColor);
        }

        [Fact]
        public void ActiveWindowModeAveragesTheFocusedWindow()
        {
            // Starts in random mode and switches the static mode directly, only after the window
            // has had 20 pumps of 20 ms to appear and take focus.
            Start("[general]\nColorMode=0\n");
            using (Form shown = new Form { FormBorderStyle = FormBorderStyle.None, BackColor = Color.FromArgb(30, 160, 70), Size = new Size(120, 90) })
            {
                shown.Show();
                // Without a window manager X gives the focus to the window under the pointer.
                Cursor.Position = new Point(shown.Left + 10, shown.Top + 10);
                for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                RainbowEngine.iColorMode = RainbowEngine.COLOR_ACTIVEWINDOW;
                RainbowEngine.MakeNextColor();
            }
            AssertNear(Color.FromArgb(30, 160, 70), RainbowEngine.RainbowColor);
        }

        [Fact]
        public void CloseMessageFoundByTitleClosesTheTrayForm()
        {
            Start("");
            form.Show();
            Application.DoEvents();
            IntPtr ptr = NativeWindowApi.FindWindow(null, "AeroRainbowHNDLR");
            Assert.NotEqual(IntPtr.Zero, ptr);
            NativeWindowApi.SendMessage(ptr, 0x0401, 0, 0);
            // Waits up to 100 pumps of 20 ms, about two seconds, for the message to close and
            // dispose the tray form, and stops as soon as it is disposed.
            for (int i = 0; i < 100 && !form.IsDisposed; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void CompositionOffLeavesTheColorAlone()
        {
            Start("");
            Color before = Glass();
            Color target = RainbowEngine.RainbowColor;
            Environment.SetEnvironmentVariable("STUB_COMPOSITION", "0");
            try
            {
                // XOR with 0x00808080 flips the top bit of R, G and B, so every channel differs
                // from the glass by 128. With composition reported off, neither DoRainbow nor
                // MakeNextColor may change anything.
                Assert.False(form.DoRainbow(Color.FromArgb(before.ToArgb() ^ 0x00808080)));
                RainbowEngine.MakeNextColor();
            }
            finally
            {
                // Cleared in finally so that a failed assert cannot leave composition off for
                // later tests.
                Environment.SetEnvironmentVariable("STUB_COMPOSITION", null);
            }
            Assert.Equal(before.ToArgb(), Glass().ToArgb());
            Assert.Equal(target.ToArgb(), RainbowEngine.RainbowColor.ToArgb());
        }

        [Fact]
        public void ConfigSaveWritesTheIniAndSetsTheEngine()
        {
            Start("[general]\nColorMode=0\ninterval=100\n[colors]\n-65536=\n-16776961=\n");
            using (ConfigForm cfg = new ConfigForm())
            {
                // Controls are found by Name, because InitializeComponent sets each Name and adds
                // the controls straight to the form; removing index 0 drops -65536.
                cfg.Show();
                ((ComboBox)cfg.Controls["cmbColorMode"]).SelectedIndex = RainbowEngine.COLOR_LIST;
                ((NumericUpDown)cfg.Controls["numInterval"]).Value = 250;
                ((CheckBox)cfg.Controls["chkTrayIcon"]).Checked = false;
                ((ListBox)cfg.Controls["lstColors"]).SelectedIndex = 0;
                ((Button)cfg.Controls["btnRemove"]).PerformClick();
                ((Button)cfg.Controls["btnSave"]).PerformClick();
            }
            IniFile inf = new IniFile(RainbowEngine.cIniPath);
            Assert.Equal("1", inf.IniReadValue("general", "ColorMode"));
            Assert.Equal("250", inf.IniReadValue("general", "interval"));
            Assert.Equal("0", inf.IniReadValue("general", "trayicon"));
            Assert.Equal(new[] { "-16776961=" }, inf.GetKeys("colors"));
            Assert.Equal(RainbowEngine.COLOR_LIST, RainbowEngine.iColorMode);
            Assert.False(RainbowEngine.lTrayIcon);
            Assert.Equal(new[] { Color.FromArgb(-16776961) }, RainbowEngine.Colors);
            // RainbowTimer exists because Start built Form1, so Save also set its interval.
            Assert.Equal(250, RainbowEngine.RainbowTimer.Interval);
            Assert.True(RainbowEngine.RainbowTimer.Enabled);
            Assert.False(RainbowEngine.WallpaperTimer.Enabled);
        }

        [Fact]
        public void ConfigFromTheTrayMenuKeepsTheRainbowTimerOffInWallpaperMode()
        {
            Start("[general]\nColorMode=2\n");
            // Closes any open ConfigForm every 200 ms, so PerformClick can return if the menu item
            // shows the form as a modal dialog; closing this way skips Save.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) => { foreach (ConfigForm f in Application.OpenForms.OfType<ConfigForm>().ToList()) f.Close(); };
            closer.Start();
            ((ToolStripMenuItem)typeof(Form1).GetField("mnuConfig", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).PerformClick();
            closer.Stop();
            Assert.False(RainbowEngine.RainbowTimer.Enabled);
            Assert.True(RainbowEngine.WallpaperTimer.Enabled);
        }
    }
}
