/*
 * Collects an old and a new server and database name and passes them to update_db, either to
 * migrate data between two SQL Server databases or to create the new one. Both actions read the
 * text boxes when the button is clicked and build connection strings that use Windows integrated
 * security. Nothing is validated or opened here before update_db is called.
 */
using VNCAdmin2;
using VNCAdmin2._;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;


namespace VNCAdmin2._
{
    public class dbMigration : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox newDbBox;
        private System.Windows.Forms.Label newDbLbl;
        private System.Windows.Forms.Label newServerLbl;
        private System.Windows.Forms.Button closeBtn;
        private System.Windows.Forms.Button upgradeBtn;
        private System.Windows.Forms.GroupBox oldDbBox;
        private System.Windows.Forms.TextBox oldDbText;
        private System.Windows.Forms.TextBox oldServerText;
        private System.Windows.Forms.Label oldDbLbl;
        private System.Windows.Forms.Label oldServerLbl;
        private System.Windows.Forms.Button createDbBtn;
        private System.Windows.Forms.TextBox newServerText;
        private System.Windows.Forms.TextBox newDbText;

        public dbMigration()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
        }
        private void closeBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void upgradeBtn_Click(object sender, EventArgs e)
        {
            update_db conConverter = new update_db();
            // The box contents are concatenated straight into the connection strings, so an empty
            // box gives an empty Data Source or Initial Catalog; both connections are passed to
            // migrateDatabase unopened.
            SqlConnection oConnection = new SqlConnection("Data Source=" + oldServerText.Text + ";Initial Catalog=" + oldDbText.Text + ";Integrated Security=True;");
            SqlConnection nConnection = new SqlConnection("Data Source=" + newServerText.Text + ";Initial Catalog=" + newDbText.Text + ";Integrated Security=True;");
            conConverter.migrateDatabase(oConnection, nConnection);
        }

        private void createDbBtn_Click(object sender, EventArgs e)
        {
            update_db dataSource = new update_db();
            // Only the new server and database boxes are used here. The reminder appears after
            // createDatabase returns, whatever happened inside it.
            dataSource.createDatabase(newServerText.Text, newDbText.Text, "", "");
            System.Windows.Forms.MessageBox.Show("You'll still need to set up basic settings in the configuration dialog after running this.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.newDbBox = new System.Windows.Forms.GroupBox();
            this.newDbText = new System.Windows.Forms.TextBox();
            this.newServerText = new System.Windows.Forms.TextBox();
            this.newDbLbl = new System.Windows.Forms.Label();
            this.newServerLbl = new System.Windows.Forms.Label();
            this.closeBtn = new System.Windows.Forms.Button();
            this.upgradeBtn = new System.Windows.Forms.Button();
            this.oldDbBox = new System.Windows.Forms.GroupBox();
            this.oldDbText = new System.Windows.Forms.TextBox();
            this.oldServerText = new System.Windows.Forms.TextBox();
            this.oldDbLbl = new System.Windows.Forms.Label();
            this.oldServerLbl = new System.Windows.Forms.Label();
            this.createDbBtn = new System.Windows.Forms.Button();
            this.newDbBox.SuspendLayout();
            this.oldDbBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // newDbBox
            // 
            this.newDbBox.Controls.Add(this.newDbText);
            this.newDbBox.Controls.Add(this.newServerText);
            this.newDbBox.Controls.Add(this.newDbLbl);
            this.newDbBox.Controls.Add(this.newServerLbl);
            this.newDbBox.Location = new System.Drawing.Point(1, 96);
            this.newDbBox.Name = "newDbBox";
            this.newDbBox.Size = new System.Drawing.Size(289, 78);
            this.newDbBox.TabIndex = 2;
            this.newDbBox.TabStop = false;
            this.newDbBox.Text = "New Database Information";
            // 
            // newDbText
            // 
            this.newDbText.Location = new System.Drawing.Point(98, 47);
            this.newDbText.Name = "newDbText";
            this.newDbText.Size = new System.Drawing.Size(181, 20);
            this.newDbText.TabIndex = 3;
            // 
            // newServerText
            // 
            this.newServerText.Location = new System.Drawing.Point(98, 17);
            this.newServerText.Name = "newServerText";
            this.newServerText.Size = new System.Drawing.Size(181, 20);
            this.newServerText.TabIndex = 2;
            // 
            // newDbLbl
            // 
            this.newDbLbl.AutoSize = true;
            this.newDbLbl.Location = new System.Drawing.Point(7, 50);
            this.newDbLbl.Name = "newDbLbl";
            this.newDbLbl.Size = new System.Drawing.Size(84, 13);
            this.newDbLbl.TabIndex = 1;
            this.newDbLbl.Text = "Database Name";
            // 
            // newServerLbl
            // 
            this.newServerLbl.AutoSize = true;
            this.newServerLbl.Location = new System.Drawing.Point(7, 20);
            this.newServerLbl.Name = "newServerLbl";
            this.newServerLbl.Size = new System.Drawing.Size(69, 13);
            this.newServerLbl.TabIndex = 0;
            this.newServerLbl.Text = "Server Name";
            // 
            // closeBtn
            // 
            this.closeBtn.Location = new System.Drawing.Point(205, 180);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 23);
            this.closeBtn.TabIndex = 3;
            this.closeBtn.Text = "Close";
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // upgradeBtn
            // 
            this.upgradeBtn.Location = new System.Drawing.Point(120, 180);
            this.upgradeBtn.Name = "upgradeBtn";
            this.upgradeBtn.Size = new System.Drawing.Size(79, 23);
            this.upgradeBtn.TabIndex = 4;
            this.upgradeBtn.Text = "Run Upgrade";
            this.upgradeBtn.UseVisualStyleBackColor = true;
            this.upgradeBtn.Click += new System.EventHandler(this.upgradeBtn_Click);
            // 
            // oldDbBox
            // 
            this.oldDbBox.Controls.Add(this.oldDbText);
            this.oldDbBox.Controls.Add(this.oldServerText);
            this.oldDbBox.Controls.Add(this.oldDbLbl);
            this.oldDbBox.Controls.Add(this.oldServerLbl);
            this.oldDbBox.Location = new System.Drawing.Point(1, 13);
            this.oldDbBox.Name = "oldDbBox";
            this.oldDbBox.Size = new System.Drawing.Size(289, 77);
            this.oldDbBox.TabIndex = 5;
            this.oldDbBox.TabStop = false;
            this.oldDbBox.Text = "Old Database Information";
            // 
            // oldDbText
            // 
            this.oldDbText.Location = new System.Drawing.Point(98, 47);
            this.oldDbText.Name = "oldDbText";
            this.oldDbText.Size = new System.Drawing.Size(181, 20);
            this.oldDbText.TabIndex = 3;
            // 
            // oldServerText
            // 
            this.oldServerText.Location = new System.Drawing.Point(98, 17);
            this.oldServerText.Name = "oldServerText";
            this.oldServerText.Size = new System.Drawing.Size(181, 20);
            this.oldServerText.TabIndex = 2;
            // 
            // oldDbLbl
            // 
            this.oldDbLbl.AutoSize = true;
            this.oldDbLbl.Location = new System.Drawing.Point(6, 50);
            this.oldDbLbl.Name = "oldDbLbl";
            this.oldDbLbl.Size = new System.Drawing.Size(84, 13);
            this.oldDbLbl.TabIndex = 1;
            this.oldDbLbl.Text = "Database Name";
            // 
            // oldServerLbl
            // 
            this.oldServerLbl.AutoSize = true;
            this.oldServerLbl.Location = new System.Drawing.Point(7, 20);
            this.oldServerLbl.Name = "oldServerLbl";
            this.oldServerLbl.Size = new System.Drawing.Size(69, 13);
            this.oldServerLbl.TabIndex = 0;
            this.oldServerLbl.Text = "Server Name";
            // 
            // createDbBtn
            // 
            this.createDbBtn.Location = new System.Drawing.Point(12, 180);
            this.createDbBtn.Name = "createDbBtn";
            this.createDbBtn.Size = new System.Drawing.Size(102, 23);
            this.createDbBtn.TabIndex = 6;
            this.createDbBtn.Text = "Create Database";
            this.createDbBtn.UseVisualStyleBackColor = true;
            this.createDbBtn.Click += new System.EventHandler(this.createDbBtn_Click);
            // 
            // dbMigration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 211);
            this.Controls.Add(this.createDbBtn);
            this.Controls.Add(this.oldDbBox);
            this.Controls.Add(this.upgradeBtn);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.newDbBox);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "dbMigration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Database Migration";
            this.newDbBox.ResumeLayout(false);
            this.newDbBox.PerformLayout();
            this.oldDbBox.ResumeLayout(false);
            this.oldDbBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
