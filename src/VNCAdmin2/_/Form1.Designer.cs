namespace VNCAdmin2.@_
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.xmlStatusLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.usernameLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.phoneLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainMenu = new System.Windows.Forms.ToolStrip();
            this.newConnectBtn = new System.Windows.Forms.ToolStripButton();
            this.delBtn = new System.Windows.Forms.ToolStripButton();
            this.xmlBtn = new System.Windows.Forms.ToolStripButton();
            this.confBtn = new System.Windows.Forms.ToolStripButton();
            this.propBtn = new System.Windows.Forms.ToolStripButton();
            this.savSearchBtn = new System.Windows.Forms.ToolStripButton();
            this.aboutBtn = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tagListPanel = new ScrewTurn.DropDownPanel();
            this.tagList = new System.Windows.Forms.TreeView();
            this.tagMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tagManMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.infoPanel = new ScrewTurn.DropDownPanel();
            this.sysInfo = new System.Windows.Forms.RichTextBox();
            this.compView = new System.Windows.Forms.ListView();
            this.listviewMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.adminToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.adminShareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.servicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tagEditMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.secMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.iconViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.iconList = new System.Windows.Forms.ImageList(this.components);
            this.srchBox = new VNCAdmin2.@_.NoDingTextBox();
            this.srchLbl = new System.Windows.Forms.Label();
            this.qConnectLbl = new System.Windows.Forms.Label();
            this.textBox1 = new VNCAdmin2.@_.NoDingTextBox();
            this.qConnectTip = new System.Windows.Forms.ToolTip(this.components);
            this.statusStrip1.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tagListPanel.SuspendLayout();
            this.tagMenu.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.listviewMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.xmlStatusLbl,
            this.usernameLbl,
            this.phoneLbl});
            this.statusStrip1.Location = new System.Drawing.Point( 0, 392 );
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size( 666, 22 );
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // xmlStatusLbl
            // 
            this.xmlStatusLbl.Name = "xmlStatusLbl";
            this.xmlStatusLbl.Size = new System.Drawing.Size( 97, 17 );
            this.xmlStatusLbl.Text = "Running With: SQL";
            // 
            // usernameLbl
            // 
            this.usernameLbl.Name = "usernameLbl";
            this.usernameLbl.Size = new System.Drawing.Size( 88, 17 );
            this.usernameLbl.Text = "Logged in User : ";
            this.usernameLbl.Visible = false;
            // 
            // phoneLbl
            // 
            this.phoneLbl.Name = "phoneLbl";
            this.phoneLbl.Size = new System.Drawing.Size( 97, 17 );
            this.phoneLbl.Text = "Phone Extension : ";
            this.phoneLbl.Visible = false;
            // 
            // mainMenu
            // 
            this.mainMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newConnectBtn,
            this.delBtn,
            this.xmlBtn,
            this.confBtn,
            this.propBtn,
            this.savSearchBtn,
            this.aboutBtn});
            this.mainMenu.Location = new System.Drawing.Point( 0, 0 );
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size( 666, 25 );
            this.mainMenu.TabIndex = 1;
            this.mainMenu.Text = "toolStrip1";
            // 
            // newConnectBtn
            // 
            this.newConnectBtn.Image = global::VNCAdmin2._0.Properties.Resources.networkexplorer_dll_I006b_0409;
            this.newConnectBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newConnectBtn.Name = "newConnectBtn";
            this.newConnectBtn.Size = new System.Drawing.Size( 105, 22 );
            this.newConnectBtn.Text = "New Connection";
            this.newConnectBtn.Click += new System.EventHandler( this.newConnectBtn_Click );
            // 
            // delBtn
            // 
            this.delBtn.Image = global::VNCAdmin2._0.Properties.Resources.delete;
            this.delBtn.ImageTransparentColor = System.Drawing.Color.Black;
            this.delBtn.Name = "delBtn";
            this.delBtn.Size = new System.Drawing.Size( 108, 22 );
            this.delBtn.Text = "Delete Computer";
            this.delBtn.Click += new System.EventHandler( this.delBtn_Click );
            // 
            // xmlBtn
            // 
            this.xmlBtn.Image = global::VNCAdmin2._0.Properties.Resources.quickcnct1;
            this.xmlBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.xmlBtn.Name = "xmlBtn";
            this.xmlBtn.Size = new System.Drawing.Size( 81, 22 );
            this.xmlBtn.Text = "Toggle XML";
            this.xmlBtn.Click += new System.EventHandler( this.xmlBtn_Click );
            // 
            // confBtn
            // 
            this.confBtn.Image = ( (System.Drawing.Image)( resources.GetObject( "confBtn.Image" ) ) );
            this.confBtn.ImageTransparentColor = System.Drawing.Color.Black;
            this.confBtn.Name = "confBtn";
            this.confBtn.Size = new System.Drawing.Size( 74, 22 );
            this.confBtn.Text = "Configure";
            this.confBtn.Click += new System.EventHandler( this.confBtn_Click );
            // 
            // propBtn
            // 
            this.propBtn.Image = global::VNCAdmin2._0.Properties.Resources.srch;
            this.propBtn.ImageTransparentColor = System.Drawing.Color.Black;
            this.propBtn.Name = "propBtn";
            this.propBtn.Size = new System.Drawing.Size( 76, 22 );
            this.propBtn.Text = "Properties";
            this.propBtn.Click += new System.EventHandler( this.propBtn_Click );
            // 
            // savSearchBtn
            // 
            this.savSearchBtn.Image = ( (System.Drawing.Image)( resources.GetObject( "savSearchBtn.Image" ) ) );
            this.savSearchBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.savSearchBtn.Name = "savSearchBtn";
            this.savSearchBtn.Size = new System.Drawing.Size( 87, 22 );
            this.savSearchBtn.Text = "Save Search";
            this.savSearchBtn.Click += new System.EventHandler( this.savSearchBtn_Click );
            // 
            // aboutBtn
            // 
            this.aboutBtn.Image = ( (System.Drawing.Image)( resources.GetObject( "aboutBtn.Image" ) ) );
            this.aboutBtn.ImageTransparentColor = System.Drawing.Color.Black;
            this.aboutBtn.Name = "aboutBtn";
            this.aboutBtn.Size = new System.Drawing.Size( 56, 22 );
            this.aboutBtn.Text = "About";
            this.aboutBtn.Click += new System.EventHandler( this.aboutBtn_Click );
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point( 0, 25 );
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add( this.tagListPanel );
            this.splitContainer1.Panel1.Controls.Add( this.infoPanel );
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add( this.compView );
            this.splitContainer1.Panel2.Controls.Add( this.srchBox );
            this.splitContainer1.Panel2.Controls.Add( this.srchLbl );
            this.splitContainer1.Panel2.Controls.Add( this.qConnectLbl );
            this.splitContainer1.Panel2.Controls.Add( this.textBox1 );
            this.splitContainer1.Size = new System.Drawing.Size( 666, 367 );
            this.splitContainer1.SplitterDistance = 131;
            this.splitContainer1.TabIndex = 2;
            // 
            // tagListPanel
            // 
            this.tagListPanel.Anchor = ( ( ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) ) );
            this.tagListPanel.AutoCollapseDelay = -1;
            this.tagListPanel.Controls.Add( this.tagList );
            this.tagListPanel.EnableHeaderMenu = true;
            this.tagListPanel.ExpandAnimationSpeed = ScrewTurn.AnimationSpeed.Medium;
            this.tagListPanel.Expanded = true;
            this.tagListPanel.HeaderFont = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.tagListPanel.HeaderHeight = 20;
            this.tagListPanel.HeaderIconNormal = null;
            this.tagListPanel.HeaderIconOver = null;
            this.tagListPanel.HeaderText = "Tag\'s List";
            this.tagListPanel.HomeLocation = new System.Drawing.Point( 3, 3 );
            this.tagListPanel.HotTrackStyle = ScrewTurn.HotTrackStyle.Both;
            this.tagListPanel.Location = new System.Drawing.Point( 3, 3 );
            this.tagListPanel.ManageControls = true;
            this.tagListPanel.Moveable = false;
            this.tagListPanel.Name = "tagListPanel";
            this.tagListPanel.RoundedCorners = false;
            this.tagListPanel.Size = new System.Drawing.Size( 127, 226 );
            this.tagListPanel.TabIndex = 0;
            this.tagListPanel.StatusChanged += new ScrewTurn.DropDownPanel.DropDownPanelEventHandler( this.tagListPanel_OnResize );
            // 
            // tagList
            // 
            this.tagList.Anchor = ( ( ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) ) );
            this.tagList.ContextMenuStrip = this.tagMenu;
            this.tagList.Location = new System.Drawing.Point( 0, 19 );
            this.tagList.Name = "tagList";
            this.tagList.Size = new System.Drawing.Size( 127, 207 );
            this.tagList.TabIndex = 2;
            this.tagList.TabStop = false;
            this.tagList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.tagList_AfterSelect );
            // 
            // tagMenu
            // 
            this.tagMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tagManMenu});
            this.tagMenu.Name = "tagMenu";
            this.tagMenu.Size = new System.Drawing.Size( 135, 26 );
            // 
            // tagManMenu
            // 
            this.tagManMenu.Name = "tagManMenu";
            this.tagManMenu.Size = new System.Drawing.Size( 134, 22 );
            this.tagManMenu.Text = "Tag Editor";
            this.tagManMenu.Click += new System.EventHandler( this.tagManager_Click );
            // 
            // infoPanel
            // 
            this.infoPanel.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) );
            this.infoPanel.AutoCollapseDelay = -1;
            this.infoPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.infoPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.infoPanel.Controls.Add( this.sysInfo );
            this.infoPanel.EnableHeaderMenu = true;
            this.infoPanel.ExpandAnimationSpeed = ScrewTurn.AnimationSpeed.Medium;
            this.infoPanel.Expanded = true;
            this.infoPanel.HeaderFont = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.infoPanel.HeaderHeight = 20;
            this.infoPanel.HeaderIconNormal = null;
            this.infoPanel.HeaderIconOver = null;
            this.infoPanel.HeaderText = "System Info";
            this.infoPanel.HomeLocation = new System.Drawing.Point( 3, 235 );
            this.infoPanel.HotTrackStyle = ScrewTurn.HotTrackStyle.Both;
            this.infoPanel.Location = new System.Drawing.Point( 3, 235 );
            this.infoPanel.ManageControls = true;
            this.infoPanel.Moveable = false;
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.RoundedCorners = false;
            this.infoPanel.Size = new System.Drawing.Size( 127, 125 );
            this.infoPanel.TabIndex = 1;
            // 
            // sysInfo
            // 
            this.sysInfo.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) );
            this.sysInfo.Location = new System.Drawing.Point( 0, 17 );
            this.sysInfo.Name = "sysInfo";
            this.sysInfo.ReadOnly = true;
            this.sysInfo.Size = new System.Drawing.Size( 125, 106 );
            this.sysInfo.TabIndex = 1;
            this.sysInfo.Text = "";
            // 
            // compView
            // 
            this.compView.AllowColumnReorder = true;
            this.compView.Anchor = ( ( ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) ) );
            this.compView.AutoArrange = false;
            this.compView.ContextMenuStrip = this.listviewMenu;
            this.compView.LabelWrap = false;
            this.compView.LargeImageList = this.iconList;
            this.compView.Location = new System.Drawing.Point( 3, 29 );
            this.compView.MultiSelect = false;
            this.compView.Name = "compView";
            this.compView.Size = new System.Drawing.Size( 522, 309 );
            this.compView.SmallImageList = this.iconList;
            this.compView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.compView.TabIndex = 0;
            this.compView.UseCompatibleStateImageBehavior = false;
            this.compView.View = System.Windows.Forms.View.Tile;
            this.compView.SelectedIndexChanged += new System.EventHandler( this.compView_SelectedIndexChanged );
            this.compView.DoubleClick += new System.EventHandler( this.compView_OnDoubleClick );
            this.compView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler( this.sort );
            this.compView.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.compView_OnEscape );
            // 
            // listviewMenu
            // 
            this.listviewMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.adminToolStripMenuItem,
            this.propertiesToolStripMenuItem,
            this.connectToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.newToolStripMenuItem,
            this.tagEditMenu,
            this.secMenu,
            this.toolStripMenuItem1,
            this.iconViewToolStripMenuItem});
            this.listviewMenu.Name = "listviewMenu";
            this.listviewMenu.Size = new System.Drawing.Size( 148, 186 );
            // 
            // adminToolStripMenuItem
            // 
            this.adminToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pingToolStripMenuItem,
            this.adminShareToolStripMenuItem,
            this.servicesToolStripMenuItem});
            this.adminToolStripMenuItem.Name = "adminToolStripMenuItem";
            this.adminToolStripMenuItem.Size = new System.Drawing.Size( 147, 22 );
            this.adminToolStripMenuItem.Text = "Admin";
            // 
            // pingToolStripMenuItem
            // 
            this.pingToolStripMenuItem.Name = "pingToolStripMenuItem";
            this.pingToolStripMenuItem.Size = new System.Drawing.Size( 145, 22 );
            this.pingToolStripMenuItem.Text = "Ping";
            this.pingToolStripMenuItem.Click += new System.EventHandler( this.pingToolStripMenuItem_Click );
            // 
            // adminShareToolStripMenuItem
            // 
            this.adminShareToolStripMenuItem.Name = "adminShareToolStripMenuItem";
            this.adminShareToolStripMenuItem.Size = new System.Drawing.Size( 145, 22 );
            this.adminShareToolStripMenuItem.Text = "Admin Share";
            this.adminShareToolStripMenuItem.Click += new System.EventHandler( this.adminShareToolStripMenuItem_Click );
            // 
            // servicesToolStripMenuItem
            // 
            this.servicesToolStripMenuItem.Name = "servicesToolStripMenuItem";
            this.servicesToolStripMenuItem.Size = new System.Drawing.Size( 145, 22 );
            this.servicesToolStripMenuItem.Text = "Services";
            this.servicesToolStripMenuItem.Click += new System.EventHandler( this.servicesToolStripMenuItem_Click );
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size( 147, 22 );
            this.propertiesToolStripMenuItem.Text = "&Properties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler( this.propertiesToolStripMenuItem_Click );
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size( 147, 22 );
            this.connectToolStripMenuItem.Text = "&Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler( this.connectToolStripMenuItem_Click );
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size( 147, 22 );
            this.deleteToolStripMenuItem.Text = "&Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler( this.deleteToolStripMenuItem_Click );
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new System.Drawing.Size( 147, 22 );
            this.newToolStripMenuItem.Text = "&New";
            this.newToolStripMenuItem.Click += new System.EventHandler( this.newToolStripMenuItem_Click );
            // 
            // tagEditMenu
            // 
            this.tagEditMenu.Name = "tagEditMenu";
            this.tagEditMenu.Size = new System.Drawing.Size( 147, 22 );
            this.tagEditMenu.Text = "Edit Tags";
            // 
            // secMenu
            // 
            this.secMenu.Name = "secMenu";
            this.secMenu.Size = new System.Drawing.Size( 147, 22 );
            this.secMenu.Text = "&Security";
            this.secMenu.Click += new System.EventHandler( this.toolStripMenuItem2_Click );
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size( 144, 6 );
            // 
            // iconViewToolStripMenuItem
            // 
            this.iconViewToolStripMenuItem.Name = "iconViewToolStripMenuItem";
            this.iconViewToolStripMenuItem.Size = new System.Drawing.Size( 147, 22 );
            this.iconViewToolStripMenuItem.Text = "Change View";
            this.iconViewToolStripMenuItem.Click += new System.EventHandler( this.iconViewToolStripMenuItem_Click );
            // 
            // iconList
            // 
            this.iconList.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "iconList.ImageStream" ) ) );
            this.iconList.TransparentColor = System.Drawing.Color.Transparent;
            this.iconList.Images.SetKeyName( 0, "comp.ico" );
            this.iconList.Images.SetKeyName( 1, "offline.bmp" );
            // 
            // srchBox
            // 
            this.srchBox.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
            this.srchBox.Location = new System.Drawing.Point( 371, 3 );
            this.srchBox.Name = "srchBox";
            this.srchBox.NoDing = new VNCAdmin2.@_.EnterNoDing( this.OnSearchBoxNoDing );
            this.srchBox.Size = new System.Drawing.Size( 154, 20 );
            this.srchBox.TabIndex = 5;
            // 
            // srchLbl
            // 
            this.srchLbl.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
            this.srchLbl.AutoSize = true;
            this.srchLbl.Location = new System.Drawing.Point( 324, 6 );
            this.srchLbl.Name = "srchLbl";
            this.srchLbl.Size = new System.Drawing.Size( 41, 13 );
            this.srchLbl.TabIndex = 4;
            this.srchLbl.Text = "Search";
            // 
            // qConnectLbl
            // 
            this.qConnectLbl.Anchor = ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
            this.qConnectLbl.AutoSize = true;
            this.qConnectLbl.Location = new System.Drawing.Point( 438, 347 );
            this.qConnectLbl.Name = "qConnectLbl";
            this.qConnectLbl.Size = new System.Drawing.Size( 78, 13 );
            this.qConnectLbl.TabIndex = 2;
            this.qConnectLbl.Text = "Quick Connect";
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) );
            this.textBox1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.textBox1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox1.Location = new System.Drawing.Point( 4, 340 );
            this.textBox1.Name = "textBox1";
            this.textBox1.NoDing = new VNCAdmin2.@_.EnterNoDing( this.OnQuickConnectNoDing );
            this.textBox1.Size = new System.Drawing.Size( 428, 20 );
            this.textBox1.TabIndex = 1;
            this.qConnectTip.SetToolTip( this.textBox1, "Syntax - Address::port -password" );
            // 
            // qConnectTip
            // 
            this.qConnectTip.AutoPopDelay = 5000;
            this.qConnectTip.InitialDelay = 50;
            this.qConnectTip.ReshowDelay = 500;
            this.qConnectTip.UseAnimation = false;
            this.qConnectTip.UseFading = false;
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size( 666, 414 );
            this.Controls.Add( this.splitContainer1 );
            this.Controls.Add( this.mainMenu );
            this.Controls.Add( this.statusStrip1 );
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MinimumSize = new System.Drawing.Size( 350, 250 );
            this.Name = "Form1";
            this.Text = "VNC Admin Console";
            this.ResizeEnd += new System.EventHandler( this.Form1_ResizeEnd );
            this.statusStrip1.ResumeLayout( false );
            this.statusStrip1.PerformLayout();
            this.mainMenu.ResumeLayout( false );
            this.mainMenu.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout( false );
            this.splitContainer1.Panel2.ResumeLayout( false );
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout( false );
            this.tagListPanel.ResumeLayout( false );
            this.tagMenu.ResumeLayout( false );
            this.infoPanel.ResumeLayout( false );
            this.listviewMenu.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStrip mainMenu;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label qConnectLbl;
        private NoDingTextBox textBox1;
        private System.Windows.Forms.ToolStripButton newConnectBtn;
        private System.Windows.Forms.ToolStripButton delBtn;
        private System.Windows.Forms.ToolStripButton confBtn;
        private System.Windows.Forms.ToolStripButton propBtn;
        private System.Windows.Forms.ToolStripButton aboutBtn;
        private System.Windows.Forms.Label srchLbl;
        private System.Windows.Forms.ToolStripStatusLabel phoneLbl;
        public System.Windows.Forms.TreeView tagList;
        private System.Windows.Forms.ContextMenuStrip tagMenu;
        private System.Windows.Forms.ContextMenuStrip listviewMenu;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem secMenu;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem iconViewToolStripMenuItem;
        internal System.Windows.Forms.ImageList iconList;
        private System.Windows.Forms.ToolTip qConnectTip;
        private System.Windows.Forms.ToolStripMenuItem tagManMenu;
        private System.Windows.Forms.ToolStripMenuItem tagEditMenu;
        private System.Windows.Forms.ToolStripButton xmlBtn;
        private System.Windows.Forms.ToolStripStatusLabel xmlStatusLbl;
        private NoDingTextBox srchBox;
        private ScrewTurn.DropDownPanel tagListPanel;
        private ScrewTurn.DropDownPanel infoPanel;
        private System.Windows.Forms.ToolStripMenuItem adminToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem adminShareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem servicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel usernameLbl;
        private System.Windows.Forms.ListView compView;
        private System.Windows.Forms.RichTextBox sysInfo;
        private System.Windows.Forms.ToolStripButton savSearchBtn;
    }
}
