/*
 * A hidden tray form that drives the color cycle. The constructor reads the ini settings into
 * RainbowEngine's shared static state and creates two timers, then enables one of them by color
 * mode. In modes 0 and 1 the rainbow timer moves the glass color one step per tick toward
 * RainbowEngine.RainbowColor and picks the next target once it is reached. In modes 2 and 3 a
 * one-second wallpaper timer recomputes the target and, when it changes, gives the fade to a
 * background worker. RainbowEngine.iUIShow marks an open dialog so tray clicks are ignored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ini;

namespace AeroRainbow
{
    public class Form1 : System.Windows.Forms.Form
    {
        private ContextMenuStrip contextMenuStrip1;
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem mnuNextColor;
        private ToolStripMenuItem mnuConfig;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem mnuAbout;
        private ToolStripMenuItem mnuExit;
        //***************************************
        NotifyForm NotiForm;
        /// <summary>
        /// The tray icon is built in code, and its visibility follows RainbowEngine.lTrayIcon.
        /// </summary>
        NotifyIcon nf = new NotifyIcon();
        //***************************************
        private BackgroundWorker _bw = new BackgroundWorker();
        
        public Form1()
        {
            IniFile inf = new IniFile(RainbowEngine.cIniPath);
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //***************************************
            string s= inf.IniReadValue("general", "ColorMode");
            // A missing ColorMode means mode 0. A non-numeric value makes int.Parse throw, and
            // then the form is never created.
            RainbowEngine.iColorMode = s.Length==0 ? RainbowEngine.COLOR_RANDOM : int.Parse(s);
            // Next color is offered only in modes 0 and 1, because the wallpaper modes recompute
            // the target every second.
            mnuNextColor.Visible= RainbowEngine.iColorMode==RainbowEngine.COLOR_RANDOM || RainbowEngine.iColorMode==RainbowEngine.COLOR_LIST;
            //***************************************
            //
            // Create timer
            //
            RainbowEngine.RainbowTimer = new Timer();
            RainbowEngine.WallpaperTimer = new Timer();
            s = inf.IniReadValue("general", "interval");
            // The interval is in milliseconds and defaults to 100. With a step of 5 per channel, a
            // channel going from 0 to 255 needs 51 ticks, about 5.1 seconds.
            RainbowEngine.RainbowTimer.Interval = int.Parse(s.Length == 0 ? "100" : s);
            RainbowEngine.WallpaperTimer.Interval = 1000;
            RainbowEngine.RainbowTimer.Tick += new System.EventHandler(this.RainbowTimer_Tick);
            RainbowEngine.WallpaperTimer.Tick += new System.EventHandler(this.WallpaperTimer_Tick);
            //***************************************
            string[] keys = inf.GetKeys("colors");
            // The second check skips a result whose first entry is empty, so no color is parsed
            // from it.
            if ( keys.Length > 0 && keys[0].Length > 0)
            {
                foreach (string key in keys)
                {
                    // The text before '=' is parsed as a signed 32-bit ARGB value. For example,
                    // -16776961 is 0xFF0000FF, which is opaque blue.
                    string[] x=key.Split('=');
                    RainbowEngine.Colors.Add(Color.FromArgb(Int32.Parse(x[0])));
                }
            }
            // The first target is set before the timers start, so the first tick already has a
            // color to move toward.
            MakeNextColor();
            RainbowEngine.RainbowTimer.Enabled = (RainbowEngine.iColorMode == RainbowEngine.COLOR_RANDOM || RainbowEngine.iColorMode == RainbowEngine.COLOR_LIST);
            // Exactly one timer runs for modes 0 to 3. Any other mode enables neither timer.
            RainbowEngine.WallpaperTimer.Enabled = (RainbowEngine.iColorMode == RainbowEngine.COLOR_ACTIVEWINDOW || RainbowEngine.iColorMode == RainbowEngine.COLOR_WALLPAPER);
            //***************************************
            s = inf.IniReadValue("general", "trayicon");
            // A missing value means the icon is shown. Only the exact text "1" shows it.
            RainbowEngine.lTrayIcon = (s.Length == 0 ? "1" : s).Equals("1");
            nf.Icon = this.Icon;
            nf.ContextMenuStrip = contextMenuStrip1;
            nf.MouseClick += new MouseEventHandler(this.nf_MouseClick);
            nf.Visible = RainbowEngine.lTrayIcon;
            //***************************************
            _bw.WorkerSupportsCancellation = true;
            // The worker runs _WallpaperColorLoop on a pool thread, and cancellation is allowed
            // but never requested here.
            _bw.DoWork += new DoWorkEventHandler(_WallpaperColorLoop);
        }
        //***************************************
        private void _WallpaperColorLoop(object sender, DoWorkEventArgs e)
        {
            // RainbowColor is read again on each pass, so a target changed by the wallpaper timer
            // mid-fade is followed. The loop ends on the pass after the last change, when the
            // color read at its start already matches.
            while (!DoRainbow(RainbowEngine.RainbowColor))
            {
                Application.DoEvents();
                // At 10 ms per step of 5, a full 0 to 255 channel change takes about half a
                // second.
                System.Threading.Thread.Sleep(10);
            }
        }
        //***************************************
        private void nf_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks are ignored while a settings or about dialog is open.
            if (RainbowEngine.iUIShow == 1) { return; }
            if (e.Button == MouseButtons.Left)
            {
                // Only one popup exists at a time, so the previous one is closed first.
                if (NotiForm != null)
                {
                    NotiForm.Close();
                }
                NotiForm = new NotifyForm();
                // The popup is centered on the cursor, shifted 10 px left, and sits 10 px above
                // the bottom of the primary screen's working area. For example, width 200 at
                // cursor x 800 gives x = 800 - 100 - 10 = 690.
                NotiForm.Location = new Point(System.Windows.Forms.Cursor.Position.X - NotiForm.Width / 2 - 10, Screen.PrimaryScreen.WorkingArea.Height - NotiForm.Height - 10);
                
                NotiForm.Show();
            }
        }
        //***************************************
        private void RainbowTimer_Tick(object sender, EventArgs e)
        {
            // True comes only on the tick after the final step, when nothing changed, and then the
            // next target is chosen.
            if (DoRainbow(RainbowEngine.RainbowColor))
            {
                MakeNextColor();
            }
        }
        //***************************************
        private void WallpaperTimer_Tick(object sender, EventArgs e)
        {
            // The target is kept from before MakeNextColor, so a wallpaper change shows up as a
            // different color.
            Color lastcolor = RainbowEngine.RainbowColor;
            MakeNextColor();
            // If a fade is already running it is left alone, because its loop rereads the new
            // target itself.
            if (_bw.IsBusy) {return; }
            if (lastcolor.Equals(RainbowEngine.RainbowColor)) {return; }
            _bw.RunWorkerAsync();
        }
        //***************************************
        public bool DoRainbow(Color NewColor)
        {
            if (DWM.DwmIsCompositionEnabled()){
                DWM.DwmColorParams structColorization;
                structColorization = new DWM.DwmColorParams();
                DWM.DwmpGetColorizationParameters(out structColorization);
                // The unsigned colorization value is reinterpreted as a signed ARGB value for
                // Color.
                Color DesktopColor = Color.FromArgb((int)structColorization.ColorizationColor);
                int Step = 5;
                // Alpha is part of this comparison. If only alpha differs, RGB stays the same,
                // NewColor's alpha is written, and the next call matches.
                if (DesktopColor.ToArgb() != NewColor.ToArgb())
                {
                    int R = DesktopColor.R;
                    int G = DesktopColor.G;
                    int B = DesktopColor.B;

                    //Red
                    if (DesktopColor.R != NewColor.R) {
                        int iStep = (DesktopColor.R < NewColor.R ? 1 : -1);
                        // Each channel is clamped so it never passes the target. For example, 252
                        // toward 255 gives 257, clamped to 255, and 100 toward 98 gives 95, raised
                        // to 98.
                        R = DesktopColor.R+Step*iStep;
                        if (iStep > 0) { 
                            R = (R > NewColor.R ? NewColor.R : R);
                        } else { 
                            R = (R < NewColor.R ? NewColor.R : R);
                        }
                    } 

                    //Blue
                    if (DesktopColor.B != NewColor.B){
                        
                        int iStep = (DesktopColor.B < NewColor.B ? 1 : -1);
                        B = DesktopColor.B + Step*iStep;
                        if (iStep > 0)
                        {
                            B = (B > NewColor.B ? NewColor.B : B);
                        }
                        else
                        {
                            B = (B < NewColor.B ? NewColor.B : B);
                        }
                    }

                    //Green
                    if (DesktopColor.G != NewColor.G) { 
                        int iStep = (DesktopColor.G < NewColor.G ? 1 : -1);
                        G = DesktopColor.G + Step*iStep;
                        if (iStep > 0)
                        {
                            G = (G > NewColor.G ? NewColor.G : G);
                        }
                        else
                        {
                            G = (G < NewColor.G ? NewColor.G : G);
                        }
                    }

                    structColorization.ColorizationColor = (uint)Color.FromArgb(NewColor.A, R, G, B).ToArgb();
                    // The afterglow is set to the same color as the main colorization.
                    structColorization.ColorizationAfterglow = structColorization.ColorizationColor;
                    DWM.DwmpSetColorizationParameters(ref structColorization, true);
                }
                return DesktopColor.ToArgb() == NewColor.ToArgb();
            }
            return false;
        }
        //***************************************
        private void Form1_Resize(object sender, EventArgs e)
        {
            // Any resize, including the minimized start, hides the window.
            this.Hide();
        }
        //***************************************
        protected override void WndProc(ref Message m)
        {
            int WM_USER_CLOSE = 0x0401;//1025

            // The base handler runs first, so normal processing happens before the close request
            // is checked.
            base.WndProc(ref m);
            if (m.Msg == WM_USER_CLOSE)
            {
                this.Close();
            }
        }
        #region "Windows"
        #region "Allgemeine"
        //*****************************************
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuNextColor = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.AccessibleDescription = null;
            this.contextMenuStrip1.AccessibleName = null;
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.BackgroundImage = null;
            this.contextMenuStrip1.Font = null;
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNextColor,
            this.mnuConfig,
            this.toolStripMenuItem1,
            this.mnuAbout,
            this.mnuExit});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // mnuNextColor
            // 
            this.mnuNextColor.AccessibleDescription = null;
            this.mnuNextColor.AccessibleName = null;
            resources.ApplyResources(this.mnuNextColor, "mnuNextColor");
            this.mnuNextColor.BackgroundImage = null;
            this.mnuNextColor.Image = global::AeroRainbow.Properties.Resources.color;
            this.mnuNextColor.Name = "mnuNextColor";
            this.mnuNextColor.ShortcutKeyDisplayString = null;
            this.mnuNextColor.Click += new System.EventHandler(this.mnuNextColor_Click);
            // 
            // mnuConfig
            // 
            this.mnuConfig.AccessibleDescription = null;
            this.mnuConfig.AccessibleName = null;
            resources.ApplyResources(this.mnuConfig, "mnuConfig");
            this.mnuConfig.BackgroundImage = null;
            this.mnuConfig.Image = global::AeroRainbow.Properties.Resources.gear;
            this.mnuConfig.Name = "mnuConfig";
            this.mnuConfig.ShortcutKeyDisplayString = null;
            this.mnuConfig.Click += new System.EventHandler(this.mnuConfig_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.AccessibleDescription = null;
            this.toolStripMenuItem1.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // mnuAbout
            // 
            this.mnuAbout.AccessibleDescription = null;
            this.mnuAbout.AccessibleName = null;
            resources.ApplyResources(this.mnuAbout, "mnuAbout");
            this.mnuAbout.BackgroundImage = null;
            this.mnuAbout.Image = global::AeroRainbow.Properties.Resources.information_button;
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.ShortcutKeyDisplayString = null;
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // mnuExit
            // 
            this.mnuExit.AccessibleDescription = null;
            this.mnuExit.AccessibleName = null;
            resources.ApplyResources(this.mnuExit, "mnuExit");
            this.mnuExit.BackgroundImage = null;
            this.mnuExit.Image = global::AeroRainbow.Properties.Resources.cross_button;
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.ShortcutKeyDisplayString = null;
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // Form1
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Font = null;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        //*********************************************
        private void mnuExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
           
        }
        //*********************************************
        private void mnuConfig_Click(object sender, EventArgs e)
        {
            // The dialog opens only when no other dialog is marked open, which prevents a second
            // settings window.
            if (RainbowEngine.iUIShow != 0) { return; }
            RainbowEngine.iUIShow = 1;
            // The rainbow timer pauses so no fade step runs while settings are edited.
            RainbowEngine.RainbowTimer.Enabled = false;
            ConfigForm frm=new ConfigForm();
            frm.ShowDialog();
            RainbowEngine.RainbowTimer.Enabled = (RainbowEngine.iColorMode == RainbowEngine.COLOR_RANDOM || RainbowEngine.iColorMode == RainbowEngine.COLOR_LIST);
            // Tray visibility and the Next color item are read again from RainbowEngine after the
            // dialog closes.
            nf.Visible = RainbowEngine.lTrayIcon;
            RainbowEngine.iUIShow = 0;
            //***************************************
            mnuNextColor.Visible = RainbowEngine.iColorMode == RainbowEngine.COLOR_RANDOM || RainbowEngine.iColorMode == RainbowEngine.COLOR_LIST;
        }
        //*********************************************
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The icon is hidden before closing so it does not linger in the tray.
            nf.Visible = false;
        }
        //*********************************************
        private void mnuNextColor_Click(object sender, EventArgs e)
        {
            MakeNextColor();
            // Only one step is applied here, and the rainbow timer finishes the rest of the fade.
            DoRainbow(RainbowEngine.RainbowColor);
        }
        //*********************************************
        private void mnuAbout_Click(object sender, EventArgs e)
        {
            // This marks a dialog open so tray clicks are ignored, and like the settings item it
            // checks first.
            if (RainbowEngine.iUIShow != 0) { return; }
            RainbowEngine.iUIShow = 1;
            AboutForm frm=new AboutForm();
            frm.ShowDialog();
            RainbowEngine.iUIShow = 0;
        }
        //*********************************************
        private void MakeNextColor()
        {
            RainbowEngine.MakeNextColor();
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // The window is hidden as soon as it is first shown. Together with ShowInTaskbar
            // false, only the tray icon stays visible.
            this.Hide();
        }
        #endregion
        #endregion
    }
}
