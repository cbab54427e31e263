/*
 * Lets a user list, create, rename and delete rows in the Tags table and choose each tag's
 * parents. Parents are stored as TagParentLink rows, with a Parent bit set on the child tag.
 * loadTags fills both list controls from one query, and each write path calls it again afterwards.
 * checkedItems mirrors the parent names ticked in parentBox through the ItemCheck handler; save
 * and update read it to write link rows, looking up each parent's ID by name with tagid. Selecting
 * a tag copies its name into the text box and ticks its stored parents, and each database call
 * opens and closes its own connection from globals.connect.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using VNCAdmin2;
using System.Collections;

namespace VNCAdmin2._
{
    public partial class tagmanager : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox tagList;
        private System.Windows.Forms.GroupBox tagBox;
        private System.Windows.Forms.Button delTag;
        private System.Windows.Forms.GroupBox parentGroupBox;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button saveBtn;
        private System.Windows.Forms.Button updateBtn;
        private System.Windows.Forms.Button closeBtn;
        private System.Windows.Forms.GroupBox editGroupBox;
        private System.Windows.Forms.CheckedListBox parentBox;

        /// <summary>
        /// Holds the display names of ticked parents, not their IDs, so every consumer turns them
        /// back into IDs through tagid.
        /// </summary>
        public ArrayList checkedItems = new ArrayList();
        public tagmanager()
        {
            InitializeComponent();
            // loadTags must run after InitializeComponent because it binds data to controls
            // created there.
            loadTags();
        }
        /// <summary>
        /// ItemCheck fires before the check state changes; checkedItems follows the ticked parents.
        /// </summary>
        private void parentBox_OnCheck(object sender, ItemCheckEventArgs e)
        {
            string parent = parentBox.GetItemText(parentBox.Items[e.Index]);
            // Removing first keeps at most one entry per name: checking adds it once, unchecking
            // only removes it, and re-checking a name already listed does not duplicate it.
            checkedItems.Remove(parent);
            if (e.NewValue == CheckState.Checked)
                checkedItems.Add(parent);
        }
        private void delTag_Click(object sender, EventArgs e)
        {
            DialogResult confirmDelete = MessageBox.Show("Are you sure you want to delete the tag, I know you just clicked the button to do it but it can cause machines to get isolated in the database.", "Confirm Deletion", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (confirmDelete == DialogResult.Yes)
            {
                // The selected name is turned back into its ID by a separate query; if that lookup
                // fails, deleteTag receives null and binds an empty string.
                deleteTag(tagid(tagList.Text));
            }
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            DialogResult confirmCreate = MessageBox.Show("Create new Group: " + (textBox1.Text) + "?", "Create new Tag", MessageBoxButtons.YesNo);
            if (confirmCreate == DialogResult.Yes)
            {
                globals make = new globals();
                // The new ID comes from globals.tagID before anything is inserted.
                save(make.tagID());
            }
        }

        private void updateBtn_Click(object sender, EventArgs e)
        {
            DialogResult changeName = MessageBox.Show("Update group: " + (tagList.Text) + " to: " + (textBox1.Text) + "?", "Confirm Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (changeName == DialogResult.Yes)
            {
                update(tagid(tagList.Text));
                loadTags();
            }
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            // Owner must be a Form1, so this dialog has to be shown with that owner. The main
            // window reloads its tags before this dialog closes.
            Form1 mainWindow = (Form1)this.Owner;
            mainWindow.loadTags();
            this.Close();
        }
        
        /// <summary>
        /// Looks up a tag's ID by exact name and returns it as a string. If no row matches, reading
        /// the first row throws, the empty catch swallows the error, and the method returns null;
        /// any other database error also returns null.
        /// </summary>
        public string tagid(string tagname)
        {
            globals dref = new globals();
            SqlConnection tiCon = new SqlConnection(dref.connect);
            SqlCommand tiGet = new SqlCommand("SELECT TagID FROM Tags WHERE Tag = @Tag ", tiCon);
            tiGet.Parameters.Add("@Tag", System.Data.SqlDbType.NVarChar).Value = tagname ?? "";
            try
            {
                tiCon.Open();
                SqlDataReader tiReader = tiGet.ExecuteReader();
                tiReader.Read();
                string cID = tiReader.GetValue(0).ToString();
                tiReader.Close();
                return (cID);
            }
            catch
            {

            }
            finally
            {
                tiCon.Close();
            }
            return null;
        }

        private void loadTags()
        {
            
            globals gref = new globals();
            SqlConnection tagList = new SqlConnection(gref.connect);
            SqlCommand tagListCmd = new SqlCommand("SELECT Tag, TagID FROM Tags ORDER BY Tag ", tagList);
            DataTable tagDrop = new DataTable("TagsTable");
            tagDrop.Columns.Add("ID", typeof(int));
            tagDrop.Columns.Add("Name", typeof(string));
            DataTable tagDrop2 = new DataTable("SecondTable");
            tagDrop2.Columns.Add("ID", typeof(int));
            tagDrop2.Columns.Add("Name", typeof(string));
            tagDrop.Rows.Clear();
            tagDrop2.Rows.Clear();
            // Both controls are bound before any rows are added, and each has its own table, so
            // moving through one list does not move the other.
            this.tagList.DataSource = tagDrop;
            this.tagList.DisplayMember = "Name";
            this.tagList.ValueMember = "ID";
            this.parentBox.DataSource = tagDrop2;
            this.parentBox.DisplayMember = "Name";
            this.parentBox.ValueMember = "ID";
            // Only the tag list gets a leading blank row, so its first entry selects nothing;
            // parentBox has no blank entry.
            tagDrop.Rows.Add();
            try
            {
                tagList.Open();
                SqlDataReader tagListRead = tagListCmd.ExecuteReader();
                while (tagListRead.Read())
                {
                    // The reader returns Tag and then TagID, so the values are swapped to match
                    // the ID, Name column order.
                    tagDrop.Rows.Add(tagListRead[1], tagListRead[0]);
                    tagDrop2.Rows.Add(tagListRead[1], tagListRead[0]);
                }
                tagListRead.Close();
            }
            catch (Exception embarass)
            {
                MessageBox.Show("Error grabbing list of tags. Please make sure the database is bound properly.\n" + embarass);
            }
            finally
            {
                tagList.Close();
            }
        }
        /// <summary>
        /// Inserts the new tag with Parent set to 0. Only if at least one parent is ticked does it
        /// set the tag's Parent bit to 1 and add one TagParentLink row per name in checkedItems,
        /// resolving each parent ID with tagid on a separate connection. It then unticks
        /// everything, and both lists reload in finally.
        /// </summary>
        private void save(string newID)
        {
            globals gref = new globals();
            SqlConnection saveTag = new SqlConnection(gref.connect);
            SqlCommand tCmd = new SqlCommand("INSERT INTO Tags ( Tag, TagID, Parent ) VALUES ( @Tag, @TagID, @Parent ) ", saveTag);
            tCmd.Parameters.Add("@Tag", System.Data.SqlDbType.NVarChar).Value = textBox1.Text;
            tCmd.Parameters.Add("@TagID", System.Data.SqlDbType.Int).Value = newID.ToString();
            tCmd.Parameters.Add("@Parent", System.Data.SqlDbType.Bit).Value = 0;
            SqlCommand upCmd = new SqlCommand("UPDATE Tags SET Parent = '1' WHERE TagID = @TagID ", saveTag);
            upCmd.Parameters.Add("@TagID", System.Data.SqlDbType.Int).Value = newID.ToString();
            SqlCommand lkCmd = new SqlCommand("INSERT INTO TagParentLink ( TagID, ParentID ) VALUES ( @TagID, @ParentID ) ", saveTag);
            lkCmd.Parameters.Add("@TagID", System.Data.SqlDbType.Int).Value = newID.ToString();
            lkCmd.Parameters.Add("ParentID", System.Data.SqlDbType.Int);
            try
            {
                saveTag.Open();
                tCmd.ExecuteNonQuery();
                // The count is read from the control while the loop walks checkedItems; both are
                // driven by ItemCheck, so they normally match.
                if (parentBox.CheckedItems.Count >= 1)
                {
                    upCmd.ExecuteNonQuery();
                    foreach (string t in checkedItems)
                    {
                        // The same command is reused, and only the ParentID value changes on each
                        // pass.
                        lkCmd.Parameters["ParentID"].Value = tagid(t);
                        lkCmd.ExecuteNonQuery();
                    }

                }
                // Unchecking each item fires ItemCheck, which changes checkedItems, so the loop
                // walks a copy.
                foreach (string t in checkedItems.ToArray())
                {
                    int itemString = parentBox.FindStringExact(t);
                    parentBox.SetItemChecked(itemString, false);
                }
                // Clear empties the list even if any names remain after the unchecking loop.
                checkedItems.Clear();
            }
            catch (Exception owner)
            {
                MessageBox.Show("Error creating new tag.\n" + owner);
            }
            finally
            {
                saveTag.Close();
                // Reloading in finally refreshes both lists whether the insert succeeded or
                // failed.
                loadTags();
            }
        }

        /// <summary>
        /// Renames the tag. When any parent is ticked, it also sets the Parent bit, deletes every
        /// existing TagParentLink row where this tag is the child, and inserts one row per ticked
        /// name. With nothing ticked only the name changes, so existing links stay as they are.
        /// </summary>
        private void update(string tagID)
        {
            globals gref = new globals();
            SqlConnection updateTag = new SqlConnection(gref.connect);
            SqlCommand upCmd = new SqlCommand("UPDATE Tags SET Tag = @Tag WHERE TagID = @TagID ", updateTag);
            upCmd.Parameters.Add("@Tag", System.Data.SqlDbType.NVarChar).Value = textBox1.Text;
            upCmd.Parameters.Add("@TagID", System.Data.SqlDbType.NVarChar).Value = tagID ?? "";
            SqlCommand pCmd = new SqlCommand("UPDATE Tags SET Parent = '1' WHERE TagID = @TagID ", updateTag);
            pCmd.Parameters.Add("@TagID", System.Data.SqlDbType.NVarChar).Value = tagID ?? "";
            SqlCommand tCmd = new SqlCommand("DELETE FROM TagParentLink WHERE TagID = @TagID ", updateTag);
            tCmd.Parameters.Add("@TagID", System.Data.SqlDbType.NVarChar).Value = tagID ?? "";
            SqlCommand lkCmd = new SqlCommand("INSERT INTO TagParentLink ( TagID, ParentID ) VALUES ( @TagID, @ParentID ) ", updateTag);
            try
            {
                updateTag.Open();
                if (parentBox.CheckedItems.Count <= 0)
                {
                    upCmd.ExecuteNonQuery();
                }
                else
                {
                    upCmd.ExecuteNonQuery();
                    pCmd.ExecuteNonQuery();
                    tCmd.ExecuteNonQuery();
                    foreach (string t in checkedItems)
                    {
                        // Shows each parent name with its looked-up ID before the link is written,
                        // so the user dismisses one box per parent.
                        System.Windows.Forms.MessageBox.Show(t + " : " + tagid(t));
                        // Parameters are rebuilt as Int on every pass, and tagid runs again for
                        // the same name.
                        lkCmd.Parameters.Clear();
                        lkCmd.Parameters.Add("@TagID", System.Data.SqlDbType.Int).Value = tagID;
                        lkCmd.Parameters.Add("ParentID", System.Data.SqlDbType.Int).Value = tagid(t);
                        lkCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception embarass)
            {
                MessageBox.Show("Error updating tag. Please check database settings.\n" + embarass);
            }
            finally
            {
                updateTag.Close();
                // Ticks are reset whether or not the writes succeeded. checkedItems is cleared
                // first, so the ItemCheck events fired by unchecking have nothing left to remove.
                checkedItems.Clear();
                for (int x = 0; x < parentBox.Items.Count; x++)
                {
                    parentBox.SetItemChecked(x, false);
                }
            }
            loadTags();
        }
        /// <summary>
        /// Deletes the tag row and then the link rows where this tag is the child; rows naming it
        /// as a parent are left unchanged.
        /// </summary>
        private void deleteTag(string tagid)
        {
            globals gref = new globals();
            SqlConnection deleteTag = new SqlConnection(gref.connect);
            SqlCommand tCmd = new SqlCommand("DELETE FROM Tags WHERE TagID = @TagID ", deleteTag);
            tCmd.Parameters.Add("@TagID", System.Data.SqlDbType.NVarChar).Value = tagid ?? "";
            SqlCommand mCmd = new SqlCommand("DELETE FROM TagParentLink WHERE TagID = @TagID ",deleteTag);
            mCmd.Parameters.Add("@TagID", System.Data.SqlDbType.NVarChar).Value = tagid ?? "";
            try
            {
                deleteTag.Open();
                tCmd.ExecuteNonQuery();
                mCmd.ExecuteNonQuery();
            }
            catch (Exception embarass)
            {
                MessageBox.Show("Error removing tag. Please check database settings.\n" + embarass);
            }
            finally
            {
                deleteTag.Close();
            }
            loadTags();
        }
        /// <summary>
        /// Copies the selected name into the edit box and replaces the ticks in parentBox with that
        /// tag's stored parents. The old ticks are undone from a copy of checkedItems, because each
        /// uncheck fires ItemCheck and edits the list. The empty catch covers a name that is no
        /// longer listed, where FindStringExact returns -1 and SetItemChecked throws.
        /// </summary>
        private void tagList_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBox1.Text = tagList.Text;

            globals gref = new globals();
            SqlConnection tagParentList = new SqlConnection(gref.connect);
            SqlCommand tpCmd = new SqlCommand("SELECT Tag FROM TagParentLink INNER JOIN Tags ON Tags.TagID = TagParentLink.ParentID WHERE TagParentLink.TagID = @TagID ", tagParentList);
            // Selecting the blank first row makes the lookup fail, so an empty string is bound as
            // the ID.
            tpCmd.Parameters.Add("@TagID", System.Data.SqlDbType.NVarChar).Value = tagid(tagList.Text) ?? "";
            foreach (string t in checkedItems.ToArray())
            {
                try
                {
                    int setItem = parentBox.FindStringExact(t);
                    parentBox.SetItemChecked(setItem, false);
                }
                catch
                {

                }
            }
            try
            {
                checkedItems.Clear();
                tagParentList.Open();
                SqlDataReader reader = tpCmd.ExecuteReader();
                while (reader.Read())
                {
                    // The query returns one column, so this inner loop runs once per row.
                    for (int x = 0; x < reader.FieldCount; x++)
                    {
                        String parentItem = reader.GetValue(0).ToString();
                        // Checking the item next fires ItemCheck, which removes this entry and
                        // adds it back, so each parent ends up listed once.
                        this.checkedItems.Add(parentItem);
                        int itemString = parentBox.FindStringExact(parentItem);

                        parentBox.SetItemChecked(itemString, true);
                    }
                }
                reader.Close();
            }
            catch
            {
            }
            finally
            {
                tagParentList.Close();
            }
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
            this.tagList = new System.Windows.Forms.ListBox();
            this.tagBox = new System.Windows.Forms.GroupBox();
            this.delTag = new System.Windows.Forms.Button();
            this.parentGroupBox = new System.Windows.Forms.GroupBox();
            this.parentBox = new System.Windows.Forms.CheckedListBox();
            this.closeBtn = new System.Windows.Forms.Button();
            this.updateBtn = new System.Windows.Forms.Button();
            this.saveBtn = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.editGroupBox = new System.Windows.Forms.GroupBox();
            this.tagBox.SuspendLayout();
            this.parentGroupBox.SuspendLayout();
            this.editGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // tagList
            // 
            this.tagList.FormattingEnabled = true;
            this.tagList.Location = new System.Drawing.Point(6, 19);
            this.tagList.Name = "tagList";
            this.tagList.Size = new System.Drawing.Size(261, 173);
            this.tagList.TabIndex = 0;
            this.tagList.SelectedIndexChanged += new System.EventHandler(this.tagList_SelectedIndexChanged);
            // 
            // tagBox
            // 
            this.tagBox.Controls.Add(this.delTag);
            this.tagBox.Controls.Add(this.tagList);
            this.tagBox.Location = new System.Drawing.Point(3, 3);
            this.tagBox.Name = "tagBox";
            this.tagBox.Size = new System.Drawing.Size(275, 238);
            this.tagBox.TabIndex = 1;
            this.tagBox.TabStop = false;
            this.tagBox.Text = "Existing Tags";
            // 
            // delTag
            // 
            this.delTag.Location = new System.Drawing.Point(192, 198);
            this.delTag.Name = "delTag";
            this.delTag.Size = new System.Drawing.Size(75, 23);
            this.delTag.TabIndex = 1;
            this.delTag.Text = "Delete";
            this.delTag.UseVisualStyleBackColor = true;
            this.delTag.Click += new System.EventHandler(this.delTag_Click);
            // 
            // parentGroupBox
            // 
            this.parentGroupBox.Controls.Add(this.parentBox);
            this.parentGroupBox.Location = new System.Drawing.Point(9, 45);
            this.parentGroupBox.Name = "parentGroupBox";
            this.parentGroupBox.Size = new System.Drawing.Size(258, 180);
            this.parentGroupBox.TabIndex = 2;
            this.parentGroupBox.TabStop = false;
            this.parentGroupBox.Text = "Parent Selection";
            // 
            // parentBox
            // 
            this.parentBox.CheckOnClick = true;
            this.parentBox.FormattingEnabled = true;
            this.parentBox.Location = new System.Drawing.Point(6, 19);
            this.parentBox.Name = "parentBox";
            this.parentBox.Size = new System.Drawing.Size(246, 154);
            this.parentBox.TabIndex = 0;
            this.parentBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.parentBox_OnCheck);
            // 
            // closeBtn
            // 
            this.closeBtn.Location = new System.Drawing.Point(473, 247);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 23);
            this.closeBtn.TabIndex = 5;
            this.closeBtn.Text = "Close";
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // updateBtn
            // 
            this.updateBtn.Location = new System.Drawing.Point(311, 247);
            this.updateBtn.Name = "updateBtn";
            this.updateBtn.Size = new System.Drawing.Size(75, 23);
            this.updateBtn.TabIndex = 4;
            this.updateBtn.Text = "Update";
            this.updateBtn.UseVisualStyleBackColor = true;
            this.updateBtn.Click += new System.EventHandler(this.updateBtn_Click);
            // 
            // saveBtn
            // 
            this.saveBtn.Location = new System.Drawing.Point(392, 247);
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.Size = new System.Drawing.Size(75, 23);
            this.saveBtn.TabIndex = 3;
            this.saveBtn.Text = "Save";
            this.saveBtn.UseVisualStyleBackColor = true;
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(9, 19);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(246, 20);
            this.textBox1.TabIndex = 1;
            // 
            // editGroupBox
            // 
            this.editGroupBox.Controls.Add(this.textBox1);
            this.editGroupBox.Controls.Add(this.parentGroupBox);
            this.editGroupBox.Location = new System.Drawing.Point(284, 3);
            this.editGroupBox.Name = "editGroupBox";
            this.editGroupBox.Size = new System.Drawing.Size(273, 238);
            this.editGroupBox.TabIndex = 3;
            this.editGroupBox.TabStop = false;
            this.editGroupBox.Text = "New/Edit Tag";
            // 
            // tagmanager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(562, 278);
            this.Controls.Add(this.updateBtn);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.saveBtn);
            this.Controls.Add(this.editGroupBox);
            this.Controls.Add(this.tagBox);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "tagmanager";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tag Manager";
            this.tagBox.ResumeLayout(false);
            this.parentGroupBox.ResumeLayout(false);
            this.editGroupBox.ResumeLayout(false);
            this.editGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
