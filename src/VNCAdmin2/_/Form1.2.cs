/*
 * Two admin dialogs and a key-trapping text box work against a SQL Server database of machines.
 * The security editor turns each distinct AD group in Security into a checkbox column and each
 * machine–group link into a ticked cell, and saveChange writes every tick or untick back at once.
 * Its search box filters rows locally, and Escape reloads them from the database. The properties
 * dialog takes a machine address, fills name, description, command fields and tag ticks from
 * Machines, Commands, TagLink and Tags, and Update rewrites them for the machine ID found by that
 * address. Its WMI buttons show stored WMIData rows or run a lookup on a worker thread the UI
 * thread waits on, and each method here that queries opens its own connection from globals.connect
 * and closes it in finally.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.DirectoryServices;

#endregion

namespace VNCAdmin2._
{
	#region NoDing
	//Class to trap the return and escape keys via Delegate

	public class NoDingTextBox: TextBox 
	{
		private const int WM_KEYDOWN = 0x100;
		private const int WM_KEYUP = 0x101;

		/// <summary>
		/// Called with Keys.Return or Keys.Escape whenever either key is trapped; PreProcessMessage
		/// invokes it with no null check, so it has to be assigned before the box receives keys.
		/// </summary>
		public EnterNoDing NoDing;


		/// <summary>
		/// PreProcessMessage runs before the message reaches the control; returning true marks it
		/// handled, so the TextBox never processes Return or Escape itself.
		/// </summary>
		public override bool PreProcessMessage(ref Message msg)
		{
			// For key messages WParam carries the virtual-key code; masking to the low 16 bits
			// turns it into a plain Keys value such as Return or Escape.
			Keys keyData = (Keys)((int)msg.WParam & 0xFFFF);

			// Both the down and the up message are caught, so a single press calls NoDing twice,
			// once per message.
			if(msg.Msg == WM_KEYDOWN || msg.Msg == WM_KEYUP)
			{
				if(keyData == Keys.Return || keyData == Keys.Escape)
				{
					msg.WParam = (IntPtr)0;
					NoDing(keyData);
					return true;
				}

			}
			// Any other key or message takes the normal path.
			return base.PreProcessMessage(ref msg);

		}

	}	
	#endregion
	#region SecurityEditor
	public partial class securityeditor : System.Windows.Forms.Form
	{
		#region Form Components
		private System.Windows.Forms.Label warningLbl;
		/// <summary>
		/// Column layout: 0 MachineID, 1 Address, 2 Description, then one checkbox column per AD
		/// group named by the group text; search and saveChange rely on these positions.
		/// </summary>
		private System.Windows.Forms.DataGridView secGrid;
		private System.Windows.Forms.Label searchLbl;
		private System.Windows.Forms.Button grpEditor;
		private System.Windows.Forms.Button closeBtn;
		private System.Windows.Forms.TextBox searchBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The grid starts in Fill column sizing, which the constructor replaces after loading; the
		/// search box routes KeyPress to search_onenter.
		/// </summary>
		private void InitializeComponent()
		{
			this.warningLbl = new System.Windows.Forms.Label();
			this.secGrid = new System.Windows.Forms.DataGridView();
			this.searchLbl = new System.Windows.Forms.Label();
			this.grpEditor = new System.Windows.Forms.Button();
			this.closeBtn = new System.Windows.Forms.Button();
			this.searchBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.secGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// warningLbl
			// 
			this.warningLbl.AutoSize = true;
			this.warningLbl.ForeColor = System.Drawing.Color.Red;
			this.warningLbl.Location = new System.Drawing.Point(3, 7);
			this.warningLbl.Name = "warningLbl";
			this.warningLbl.Size = new System.Drawing.Size(243, 13);
			this.warningLbl.TabIndex = 14;
			this.warningLbl.Text = "Warning: All changes made are saved in real time!";
			// 
			// secGrid
			// 
			this.secGrid.AllowUserToAddRows = false;
			this.secGrid.AllowUserToDeleteRows = false;
			this.secGrid.AllowUserToResizeRows = false;
			this.secGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.secGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.secGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.secGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.secGrid.Location = new System.Drawing.Point(6, 23);
			this.secGrid.Name = "secGrid";
			this.secGrid.RowHeadersVisible = false;
			this.secGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.secGrid.Size = new System.Drawing.Size(598, 332);
			this.secGrid.TabIndex = 15;
			// 
			// searchLbl
			// 
			this.searchLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.searchLbl.AutoSize = true;
			this.searchLbl.Location = new System.Drawing.Point(3, 367);
			this.searchLbl.Name = "searchLbl";
			this.searchLbl.Size = new System.Drawing.Size(41, 13);
			this.searchLbl.TabIndex = 16;
			this.searchLbl.Text = "Search";
			// 
			// grpEditor
			// 
			this.grpEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.grpEditor.Location = new System.Drawing.Point(522, 362);
			this.grpEditor.Name = "grpEditor";
			this.grpEditor.Size = new System.Drawing.Size(75, 23);
			this.grpEditor.TabIndex = 17;
			this.grpEditor.Text = "Edit Groups";
			this.grpEditor.UseVisualStyleBackColor = true;
			this.grpEditor.Click += new System.EventHandler(this.grpEditor_Click);
			// 
			// closeBtn
			// 
			this.closeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeBtn.Location = new System.Drawing.Point(441, 362);
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.Size = new System.Drawing.Size(75, 23);
			this.closeBtn.TabIndex = 18;
			this.closeBtn.Text = "Close";
			this.closeBtn.UseVisualStyleBackColor = true;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// searchBox
			// 
			this.searchBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.searchBox.Location = new System.Drawing.Point(44, 364);
			this.searchBox.Name = "searchBox";
			this.searchBox.Size = new System.Drawing.Size(202, 20);
			this.searchBox.TabIndex = 19;
			this.searchBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.search_onenter);
			// 
			// securityeditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(609, 395);
			this.Controls.Add(this.searchBox);
			this.Controls.Add(this.closeBtn);
			this.Controls.Add(this.grpEditor);
			this.Controls.Add(this.searchLbl);
			this.Controls.Add(this.secGrid);
			this.Controls.Add(this.warningLbl);
			this.DoubleBuffered = true;
			this.MinimizeBox = false;
			this.Name = "securityeditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Security Editor";
			((System.ComponentModel.ISupportInitialize)(this.secGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Main
		public securityeditor()
		{
			InitializeComponent();
			gridPop();
			// Switched only after gridPop, so columns size to the loaded cell text.
			secGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
		}
		#endregion

		#region Events
		private void closeBtn_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void grpEditor_Click(object sender, System.EventArgs e)
		{
			// The group editor is modal; any change it makes appears in this grid only after
			// gridPop runs again, on Escape in the search box or when this form is reopened.
			using(securityGroupEditor grpeditor = new securityGroupEditor())
				grpeditor.ShowDialog();
		}
		private void search_onenter(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Return filters the visible rows; Escape rebuilds the grid from the database, the
			// only way back to rows an earlier search removed.
			if(e.KeyChar == (char)Keys.Return)
				search(searchBox.Text);

			if(e.KeyChar == (char)Keys.Escape)				
				gridPop();
		}
		#endregion

		#region Functions
		/// <summary>
		/// Columns are built before any row, because each machine–group row ticks its cell by
		/// column name. Machines with no Security row are not listed, since the row query is an
		/// inner join.
		/// </summary>
		private void gridPop()
		{
			//set up the datagrid
			secGrid.Columns.Clear();
			secGrid.Rows.Clear();

			globals Global = new globals();
			SqlConnection myConnection = new SqlConnection(Global.connect);

			SqlCommand Command = new SqlCommand("SELECT Machines.Address, Machines.Description, Machines.MachineID, Security.ADGroup FROM Machines, Security WHERE Security.MachineID = Machines.MachineID ORDER BY Machines.MachineID", myConnection);
			// Group columns come only from names present in Security, so a group no machine is
			// linked to gets no column.
			SqlCommand grpCmd = new SqlCommand("SELECT DISTINCT ADGroup FROM Security ", myConnection);

			secGrid.Columns.Add("macID","MachineID");
			secGrid.Columns.Add("macAddress","Address");
			secGrid.Columns.Add("macDesc","Description");					
			// The three info columns can't be edited; saveChange also ignores columns below 3, so
			// only group cells are saved.
			secGrid.Columns[0].ReadOnly = true;
			secGrid.Columns[1].ReadOnly = true;
			secGrid.Columns[2].ReadOnly = true;		
			try
			{
				int i = 0;
				myConnection.Open();

				SqlDataReader dr = grpCmd.ExecuteReader();
				while(dr.Read())
				{						
					// i stays 0 throughout, so this test passes for every row and each distinct
					// group adds one column.
					if(i < dr.FieldCount)
					{
						string colName = dr.GetValue(i).ToString();
						DataGridViewCheckBoxColumn colGroup = new DataGridViewCheckBoxColumn();
						colGroup.HeaderText = colName;
						colGroup.Name = colName;
						colGroup.ThreeState = false;
						secGrid.Columns.Add(colGroup);
					}
				}
				dr.Close();

				// dr is closed before this second reader opens on the same connection.
				SqlDataReader reader = Command.ExecuteReader();
				while(reader.Read())
				{
					// j starts at the first group column; the test below only checks that at least
					// one group column exists.
					int j = 3;
					if(i < reader.FieldCount )
					{
						string ip = reader.GetValue(0).ToString();
						string desc = reader.GetValue(1).ToString();
						string macID =  reader.GetValue(2).ToString();

						secGrid.AlternatingRowsDefaultCellStyle.BackColor = Color.LightGray;

                        // Rows come ordered by MachineID, so a machine linked to several groups
                        // gets one grid row; its next reader rows only tick their group there.
                        int itemCount = secGrid.Rows.Count - 1;

						// Example: reader rows (7, GroupA), (7, GroupB), (9, GroupA). The first
						// adds row 7 because the grid is empty; the second matches 7 in the last
						// row and only ticks GroupB; the third differs and adds row 9.
						if(itemCount >= 0 && secGrid[0, itemCount].Value.ToString() != macID)
						{
							string[] row = new string[] {macID, ip, desc};														
							secGrid.Rows.Add(row);							
						}
						else if(itemCount < 0)
						{
							string[] row = new string[] {macID, ip, desc};							
							secGrid.Rows.Add(row);														
						}

						if(j < secGrid.ColumnCount)
						{
							string group = reader.GetValue(3).ToString();
							// Columns[group] finds the column by the name the first loop gave it,
							// and its header text is that same name.
							if(secGrid.Columns[group].HeaderText.ToString() == group)
							{
							int index = secGrid.Columns[group].Index;							
							// Ticks the cell in the last grid row, which belongs to the current
							// machine because rows arrive in MachineID order.
							secGrid.Rows[secGrid.Rows.Count-1].Cells[index].Value = CheckState.Checked;								
							}

						}
						j++;

					}
				}
				reader.Close();
			}
			finally
			{
				myConnection.Close();
				// This runs in finally on every load, so each Escape reload first drops the
				// subscription the last load made; saveChange stays subscribed once.
				this.secGrid.CellMouseUp -= new DataGridViewCellMouseEventHandler(this.saveChange);
				this.secGrid.CellMouseUp += new DataGridViewCellMouseEventHandler(this.saveChange);
			}
		}

		private void search(string text)
		{
			// Rows are removed from the end so the indexes still to visit stay valid.
			for(int i = secGrid.Rows.Count - 1; i >= 0; i--)
			{
				// A null cell value concatenates as an empty string.
				string row = secGrid.Rows[i].Cells[1].Value + " " + secGrid.Rows[i].Cells[2].Value;
				if(row.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
					secGrid.Rows.RemoveAt(i);
			}
		}

		/// <summary>
		/// Fires on mouse-up in any cell; the header row and the three info columns return at once.
		/// </summary>
		private void saveChange(object sender, DataGridViewCellMouseEventArgs e)
		{
			if(e.RowIndex < 0 || e.ColumnIndex < 3)
				return;
			// Committing first makes the checkbox's new state the cell's value, and
			// EditedFormattedValue is read as the tick the user now sees.
			secGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
			bool ticked = Convert.ToBoolean(secGrid[e.ColumnIndex, e.RowIndex].EditedFormattedValue);
			globals Global = new globals();
			SqlConnection myConnection = new SqlConnection(Global.connect);
			// The row is always deleted first, so a repeated call leaves one row at most.
			SqlCommand Command = new SqlCommand("DELETE FROM Security WHERE MachineID = @MachineID AND ADGroup = @ADGroup " + (ticked ? "INSERT INTO Security ( MachineID, ADGroup ) VALUES ( @MachineID, @ADGroup ) " : ""), myConnection);
			// Machine ID from column 0 and group from the column Name, the same group text gridPop
			// read from Security.
			Command.Parameters.AddWithValue("@MachineID", secGrid[0, e.RowIndex].Value);
			Command.Parameters.AddWithValue("@ADGroup", secGrid.Columns[e.ColumnIndex].Name);
			try
			{
				myConnection.Open();
				Command.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error saving security change.\n" + ex.Message);
			}
			finally
			{
				myConnection.Close();
			}
		}
		#endregion *functions
	}
	#endregion SecurityEditor

	#region Edit Item
	/// <summary>
	/// Properties dialog for one machine, opened with its address and saved on Update.
	/// </summary>
	public class editItem : System.Windows.Forms.Form
	{
		#region Form Components
		private System.Windows.Forms.Label macLbl;
		private System.Windows.Forms.Button infoBtn;
		private System.Windows.Forms.Label cheatLbl;
		private System.Windows.Forms.Label descLbl;
		private System.Windows.Forms.TextBox descText;
		private System.Windows.Forms.Label passLbl;
		private System.Windows.Forms.Label portLbl;
		private System.Windows.Forms.Label cmdLbl;
		private System.Windows.Forms.Label ipLbl;
		private System.Windows.Forms.Label nameLbl;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Button updateBtn;
		private System.Windows.Forms.TextBox passText;
		private System.Windows.Forms.TextBox portText;
		private System.Windows.Forms.TextBox cmdText;
		private System.Windows.Forms.TextBox ipText;
		private System.Windows.Forms.TextBox nameText;
		/// <summary>
		/// Tag names currently ticked, without duplicates; getData seeds it, tagList_OnClick keeps
		/// it in step, and update writes it to TagLink.
		/// </summary>
		public System.Collections.ArrayList checkedItems = new System.Collections.ArrayList();
		private System.Windows.Forms.RichTextBox wmiProperties;
		private System.Windows.Forms.CheckedListBox tagList;
		private System.Windows.Forms.Label tagLbl;
		/// <summary>
		/// Worker running WMIsql.wmiQueryBuilder; updateWMIsql creates a fresh one each run.
		/// </summary>
		private Thread grabWMI;
		private ManualResetEvent m_EventStopThread, m_EventThreadStopped;
		private System.Windows.Forms.Button updateWMIdbBTN;
		private System.Windows.Forms.Label wmiProgress;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion
		#region Main
		/// <summary>
		/// popTags must fill the list before getData ticks entries in it by exact text. cheatLbl
		/// keeps the opening address, which Get Info and Update use to find the machine even after
		/// ipText is edited.
		/// </summary>
		public editItem(string item)
		{				
			InitializeComponent();
			popTags();
			cheatLbl.Text = item;
			ipText.Text = item;
			getData(item);
			wmiProperties.ReadOnly = true;			
		}
		#endregion

		#region Clean 
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.macLbl = new System.Windows.Forms.Label();
			this.infoBtn = new System.Windows.Forms.Button();
			this.cheatLbl = new System.Windows.Forms.Label();
			this.descLbl = new System.Windows.Forms.Label();
			this.descText = new System.Windows.Forms.TextBox();
			this.passLbl = new System.Windows.Forms.Label();
			this.portLbl = new System.Windows.Forms.Label();
			this.cmdLbl = new System.Windows.Forms.Label();
			this.ipLbl = new System.Windows.Forms.Label();
			this.nameLbl = new System.Windows.Forms.Label();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.updateBtn = new System.Windows.Forms.Button();
			this.passText = new System.Windows.Forms.TextBox();
			this.portText = new System.Windows.Forms.TextBox();
			this.cmdText = new System.Windows.Forms.TextBox();
			this.ipText = new System.Windows.Forms.TextBox();
			this.nameText = new System.Windows.Forms.TextBox();
			this.wmiProperties = new System.Windows.Forms.RichTextBox();
			this.tagList = new System.Windows.Forms.CheckedListBox();
			this.tagLbl = new System.Windows.Forms.Label();
			this.updateWMIdbBTN = new System.Windows.Forms.Button();
			this.wmiProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// macLbl
			// 
			this.macLbl.AutoSize = true;
			this.macLbl.Location = new System.Drawing.Point(279, 8);
			this.macLbl.Name = "macLbl";
			this.macLbl.Size = new System.Drawing.Size(0, 13);
			this.macLbl.TabIndex = 42;
			// 
			// infoBtn
			// 
			this.infoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.infoBtn.Location = new System.Drawing.Point(2, 321);
			this.infoBtn.Name = "infoBtn";
			this.infoBtn.Size = new System.Drawing.Size(75, 23);
			this.infoBtn.TabIndex = 40;
			this.infoBtn.Text = "Get Info";
			this.infoBtn.UseVisualStyleBackColor = true;
			this.infoBtn.Click += new System.EventHandler(this.infoBtn_Click);
			// 
			// cheatLbl
			// 
			this.cheatLbl.AutoSize = true;
			this.cheatLbl.Location = new System.Drawing.Point(279, 5);
			this.cheatLbl.Name = "cheatLbl";
			this.cheatLbl.Size = new System.Drawing.Size(0, 13);
			this.cheatLbl.TabIndex = 39;
			// 
			// descLbl
			// 
			this.descLbl.AutoSize = true;
			this.descLbl.Location = new System.Drawing.Point(17, 65);
			this.descLbl.Name = "descLbl";
			this.descLbl.Size = new System.Drawing.Size(60, 13);
			this.descLbl.TabIndex = 37;
			this.descLbl.Text = "Description";
			// 
			// descText
			// 
			this.descText.Location = new System.Drawing.Point(83, 62);
			this.descText.Name = "descText";
			this.descText.Size = new System.Drawing.Size(190, 20);
			this.descText.TabIndex = 25;
			// 
			// passLbl
			// 
			this.passLbl.AutoSize = true;
			this.passLbl.Location = new System.Drawing.Point(24, 143);
			this.passLbl.Name = "passLbl";
			this.passLbl.Size = new System.Drawing.Size(53, 13);
			this.passLbl.TabIndex = 36;
			this.passLbl.Text = "Password";
			// 
			// portLbl
			// 
			this.portLbl.AutoSize = true;
			this.portLbl.Location = new System.Drawing.Point(51, 117);
			this.portLbl.Name = "portLbl";
			this.portLbl.Size = new System.Drawing.Size(26, 13);
			this.portLbl.TabIndex = 35;
			this.portLbl.Text = "Port";
			// 
			// cmdLbl
			// 
			this.cmdLbl.AutoSize = true;
			this.cmdLbl.Location = new System.Drawing.Point(18, 91);
			this.cmdLbl.Name = "cmdLbl";
			this.cmdLbl.Size = new System.Drawing.Size(59, 13);
			this.cmdLbl.TabIndex = 33;
			this.cmdLbl.Text = "Commands";
			// 
			// ipLbl
			// 
			this.ipLbl.AutoSize = true;
			this.ipLbl.Location = new System.Drawing.Point(32, 38);
			this.ipLbl.Name = "ipLbl";
			this.ipLbl.Size = new System.Drawing.Size(45, 13);
			this.ipLbl.TabIndex = 31;
			this.ipLbl.Text = "Address";
			// 
			// nameLbl
			// 
			this.nameLbl.AutoSize = true;
			this.nameLbl.Location = new System.Drawing.Point(42, 14);
			this.nameLbl.Name = "nameLbl";
			this.nameLbl.Size = new System.Drawing.Size(35, 13);
			this.nameLbl.TabIndex = 30;
			this.nameLbl.Text = "Name";
			// 
			// cancelBtn
			// 
			this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelBtn.Location = new System.Drawing.Point(394, 321);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new System.Drawing.Size(75, 23);
			this.cancelBtn.TabIndex = 34;
			this.cancelBtn.Text = "Close";
			this.cancelBtn.UseVisualStyleBackColor = true;
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// updateBtn
			// 
			this.updateBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.updateBtn.Location = new System.Drawing.Point(83, 321);
			this.updateBtn.Name = "updateBtn";
			this.updateBtn.Size = new System.Drawing.Size(75, 23);
			this.updateBtn.TabIndex = 32;
			this.updateBtn.Text = "Update";
			this.updateBtn.UseVisualStyleBackColor = true;
			this.updateBtn.Click += new System.EventHandler(this.updateBtn_Click);
			// 
			// passText
			// 
			this.passText.Location = new System.Drawing.Point(83, 140);
			this.passText.Name = "passText";
			this.passText.PasswordChar = '*';
			this.passText.Size = new System.Drawing.Size(190, 20);
			this.passText.TabIndex = 28;
			// 
			// portText
			// 
			this.portText.Location = new System.Drawing.Point(83, 114);
			this.portText.Name = "portText";
			this.portText.Size = new System.Drawing.Size(190, 20);
			this.portText.TabIndex = 27;
			// 
			// cmdText
			// 
			this.cmdText.Location = new System.Drawing.Point(83, 88);
			this.cmdText.Name = "cmdText";
			this.cmdText.Size = new System.Drawing.Size(190, 20);
			this.cmdText.TabIndex = 26;
			// 
			// ipText
			// 
			this.ipText.Location = new System.Drawing.Point(83, 35);
			this.ipText.Name = "ipText";
			this.ipText.Size = new System.Drawing.Size(190, 20);
			this.ipText.TabIndex = 24;
			// 
			// nameText
			// 
			this.nameText.Location = new System.Drawing.Point(83, 8);
			this.nameText.Name = "nameText";
			this.nameText.Size = new System.Drawing.Size(190, 20);
			this.nameText.TabIndex = 23;
			// 
			// wmiProperties
			// 
			this.wmiProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.wmiProperties.Location = new System.Drawing.Point(279, 35);
			this.wmiProperties.Name = "wmiProperties";
			this.wmiProperties.Size = new System.Drawing.Size(187, 270);
			this.wmiProperties.TabIndex = 43;
			this.wmiProperties.Text = "";
			// 
			// tagList
			// 
			this.tagList.CheckOnClick = true;
			this.tagList.FormattingEnabled = true;
			this.tagList.Location = new System.Drawing.Point(83, 166);
			this.tagList.Name = "tagList";
			this.tagList.Size = new System.Drawing.Size(190, 139);
			this.tagList.TabIndex = 44;
			this.tagList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.tagList_OnClick);
			// 
			// tagLbl
			// 
			this.tagLbl.AutoSize = true;
			this.tagLbl.Location = new System.Drawing.Point(42, 166);
			this.tagLbl.Name = "tagLbl";
			this.tagLbl.Size = new System.Drawing.Size(31, 13);
			this.tagLbl.TabIndex = 45;
			this.tagLbl.Text = "Tags";
			// 
			// updateWMIdbBTN
			// 
			this.updateWMIdbBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.updateWMIdbBTN.Location = new System.Drawing.Point(164, 321);
			this.updateWMIdbBTN.Name = "updateWMIdbBTN";
			this.updateWMIdbBTN.Size = new System.Drawing.Size(75, 23);
			this.updateWMIdbBTN.TabIndex = 46;
			this.updateWMIdbBTN.Text = "SQL WMI";
			this.updateWMIdbBTN.UseVisualStyleBackColor = true;
			this.updateWMIdbBTN.Click += new System.EventHandler(this.updateWMIdbBTN_Click);
			// 
			// wmiProgress
			// 
			this.wmiProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.wmiProgress.AutoSize = true;
			this.wmiProgress.Location = new System.Drawing.Point(245, 326);
			this.wmiProgress.Name = "wmiProgress";
			this.wmiProgress.Size = new System.Drawing.Size(0, 13);
			this.wmiProgress.TabIndex = 47;
			// 
			// editItem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(478, 356);
			this.Controls.Add(this.wmiProgress);
			this.Controls.Add(this.updateWMIdbBTN);
			this.Controls.Add(this.tagLbl);
			this.Controls.Add(this.tagList);
			this.Controls.Add(this.wmiProperties);
			this.Controls.Add(this.macLbl);
			this.Controls.Add(this.infoBtn);
			this.Controls.Add(this.cheatLbl);
			this.Controls.Add(this.descLbl);
			this.Controls.Add(this.descText);
			this.Controls.Add(this.passLbl);
			this.Controls.Add(this.portLbl);
			this.Controls.Add(this.cmdLbl);
			this.Controls.Add(this.ipLbl);
			this.Controls.Add(this.nameLbl);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.updateBtn);
			this.Controls.Add(this.passText);
			this.Controls.Add(this.portText);
			this.Controls.Add(this.cmdText);
			this.Controls.Add(this.ipText);
			this.Controls.Add(this.nameText);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "editItem";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Properties";
			this.ResumeLayout(false);
			this.PerformLayout();

			}
		#endregion 
			#region Events
		/// <summary>
		/// ItemCheck fires before the box changes, so NewValue is the state being set. Ticks set by
		/// getData fire it too; those names are already in checkedItems and return at the Contains
		/// test.
		/// </summary>
		private void tagList_OnClick(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(e.NewValue == CheckState.Checked)
			{	//check current list for value to avoid duplication
				if(checkedItems.Contains(tagList.Items[e.Index].ToString()))
					return;

				checkedItems.Add(tagList.Items[e.Index].ToString());		
			}
			else
			{
				// Remove does nothing for a name not in the list.
				checkedItems.Remove(tagList.Items[e.Index].ToString());						
			}
		}

		private void infoBtn_Click(object sender, System.EventArgs e)
		{
			wmiDatabase(cheatLbl.Text);
		}

		private void updateBtn_Click(object sender, System.EventArgs e)
		{
			// The ID is looked up by the original address in cheatLbl, so a new address typed into
			// ipText is written rather than used for the lookup.
			update(nameText.Text, ipText.Text, descText.Text, portText.Text, cmdText.Text, passText.Text, macID(cheatLbl.Text));			
		}

		private void cancelBtn_Click(object sender, System.EventArgs e)
		{
			Close();				
		}

		#endregion 
		#region Functions
		/// <summary>
		/// Shows stored WMI rows for the machine one per line, as result column 2, " : ", result
		/// column 1 of the joined SELECT *, sorted by WMIData.Type; the machine ID comes from
		/// Form1.getID.
		/// </summary>
		private void wmiDatabase(string computer)
		{
			Form1 frm = new Form1();
			string machineID = frm.getID(computer);
			globals Global = new globals();
			SqlConnection myConnection = new SqlConnection(Global.connect);
			SqlCommand Command = new SqlCommand("SELECT * FROM WMIData INNER JOIN Machines ON Machines.MachineID = WMIData.MachineID WHERE Machines.MachineID = @MachineID ORDER BY WMIData.Type ", myConnection);
			Command.Parameters.AddWithValue("@MachineID", (object)machineID ?? DBNull.Value);
			StringBuilder sb = new StringBuilder();
			try
			{
				myConnection.Open();
				SqlDataReader reader = Command.ExecuteReader();			
				// With no stored WMI rows, a refresh starts. It blocks until the lookup ends (12.5
				// seconds at most), and the user must click Get Info again to see the results.
				if(reader.HasRows == false)
				{
					updateWMIsql();
					MessageBox.Show("Running WMI queries. Please click the\nGet Info button again when it's completed.");
				}
				while(reader.Read())
				{
					int i = 0;
					if(reader.FieldCount > i)
						sb.Append(reader.GetValue(2).ToString() + " : " + reader.GetValue(1).ToString() + "\n");
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error reading WMI data.\n" + ex.Message);
			}
			finally
			{
				myConnection.Close();				
				// Set in finally, so the box is replaced even after an error, and emptied when
				// there were no rows.
				wmiProperties.Text = sb.ToString();
			}		
		}



		/// <summary>
		/// Reads from the remote PC directly through wmiInfo instead of the database, dropping
		/// ReadOnly only around the write.
		/// </summary>
		private void getStats(string remotePC)
		{
			wmiInfo wmi = new wmiInfo();
			wmiProperties.ReadOnly = false;
			wmiProperties.Text = wmi.oemInfo(remotePC) + "\n" + wmi.cpuInfo(remotePC);
			wmiProperties.ReadOnly = true;			
		}
		
		private void getData(string pc)
		{
			globals Global = new globals();
			SqlConnection myConnection = new SqlConnection(Global.connect);
			// Left joins to TagLink and Tags still return one row, with a null tag, for a machine
			// with no tags, so its name, description and commands load too.
			SqlCommand Command = new SqlCommand("SELECT DISTINCT Machines.MachineID, Machines.Name, Machines.Description, Tags.Tag FROM Machines LEFT JOIN TagLink ON Machines.MachineID = TagLink.MachineID LEFT JOIN Tags ON TagLink.Tag = Tags.TagID WHERE Address = @Address ", myConnection);
			Command.Parameters.AddWithValue("@Address", (object)pc ?? DBNull.Value);
			try
			{
				myConnection.Open();	
				StringBuilder sb = new StringBuilder();
				SqlDataReader reader = Command.ExecuteReader();			
				while(reader.Read())
				{
					int i = 0;
					if(i < reader.FieldCount)
					{	
						// sb is emptied for each row, so after the loop it holds the last row's
						// MachineID. With one machine at the address, each row repeats its ID,
						// name and description and differs only in the tag.
						sb.Remove(0,sb.Length);
						sb.AppendFormat(reader.GetValue(0).ToString()); 					
						nameText.Text = reader.GetValue(1).ToString();
						descText.Text = reader.GetValue(2).ToString();						
						// A machine with no tags yields a single row with a null tag, which is
						// skipped.
						if(!reader.IsDBNull(3))
							checkedItems.Add(reader.GetValue(3).ToString());
						i++;	
					}			
				}
				reader.Close();
				SqlCommand commandCommands = new SqlCommand("SELECT * FROM Commands WHERE MachineID = @MachineID ", myConnection);		
				commandCommands.Parameters.AddWithValue("@MachineID", sb.ToString());
				SqlDataReader readerCommands = commandCommands.ExecuteReader();
				while(readerCommands.Read())
				{				
					// Read by position from SELECT *: 0 password, 1 port, 2 commands; with several
					// rows the last one wins.
					passText.Text = readerCommands.GetValue(0).ToString();				
					portText.Text = readerCommands.GetValue(1).ToString();
					cmdText.Text = readerCommands.GetValue(2).ToString();				
				}
				readerCommands.Close();
				// A name missing from tagList gives FindStringExact -1, which SetItemChecked
				// rejects; the catch then shows the generic error.
				foreach(string item in checkedItems.ToArray())
				{
					int index = tagList.FindStringExact(item); 
					tagList.SetItemChecked(index, true);
				}		
			}
			catch(Exception)
			{
				MessageBox.Show("Error grabbing machine data for: " + pc + ". Please make sure it's input into the database properly.");
			}
			finally
			{
				myConnection.Close();	
			}	
		}

		/// <summary>
		/// Adds every Tag in the order the query returns them, before anything is ticked.
		/// </summary>
		private void popTags()
		{
			globals Global = new globals();
			SqlConnection myConnection = new SqlConnection(Global.connect);
			SqlCommand Command = new SqlCommand("SELECT Tag FROM Tags", myConnection);
			try
			{
				myConnection.Open();
				SqlDataReader reader = Command.ExecuteReader();
				while(reader.Read())
				{ 
					int i = 0;
					if(i < reader.FieldCount)
					{
						tagList.Items.Add(reader.GetValue(0).ToString());						
						i++;
					}
				}			
				reader.Close();			
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error generating list of tags check the sql connection.\n" + ex);
			}
			finally
			{
				myConnection.Close();	
			}
		}

		/// <summary>
		/// Writes machine fields, then command fields, then replaces tag links by deleting all
		/// TagLink rows for the machine and inserting one per name in checkedItems. Statements run
		/// one by one without a transaction, so an exception stops the rest but leaves those
		/// already run in effect. Null arguments are sent as DBNull.
		/// </summary>
		private void update(string name, string address, string description, string port, string commands, string password, string machineid)
		{								
			globals Global = new globals();
			tagmanager tag = new tagmanager();
			SqlConnection myConnection = new SqlConnection(Global.connect);
			SqlCommand Command, CommandCommands, cmdDelTags, cmdAddTags;
			object machineValue = (object)machineid ?? DBNull.Value;

			Command = new SqlCommand("UPDATE Machines SET Name = @Name, Address = @Address, Description = @Description WHERE MachineID = @MachineID ", myConnection);
			Command.Parameters.AddWithValue("@Name", (object)name ?? DBNull.Value);
			Command.Parameters.AddWithValue("@Address", (object)address ?? DBNull.Value);
			Command.Parameters.AddWithValue("@Description", (object)description ?? DBNull.Value);
			Command.Parameters.AddWithValue("@MachineID", machineValue);
			CommandCommands = new SqlCommand("UPDATE Commands SET Password = @Password, Port = @Port, Commands = @Commands WHERE MachineID = @MachineID ", myConnection);
			CommandCommands.Parameters.AddWithValue("@Password", (object)password ?? DBNull.Value);
			CommandCommands.Parameters.AddWithValue("@Port", (object)port ?? DBNull.Value);
			CommandCommands.Parameters.AddWithValue("@Commands", (object)commands ?? DBNull.Value);
			CommandCommands.Parameters.AddWithValue("@MachineID", machineValue);
			cmdDelTags = new SqlCommand("DELETE FROM TagLink WHERE MachineID = @MachineID ", myConnection); 					
			cmdDelTags.Parameters.AddWithValue("@MachineID", machineValue);
			cmdAddTags = new SqlCommand("INSERT INTO TagLink ( MachineID, Tag ) VALUES ( @MachineID, @Tag ) ", myConnection);
			
			try
			{
				myConnection.Open();
				// No machine has the address the dialog was opened with (macID gave no ID).
				if(machineid == null)
					throw new ArgumentNullException("machineid");
				Command.ExecuteNonQuery();
				// This UPDATE changes nothing when the machine has no Commands row; nothing here
				// inserts one.
				CommandCommands.ExecuteNonQuery();
				cmdDelTags.ExecuteNonQuery();				

				foreach(string item in checkedItems.ToArray())
				{					
					// The insert command is reused, so its parameters are cleared and rebuilt for
					// each tag; tagmanager.tagid maps the name to its ID.
					cmdAddTags.Parameters.Clear();
					// The string ID goes into an Int parameter and is converted when the command
					// runs.
					cmdAddTags.Parameters.Add("@MachineID", SqlDbType.Int).Value = machineid;
					cmdAddTags.Parameters.Add("@Tag", SqlDbType.Int).Value = tag.tagid(item);
					cmdAddTags.ExecuteNonQuery();				
				}				
				MessageBox.Show("Updated successfully.");
			}		
			catch(Exception ex)
			{
				MessageBox.Show("Error updating record.\n" + ex);
			}
			finally
			{				
				myConnection.Close();
			}											
		}

		/// <summary>
		/// Returns the first MachineID at this address as text, or null when none matches or the
		/// query fails after showing a message; finally closes the connection on the early return
		/// too.
		/// </summary>
		internal string macID(string item)
		{
			globals Global = new globals();
			SqlConnection myConnection = new SqlConnection(Global.connect);
			SqlCommand cmdMacID = new SqlCommand("SELECT MachineID FROM Machines WHERE Address = @Address ", myConnection);
			cmdMacID.Parameters.AddWithValue("@Address", (object)item ?? DBNull.Value);
			
			try
			{
				myConnection.Open();
				SqlDataReader reader = cmdMacID.ExecuteReader();
				while(reader.Read())
				{ 
					return reader.GetValue(0).ToString();						

				}			

			}
			catch(Exception)
			{
				MessageBox.Show("Error grabbing machineid theres an error in the address of the machine: " + item);

			}
			finally
			{
				myConnection.Close();

			}
			return null;
		
		}

		private void updateWMIdbBTN_Click(object sender, System.EventArgs e)
		{
			updateWMIsql();
		}

		/// <summary>
		/// Runs the WMI lookup for the opening address on a worker thread while the UI thread
		/// waits, so the form handles no input until it ends; the button stays disabled meanwhile.
		/// </summary>
		private void updateWMIsql()
		{
            wmiProgress.Text = "WMI Lookup in progress";
            updateWMIdbBTN.Enabled = false;
            WMIsql wmisql = new WMIsql(m_EventStopThread, m_EventThreadStopped, this);
            wmisql.computer = cheatLbl.Text;
            grabWMI = new Thread(new ThreadStart(wmisql.wmiQueryBuilder));
            grabWMI.Name = "GetWMIThread";
            grabWMI.Start();
            // Spins until the new thread reports alive, so Join below waits on a started thread.
            do { } while (grabWMI.IsAlive == false);
            // The UI thread waits for the worker to finish, for 12.5 seconds at most, and aborts
            // it only if it is still running then.
            if (grabWMI.Join(12500) == false)
                grabWMI.Abort();
            // Abort only requests a stop; a thread still alive afterwards is aborted again and
            // given 250 ms.
            if ((grabWMI != null) && (grabWMI.IsAlive == true))
            {
                grabWMI.Abort();
                System.Threading.Thread.Sleep(250);
            }
            wmiProgress.Text = "WMI Lookup Complete";
            updateWMIdbBTN.Enabled = true;
            return;
        }
		#endregion
	}
	#endregion Edit Item
}
