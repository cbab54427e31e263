/*
 * About dialog showing the product name, with the executing assembly's version under it, beside a
 * logo.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace VNCAdmin2._
{
    /// <summary>
    /// The About dialog: the program's name, version and logo.
    /// </summary>
    public class about : Form
    {
        private System.Windows.Forms.PictureBox logoBox;
        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.Button okBtn;

        public about()
        {
            InitializeComponent();
            nameLbl.Text = "VNC Admin Console\nVersion " + AssemblyVersion;
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        private void InitializeComponent()
        {
            this.logoBox = new System.Windows.Forms.PictureBox();
            this.nameLbl = new System.Windows.Forms.Label();
            this.okBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // logoBox
            // 
            this.logoBox.Image = global::VNCAdmin2._0.Properties.Resources.logo_vector;
            this.logoBox.Location = new System.Drawing.Point(12, 12);
            this.logoBox.Name = "logoBox";
            this.logoBox.Size = new System.Drawing.Size(64, 64);
            this.logoBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // nameLbl
            // 
            this.nameLbl.Location = new System.Drawing.Point(86, 12);
            this.nameLbl.Name = "nameLbl";
            this.nameLbl.Size = new System.Drawing.Size(190, 64);
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(201, 84);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.Text = "OK";
            this.okBtn.UseVisualStyleBackColor = true;
            // 
            // about
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(288, 117);
            this.Controls.Add(this.logoBox);
            this.Controls.Add(this.nameLbl);
            this.Controls.Add(this.okBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "about";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
        }
    }
}
