/*
 * The about box: the program's name and version, and a button that closes it.
 */
using System;
using System.Windows.Forms;

namespace AeroRainbow
{
    public class AboutForm : System.Windows.Forms.Form
    {
        private Label lblName;
        private Button btnOK;

        public AboutForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates lblName; the text is the assembly's
            // product name and version joined by one space.
            lblName.Text = Application.ProductName + " " + Application.ProductVersion;
        }
        //***************************************
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Enter also closes the box, because InitializeComponent makes btnOK the form's
            // AcceptButton.
            this.Close();
        }
        #region "Windows"
        //*****************************************
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(12, 12);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(200, 40);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(137, 58);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(224, 93);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.Text = "About";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
