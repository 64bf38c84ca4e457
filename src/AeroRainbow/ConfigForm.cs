/*
 * The settings dialog. It shows the ini settings that Form1's constructor reads: the color mode,
 * the rainbow timer's interval, the tray icon and the [colors] list. Save writes them back and
 * sets RainbowEngine's state as Form1's constructor does; Cancel closes without a change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ini;

namespace AeroRainbow
{
    /// <summary>
    /// Edits the ini through IniFile, which is opened afresh in the constructor and again in Save.
    /// On Save it also updates RainbowEngine's static fields and timers, so a running tray form
    /// follows the change at once.
    /// </summary>
    public class ConfigForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The names of the RainbowEngine.COLOR_* modes, by their number.
        /// </summary>
        public static readonly string[] ModeNames = { "Random colors", "Color list", "Wallpaper color", "Active window color" };
        private ComboBox cmbColorMode;
        private Label lblInterval;
        private NumericUpDown numInterval;
        private CheckBox chkTrayIcon;
        private ListBox lstColors;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnSave;
        private Button btnCancel;

        public ConfigForm()
        {
            InitializeComponent();
            //***************************************
            // The same defaults as Form1: mode 0, 100 ms, and a shown tray icon.
            IniFile inf = new IniFile(RainbowEngine.cIniPath);
            string s = inf.IniReadValue("general", "ColorMode");
            // A non-numeric value makes int.Parse throw; any other number must index one of the
            // four ModeNames items added in InitializeComponent.
            cmbColorMode.SelectedIndex = s.Length == 0 ? RainbowEngine.COLOR_RANDOM : int.Parse(s);
            s = inf.IniReadValue("general", "interval");
            // The control accepts only 1 to 60000, so a stored value outside that range makes this
            // assignment throw.
            numInterval.Value = int.Parse(s.Length == 0 ? "100" : s);
            s = inf.IniReadValue("general", "trayicon");
            // Only the exact text 1 turns the box on; 0, true or yes all leave it off.
            chkTrayIcon.Checked = (s.Length == 0 ? "1" : s).Equals("1");
            foreach (string key in inf.GetKeys("colors"))
            {
                // Each key line looks like -65536=. The part before = is parsed as a signed 32-bit
                // ARGB value, so -65536 (0xFFFF0000) becomes opaque red.
                lstColors.Items.Add(Color.FromArgb(Int32.Parse(key.Split('=')[0])));
            }
        }
        //***************************************
        private void btnAdd_Click(object sender, EventArgs e)
        {
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                lstColors.Items.Add(dlg.Color);
            }
        }
        //***************************************
        private void lstColors_Format(object sender, ListControlConvertEventArgs e)
        {
            // Shows each Color as # and eight hex digits of ToArgb, in AARRGGBB order, so
            // Color.FromArgb(-65536) shows as #FFFF0000; it runs only because FormattingEnabled is
            // set.
            e.Value = "#" + ((Color)e.ListItem).ToArgb().ToString("X8");
        }
        //***************************************
        private void btnRemove_Click(object sender, EventArgs e)
        {
            // With nothing selected, SelectedIndex is -1 and the click does nothing.
            if (lstColors.SelectedIndex >= 0)
            {
                lstColors.Items.RemoveAt(lstColors.SelectedIndex);
            }
        }
        //***************************************
        private void btnSave_Click(object sender, EventArgs e)
        {
            IniFile inf = new IniFile(RainbowEngine.cIniPath);
            inf.IniWriteValue("general", "ColorMode", cmbColorMode.SelectedIndex.ToString());
            inf.IniWriteValue("general", "interval", numInterval.Value.ToString());
            inf.IniWriteValue("general", "trayicon", chkTrayIcon.Checked ? "1" : "0");
            // The list is written anew, one signed ARGB value per key.
            inf.IniWriteValue("colors", null, null);
            // RainbowEngine.Colors is rebuilt in the list's order, so removals and new colors
            // reach the running engine as well as the file.
            RainbowEngine.Colors.Clear();
            foreach (Color c in lstColors.Items)
            {
                inf.IniWriteValue("colors", c.ToArgb().ToString(), "");
                RainbowEngine.Colors.Add(c);
            }
            //***************************************
            RainbowEngine.iColorMode = cmbColorMode.SelectedIndex;
            RainbowEngine.lTrayIcon = chkTrayIcon.Checked;
            // The timers exist only when the tray form runs, not for the config switch.
            if (RainbowEngine.RainbowTimer != null)
            {
                RainbowEngine.RainbowTimer.Interval = (int)numInterval.Value;
                // For the four modes exactly one timer ends up on: the rainbow timer for random
                // and list, and the wallpaper timer for wallpaper and active window.
                RainbowEngine.RainbowTimer.Enabled = (RainbowEngine.iColorMode == RainbowEngine.COLOR_RANDOM || RainbowEngine.iColorMode == RainbowEngine.COLOR_LIST);
                RainbowEngine.WallpaperTimer.Enabled = (RainbowEngine.iColorMode == RainbowEngine.COLOR_ACTIVEWINDOW || RainbowEngine.iColorMode == RainbowEngine.COLOR_WALLPAPER);
            }
            this.Close();
        }
        //***************************************
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is written or set; Esc does the same, because btnCancel is the CancelButton.
            this.Close();
        }
        #region "Windows"
        //*****************************************
        private void InitializeComponent()
        {
            this.cmbColorMode = new System.Windows.Forms.ComboBox();
            this.lblInterval = new System.Windows.Forms.Label();
            this.numInterval = new System.Windows.Forms.NumericUpDown();
            this.chkTrayIcon = new System.Windows.Forms.CheckBox();
            this.lstColors = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cmbColorMode
            // 
            this.cmbColorMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColorMode.Items.AddRange(ModeNames);
            this.cmbColorMode.Location = new System.Drawing.Point(12, 12);
            this.cmbColorMode.Name = "cmbColorMode";
            this.cmbColorMode.Size = new System.Drawing.Size(260, 21);
            // 
            // lblInterval
            // 
            this.lblInterval.Location = new System.Drawing.Point(12, 43);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Size = new System.Drawing.Size(84, 20);
            this.lblInterval.Text = "Interval (ms)";
            // 
            // numInterval
            // 
            this.numInterval.Location = new System.Drawing.Point(96, 40);
            this.numInterval.Maximum = new decimal(new int[] { 60000, 0, 0, 0 });
            this.numInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numInterval.Name = "numInterval";
            this.numInterval.Size = new System.Drawing.Size(70, 20);
            // 
            // chkTrayIcon
            // 
            this.chkTrayIcon.Location = new System.Drawing.Point(180, 40);
            this.chkTrayIcon.Name = "chkTrayIcon";
            this.chkTrayIcon.Size = new System.Drawing.Size(92, 20);
            this.chkTrayIcon.Text = "Tray icon";
            // 
            // lstColors
            // 
            this.lstColors.Location = new System.Drawing.Point(12, 68);
            this.lstColors.Name = "lstColors";
            this.lstColors.Size = new System.Drawing.Size(180, 120);
            this.lstColors.FormattingEnabled = true;
            this.lstColors.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.lstColors_Format);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(198, 68);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(74, 23);
            this.btnAdd.Text = "Add...";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(198, 97);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(74, 23);
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(116, 196);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(197, 196);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ConfigForm
            // 
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 231);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cmbColorMode, this.lblInterval, this.numInterval, this.chkTrayIcon, this.lstColors,
            this.btnAdd, this.btnRemove, this.btnSave, this.btnCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigForm";
            this.Text = "Settings";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
