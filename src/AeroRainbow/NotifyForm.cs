/*
 * The popup that a left click on the tray icon opens. It shows the current target color,
 * RainbowEngine.RainbowColor, as a swatch with its ARGB value, and the color mode. Form1 places it
 * by its Width and Height; a click anywhere on it closes it.
 */
using System;
using System.Windows.Forms;

namespace AeroRainbow
{
    public class NotifyForm : System.Windows.Forms.Form
    {
        private Panel pnlColor;
        private Label lblColor;

        public NotifyForm()
        {
            InitializeComponent();
            pnlColor.BackColor = RainbowEngine.RainbowColor;
            lblColor.Text = "#" + RainbowEngine.RainbowColor.ToArgb().ToString("X8") + "\n" + ConfigForm.ModeNames[RainbowEngine.iColorMode];
        }
        //***************************************
        private void NotifyForm_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #region "Windows"
        //*****************************************
        private void InitializeComponent()
        {
            this.pnlColor = new System.Windows.Forms.Panel();
            this.lblColor = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pnlColor
            // 
            this.pnlColor.Location = new System.Drawing.Point(8, 8);
            this.pnlColor.Name = "pnlColor";
            this.pnlColor.Size = new System.Drawing.Size(32, 32);
            this.pnlColor.Click += new System.EventHandler(this.NotifyForm_Click);
            // 
            // lblColor
            // 
            this.lblColor.Location = new System.Drawing.Point(48, 8);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(144, 32);
            this.lblColor.Click += new System.EventHandler(this.NotifyForm_Click);
            // 
            // NotifyForm
            // 
            this.ClientSize = new System.Drawing.Size(200, 48);
            this.Controls.Add(this.pnlColor);
            this.Controls.Add(this.lblColor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NotifyForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.Click += new System.EventHandler(this.NotifyForm_Click);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
