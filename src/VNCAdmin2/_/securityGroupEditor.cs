/*
 * Dialog over the Security table's ADGroup values. The list shows each distinct group once, Add
 * inserts the typed group for every row of Machines, and Remove deletes every row of the selected
 * group. Both buttons go through change, which runs one parameterised statement and then reloads
 * the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace VNCAdmin2._
{
    /// <summary>
    /// Lists the security groups; a new group is granted to every machine so that it shows as a
    /// column in the security editor, and removing a group deletes all its rows.
    /// </summary>
    public class securityGroupEditor : Form
    {
        private System.Windows.Forms.ListBox groupList;
        private System.Windows.Forms.TextBox groupText;
        private System.Windows.Forms.Button addBtn;
        private System.Windows.Forms.Button removeBtn;
        private System.Windows.Forms.Button closeBtn;

        public securityGroupEditor()
        {
            InitializeComponent();
            loadGroups();
        }

        private void loadGroups()
        {
            groupList.Items.Clear();
            globals Global = new globals();
            SqlConnection myConnection = new SqlConnection(Global.connect);
            // DISTINCT shows a group once however many machine rows it has.
            SqlCommand Command = new SqlCommand("SELECT DISTINCT ADGroup FROM Security ", myConnection);
            try
            {
                myConnection.Open();
                SqlDataReader reader = Command.ExecuteReader();
                while (reader.Read())
                {
                    groupList.Items.Add(reader.GetValue(0).ToString());
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading security groups.\n" + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        private void change(string sql, string group)
        {
            globals Global = new globals();
            SqlConnection myConnection = new SqlConnection(Global.connect);
            SqlCommand Command = new SqlCommand(sql, myConnection);
            Command.Parameters.AddWithValue("@ADGroup", group);
            try
            {
                myConnection.Open();
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error changing security group " + group + ".\n" + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            loadGroups();
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            // Empty text is ignored. With no rows in Machines the insert adds nothing, so the new
            // group does not appear in the list.
            if (groupText.Text != "")
                change("INSERT INTO Security ( MachineID, ADGroup ) SELECT MachineID, @ADGroup FROM Machines ", groupText.Text);
        }

        private void removeBtn_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selection.
            if (groupList.SelectedItem != null)
                change("DELETE FROM Security WHERE ADGroup = @ADGroup ", groupList.SelectedItem.ToString());
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.groupList = new System.Windows.Forms.ListBox();
            this.groupText = new System.Windows.Forms.TextBox();
            this.addBtn = new System.Windows.Forms.Button();
            this.removeBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // groupList
            // 
            this.groupList.Location = new System.Drawing.Point(6, 6);
            this.groupList.Name = "groupList";
            this.groupList.Size = new System.Drawing.Size(200, 160);
            // 
            // groupText
            // 
            this.groupText.Location = new System.Drawing.Point(6, 172);
            this.groupText.Name = "groupText";
            this.groupText.Size = new System.Drawing.Size(200, 20);
            // 
            // addBtn
            // 
            this.addBtn.Location = new System.Drawing.Point(212, 170);
            this.addBtn.Name = "addBtn";
            this.addBtn.Size = new System.Drawing.Size(75, 23);
            this.addBtn.Text = "Add";
            this.addBtn.UseVisualStyleBackColor = true;
            this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // removeBtn
            // 
            this.removeBtn.Location = new System.Drawing.Point(212, 6);
            this.removeBtn.Name = "removeBtn";
            this.removeBtn.Size = new System.Drawing.Size(75, 23);
            this.removeBtn.Text = "Remove";
            this.removeBtn.UseVisualStyleBackColor = true;
            this.removeBtn.Click += new System.EventHandler(this.removeBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.Location = new System.Drawing.Point(212, 199);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 23);
            this.closeBtn.Text = "Close";
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // securityGroupEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 229);
            this.Controls.Add(this.groupList);
            this.Controls.Add(this.groupText);
            this.Controls.Add(this.addBtn);
            this.Controls.Add(this.removeBtn);
            this.Controls.Add(this.closeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "securityGroupEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Security Groups";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
