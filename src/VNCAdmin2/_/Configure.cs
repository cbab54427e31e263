/*
 * Dialog that shows the connection string, default group and backup location taken from globals,
 * writes edits back into settings.xml in the working folder, and opens dbMigration modally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace VNCAdmin2._
{
    /// <summary>
    /// The configuration dialog: edits the connection string, default group and backup location in
    /// settings.xml, keeping everything else in the file, and opens the database migration dialog.
    /// </summary>
    public class Configure : Form
    {
        private System.Windows.Forms.Label connLbl;
        private System.Windows.Forms.Label groupLbl;
        private System.Windows.Forms.Label backupLbl;
        private System.Windows.Forms.TextBox connText;
        private System.Windows.Forms.TextBox groupText;
        private System.Windows.Forms.TextBox backupText;
        private System.Windows.Forms.Button migrateBtn;
        private System.Windows.Forms.Button saveBtn;
        private System.Windows.Forms.Button closeBtn;

        public Configure()
        {
            InitializeComponent();
            globals conf = new globals();
            connText.Text = conf.connect;
            groupText.Text = conf.defaultSecurity;
            backupText.Text = conf.defaultBackup;
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            try
            {
                XmlDocument settings = new XmlDocument();
                settings.Load("settings.xml");
                // The connection string is written into the first text node of the document, so
                // settings.xml must hold it before any other text.
                settings.SelectSingleNode("//text()").Value = connText.Text;
                // A missing defaultGroup or backupLocation element leaves the indexer null, and
                // the resulting exception lands in the catch below.
                settings.GetElementsByTagName("defaultGroup")[0].InnerText = groupText.Text;
                settings.GetElementsByTagName("backupLocation")[0].InnerText = backupText.Text;
                // Saving comes last, so any failure above leaves the file on disk untouched.
                settings.Save("settings.xml");
                MessageBox.Show("Settings saved.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving settings:\n" + ex.Message);
            }
        }

        private void migrateBtn_Click(object sender, EventArgs e)
        {
            dbMigration migrate = new dbMigration();
            // ShowDialog blocks this dialog until the migration dialog closes.
            migrate.ShowDialog();
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.connLbl = new System.Windows.Forms.Label();
            this.groupLbl = new System.Windows.Forms.Label();
            this.backupLbl = new System.Windows.Forms.Label();
            this.connText = new System.Windows.Forms.TextBox();
            this.groupText = new System.Windows.Forms.TextBox();
            this.backupText = new System.Windows.Forms.TextBox();
            this.migrateBtn = new System.Windows.Forms.Button();
            this.saveBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // connLbl
            // 
            this.connLbl.AutoSize = true;
            this.connLbl.Location = new System.Drawing.Point(7, 15);
            this.connLbl.Name = "connLbl";
            this.connLbl.Text = "Connection String";
            // 
            // groupLbl
            // 
            this.groupLbl.AutoSize = true;
            this.groupLbl.Location = new System.Drawing.Point(7, 41);
            this.groupLbl.Name = "groupLbl";
            this.groupLbl.Text = "Default Group";
            // 
            // backupLbl
            // 
            this.backupLbl.AutoSize = true;
            this.backupLbl.Location = new System.Drawing.Point(7, 67);
            this.backupLbl.Name = "backupLbl";
            this.backupLbl.Text = "XML Backup";
            // 
            // connText
            // 
            this.connText.Location = new System.Drawing.Point(110, 12);
            this.connText.Name = "connText";
            this.connText.Size = new System.Drawing.Size(300, 20);
            // 
            // groupText
            // 
            this.groupText.Location = new System.Drawing.Point(110, 38);
            this.groupText.Name = "groupText";
            this.groupText.Size = new System.Drawing.Size(300, 20);
            // 
            // backupText
            // 
            this.backupText.Location = new System.Drawing.Point(110, 64);
            this.backupText.Name = "backupText";
            this.backupText.Size = new System.Drawing.Size(300, 20);
            // 
            // migrateBtn
            // 
            this.migrateBtn.Location = new System.Drawing.Point(10, 96);
            this.migrateBtn.Name = "migrateBtn";
            this.migrateBtn.Size = new System.Drawing.Size(130, 23);
            this.migrateBtn.Text = "Database Migration";
            this.migrateBtn.UseVisualStyleBackColor = true;
            this.migrateBtn.Click += new System.EventHandler(this.migrateBtn_Click);
            // 
            // saveBtn
            // 
            this.saveBtn.Location = new System.Drawing.Point(254, 96);
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.Size = new System.Drawing.Size(75, 23);
            this.saveBtn.Text = "Save";
            this.saveBtn.UseVisualStyleBackColor = true;
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.Location = new System.Drawing.Point(335, 96);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 23);
            this.closeBtn.Text = "Close";
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // Configure
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(422, 131);
            this.Controls.Add(this.connLbl);
            this.Controls.Add(this.groupLbl);
            this.Controls.Add(this.backupLbl);
            this.Controls.Add(this.connText);
            this.Controls.Add(this.groupText);
            this.Controls.Add(this.backupText);
            this.Controls.Add(this.migrateBtn);
            this.Controls.Add(this.saveBtn);
            this.Controls.Add(this.closeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configure";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configure";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
