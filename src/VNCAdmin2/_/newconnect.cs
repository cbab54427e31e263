/*
 * Dialog that adds one computer. The constructor fills a checked list from the Tags table, and
 * Save picks the next MachineID, then inserts the Machines, Commands and Security rows plus one
 * TagLink row per ticked tag, all on one open connection. The dialog closes only when every insert
 * succeeds; otherwise it shows the error and stays open with its inputs.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace VNCAdmin2._
{
    /// <summary>
    /// New Connection: adds a computer with its VNC settings, the default security group and the
    /// ticked tags.
    /// </summary>
    public class newconnect : Form
    {
        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.Label ipLbl;
        private System.Windows.Forms.Label descLbl;
        private System.Windows.Forms.Label portLbl;
        private System.Windows.Forms.Label passLbl;
        private System.Windows.Forms.Label cmdLbl;
        private System.Windows.Forms.Label tagLbl;
        private System.Windows.Forms.TextBox nameText;
        private System.Windows.Forms.TextBox ipText;
        private System.Windows.Forms.TextBox descText;
        private System.Windows.Forms.TextBox portText;
        private System.Windows.Forms.TextBox passText;
        private System.Windows.Forms.TextBox cmdText;
        private System.Windows.Forms.CheckedListBox tagList;
        private System.Windows.Forms.Button saveBtn;
        private System.Windows.Forms.Button cancelBtn;

        public newconnect()
        {
            InitializeComponent();
            globals Global = new globals();
            SqlConnection myConnection = new SqlConnection(Global.connect);
            SqlCommand Command = new SqlCommand("SELECT Tag FROM Tags ORDER BY Tag ", myConnection);
            try
            {
                myConnection.Open();
                SqlDataReader reader = Command.ExecuteReader();
                while (reader.Read())
                {
                    tagList.Items.Add(reader.GetValue(0).ToString());
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                // A failed read shows the error and leaves the tag list empty or partly filled,
                // and the dialog still opens.
                MessageBox.Show("Error generating list of tags check the sql connection.\n" + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            globals Global = new globals();
            tagmanager tag = new tagmanager();
            SqlConnection myConnection = new SqlConnection(Global.connect);
            SqlCommand cmdID = new SqlCommand("SELECT MAX(MachineID) FROM Machines ", myConnection);
            SqlCommand cmdMachine = new SqlCommand("INSERT INTO Machines ( MachineID, Name, Description, Address ) VALUES ( @MachineID, @Name, @Description, @Address ) ", myConnection);
            SqlCommand cmdCommands = new SqlCommand("INSERT INTO Commands ( Password, Port, Commands, MachineID ) VALUES ( @Password, @Port, @Commands, @MachineID ) ", myConnection);
            SqlCommand cmdSecurity = new SqlCommand("INSERT INTO Security ( MachineID, ADGroup ) VALUES ( @MachineID, @ADGroup ) ", myConnection);
            SqlCommand cmdTags = new SqlCommand("INSERT INTO TagLink ( MachineID, Tag ) VALUES ( @MachineID, @Tag ) ", myConnection);
            try
            {
                myConnection.Open();
                object lastID = cmdID.ExecuteScalar();
                // The next ID is one past the highest: an empty table gives NULL, read as 0, so
                // the first computer gets 1, and a highest ID of 41 gives 42.
                int machineID = (lastID == DBNull.Value ? 0 : Convert.ToInt32(lastID)) + 1;
                cmdMachine.Parameters.AddWithValue("@MachineID", machineID);
                cmdMachine.Parameters.AddWithValue("@Name", nameText.Text);
                cmdMachine.Parameters.AddWithValue("@Description", descText.Text);
                cmdMachine.Parameters.AddWithValue("@Address", ipText.Text);
                cmdCommands.Parameters.AddWithValue("@Password", passText.Text);
                // The port text is sent as an Int parameter and converted when the command runs,
                // so non-numeric text throws there and is reported by the catch.
                cmdCommands.Parameters.Add("@Port", SqlDbType.Int).Value = portText.Text;
                cmdCommands.Parameters.AddWithValue("@Commands", cmdText.Text);
                cmdCommands.Parameters.AddWithValue("@MachineID", machineID);
                cmdSecurity.Parameters.AddWithValue("@MachineID", machineID);
                // Every new computer is granted the default group from globals.
                cmdSecurity.Parameters.AddWithValue("@ADGroup", Global.defaultSecurity);
                // Machines is inserted first, then Commands and Security, which use the same ID.
                cmdMachine.ExecuteNonQuery();
                cmdCommands.ExecuteNonQuery();
                cmdSecurity.ExecuteNonQuery();
                foreach (string item in tagList.CheckedItems)
                {
                    // The parameters are cleared on each pass so both are added anew for every
                    // ticked tag.
                    cmdTags.Parameters.Clear();
                    cmdTags.Parameters.AddWithValue("@MachineID", machineID);
                    // Stores the integer that tagid returns for the ticked tag's name.
                    cmdTags.Parameters.Add("@Tag", SqlDbType.Int).Value = tag.tagid(item);
                    cmdTags.ExecuteNonQuery();
                }
                // Reached only after all inserts succeed.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error adding computer.\n" + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.nameLbl = new System.Windows.Forms.Label();
            this.ipLbl = new System.Windows.Forms.Label();
            this.descLbl = new System.Windows.Forms.Label();
            this.portLbl = new System.Windows.Forms.Label();
            this.passLbl = new System.Windows.Forms.Label();
            this.cmdLbl = new System.Windows.Forms.Label();
            this.tagLbl = new System.Windows.Forms.Label();
            this.nameText = new System.Windows.Forms.TextBox();
            this.ipText = new System.Windows.Forms.TextBox();
            this.descText = new System.Windows.Forms.TextBox();
            this.portText = new System.Windows.Forms.TextBox();
            this.passText = new System.Windows.Forms.TextBox();
            this.cmdText = new System.Windows.Forms.TextBox();
            this.tagList = new System.Windows.Forms.CheckedListBox();
            this.saveBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.nameLbl.Location = new System.Drawing.Point(7, 11);
            this.nameLbl.Text = "Name";
            this.ipLbl.Location = new System.Drawing.Point(7, 37);
            this.ipLbl.Text = "Address";
            this.descLbl.Location = new System.Drawing.Point(7, 63);
            this.descLbl.Text = "Description";
            this.portLbl.Location = new System.Drawing.Point(7, 89);
            this.portLbl.Text = "Port";
            this.passLbl.Location = new System.Drawing.Point(7, 115);
            this.passLbl.Text = "Password";
            this.cmdLbl.Location = new System.Drawing.Point(7, 141);
            this.cmdLbl.Text = "Commands";
            this.tagLbl.Location = new System.Drawing.Point(7, 167);
            this.tagLbl.Text = "Tags";
            // 
            // text boxes
            // 
            this.nameText.Location = new System.Drawing.Point(110, 8);
            this.nameText.Name = "nameText";
            this.nameText.Size = new System.Drawing.Size(190, 20);
            this.ipText.Location = new System.Drawing.Point(110, 34);
            this.ipText.Name = "ipText";
            this.ipText.Size = new System.Drawing.Size(190, 20);
            this.descText.Location = new System.Drawing.Point(110, 60);
            this.descText.Name = "descText";
            this.descText.Size = new System.Drawing.Size(190, 20);
            this.portText.Location = new System.Drawing.Point(110, 86);
            this.portText.Name = "portText";
            this.portText.Size = new System.Drawing.Size(190, 20);
            this.portText.Text = "5900";
            this.passText.Location = new System.Drawing.Point(110, 112);
            this.passText.Name = "passText";
            this.passText.Size = new System.Drawing.Size(190, 20);
            this.passText.UseSystemPasswordChar = true;
            this.cmdText.Location = new System.Drawing.Point(110, 138);
            this.cmdText.Name = "cmdText";
            this.cmdText.Size = new System.Drawing.Size(190, 20);
            // 
            // tagList
            // 
            this.tagList.CheckOnClick = true;
            this.tagList.Location = new System.Drawing.Point(110, 164);
            this.tagList.Name = "tagList";
            this.tagList.Size = new System.Drawing.Size(190, 109);
            // 
            // saveBtn
            // 
            this.saveBtn.Location = new System.Drawing.Point(144, 283);
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.Size = new System.Drawing.Size(75, 23);
            this.saveBtn.Text = "Save";
            this.saveBtn.UseVisualStyleBackColor = true;
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(225, 283);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // newconnect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(312, 316);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.nameLbl, this.ipLbl, this.descLbl, this.portLbl, this.passLbl, this.cmdLbl, this.tagLbl,
            this.nameText, this.ipText, this.descText, this.portText, this.passText, this.cmdText,
            this.tagList, this.saveBtn, this.cancelBtn});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "newconnect";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Connection";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
