/*
 * Main console window. It lists machines from a SQL Server database, or from an XML backup file
 * when xmlStatus is true, and in SQL mode filters them by the Windows groups the current user
 * belongs to. The constructor fills adGroups before the first buildList, because every machine
 * query binds one parameter per entry. The tag tree drives filtered rebuilds, and saved searches
 * from settings.xml drive runAdvSearch. loadVNC starts vncviewer.exe with the stored port,
 * password and commands. Selecting a machine starts a worker thread that pings it and looks up its
 * user and phone extension. That thread hands results back to the UI thread through Invoke and
 * AddString.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.DirectoryServices;
using System.Drawing;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.Xml;

namespace VNCAdmin2.@_
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Read once at type load and used as the prefix for every IsInRole check, e.g.
        /// "DOMAIN\\Administrators".
        /// </summary>
        public static readonly string domainName = Environment.UserDomainName;
        public ArrayList adGroups = new ArrayList();
        public ArrayList autoCompleteItems = new ArrayList();
        /// <summary>
        /// Address of the focused item. The UI thread writes it in compView_SelectedIndexChanged,
        /// and worker threads read it in isMachineAlive and getInfo.
        /// </summary>
        string computer = "";
        /// <summary>
        /// Shared with WMIreader and ldap_lookup through their constructors. Both events are reset
        /// before each new info thread starts.
        /// </summary>
        ManualResetEvent m_EventStopThread;
        ManualResetEvent m_EventThreadStopped;
        /// <summary>
        /// Set to true by disable_controls when the user matches an admin group. No shown code sets
        /// it back to false. getInfo does nothing unless it is true.
        /// </summary>
        public bool isAdmin;

        public Form1()
        {
            InitializeComponent();

            globals conf = new globals();
            // Must run before buildList, because the SQL queries in buildList are built with one
            // OR term per adGroups entry.
            getGroups();
            // Automatic redraw on resize is turned off here. Form1_ResizeEnd re-lays out compView
            // once the user finishes resizing.
            SetStyle(ControlStyles.ResizeRedraw, false);
            // Puts infoPanel under tagListPanel's management, so tagListPanel_OnResize can reflow
            // both panels when the tag list expands or collapses.
            tagListPanel.AddManagedControl(infoPanel);
            about Aver = new about();
            this.Text = string.Format("VNC Admin Console - Version {0}", Aver.AssemblyVersion);

            // Sets isAdmin and the role-based enabled state before anything is listed.
            disable_controls();
            buildList(null);
            loadTags();
            // getInfo runs off the UI thread and reaches AddString only through this delegate, via
            // Invoke.
            m_DelegateAddString = new DelegateAddString(AddString);
            // Both events start non-signalled, the same state compView_SelectedIndexChanged resets
            // them to before each worker thread.
            m_EventStopThread = new ManualResetEvent(false);
            m_EventThreadStopped = new ManualResetEvent(false);
            buildList(null);
        }

        /// <summary>
        /// Rebuilds the top level of tagList. In SQL mode it reads tags whose Parent is '0'; in XML
        /// mode it reads the "tag" elements of the backup file. In both modes it then appends one
        /// node per saved search in settings.xml. The tree is cleared only inside the mode
        /// branches, so the saved searches always follow the tags.
        /// </summary>
        public void loadTags()
        {
            globals conf = new globals();
            if (xmlStatus == false)
            {
                tagList.Nodes.Clear();

                SqlConnection dbConnection2 = new SqlConnection(conf.connect);
                string emTags = string.Format("SELECT Tag FROM Tags WHERE Parent = '0' ORDER BY Tag");

                SqlCommand serTag = new SqlCommand(emTags, dbConnection2);
                try
                {
                    dbConnection2.Open();
                    SqlDataReader readTag = serTag.ExecuteReader();

                    while (readTag.Read())
                    {
                        // The query selects a single column, so this inner loop adds exactly one
                        // node per row.
                        for (int i = 0; i < readTag.FieldCount; i++)
                        {
                            tagList.Nodes.Add(readTag.GetValue(0).ToString());
                        }
                    }
                    readTag.Close();
                }
                catch (SqlException ex1)
                {
                    MessageBox.Show(ex1.Message);
                }
                finally
                {
                    dbConnection2.Close();
                }
            }
            if (xmlStatus == true)
            {
                tagList.Nodes.Clear();
                // The backup file at conf.defaultBackup must exist. FileMode.Open throws before
                // the try is entered, so this handler does not catch that error.
                FileStream fs = new FileStream(conf.defaultBackup, FileMode.Open);
                XmlTextReader reader = new XmlTextReader(fs);
                reader.WhitespaceHandling = WhitespaceHandling.None;

                try
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "tag")
                            {
                                // The tag name is taken from the second attribute by position, not
                                // by name. An element with fewer than two attributes throws
                                // ArgumentOutOfRangeException, which the catch below reports.
                                reader.MoveToAttribute(1);
                                string tagietag = reader.Value;
                                tagList.Nodes.Add(tagietag);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error reading data off of xml backup.\n" + ex);
                }
                finally
                {
                    reader.Close();
                    fs.Close();
                }
            }

            globals XMLsettings = new globals();
            // The path is relative, so settings.xml is resolved against the process's current
            // directory. It is read in both SQL and XML mode.
            XmlTextReader loadSearches = new XmlTextReader("settings.xml");
            loadSearches.WhitespaceHandling = WhitespaceHandling.None;
            try
            {
                while (loadSearches.Read())
                {
                    if (loadSearches.NodeType == XmlNodeType.Element)
                    {
                        if (loadSearches.Name == "search")
                        {
                            // Reads by position as well. savSearchBtn_Click writes "query" first
                            // and "name" second, so index 1 holds the search name.
                            loadSearches.MoveToAttribute(1);
                            string tagietag = loadSearches.Value;
                            // Saved searches are added as ordinary top-level nodes.
                            // tagList_AfterSelect tells them apart from tags by matching the node
                            // text against settings.xml.
                            TreeNode srch = new TreeNode(tagietag);
                            tagList.Nodes.Add(srch);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading data off of xml backup.\n" + ex);
            }
            finally
            {
                loadSearches.Close();
            }
        }

        /// <summary>
        /// Fills compView and the quick-connect autocomplete list through addComputer. A null
        /// filter lists every machine visible to the user's groups. A non-null filter lists only
        /// the machines linked to the tag with that text.
        /// </summary>
        private void buildList(string filter)
        {
            textBox1.AutoCompleteCustomSource.Clear();
           
            if (xmlStatus == false)
            {
                string test = filter;

                #region SQL
               
                StringBuilder tags = new StringBuilder("");
                
                try
                {
                    if (tagList.SelectedNode.Parent.Text != "")
                    {
                        tags.AppendFormat(tagList.SelectedNode.Parent.Text);
                    }
                }
                catch (Exception)
                {

                }
                compView.Items.Clear();
                globals conf = new globals();

                SqlConnection dbConnection2 = new SqlConnection(conf.connect);
                // Base query for the unfiltered case. The loop below completes the trailing "= "
                // once for each group the user is in.
                string query2 = "SELECT DISTINCT Machines.Description, Machines.Address FROM Machines INNER JOIN Security ON Security.MachineID = Machines.MachineID WHERE Security.ADGroup = ";

                StringBuilder bquery2 = new StringBuilder(query2);
                // With two groups the builder ends "... = @group0 OR Security.ADGroup = @group1 OR
                // Security.ADGroup = ". The trailing connector is trimmed further down.
                for (int groupIndex = 0; groupIndex < adGroups.Count; groupIndex++)
                {
                    bquery2.Append("@group" + groupIndex + " OR Security.ADGroup = ");
                }

                // Same shape as the query above, with the group chain opened inside a parenthesis
                // after the @tag condition.
                string query3 = "SELECT DISTINCT Machines.Description, Machines.Address FROM Machines INNER JOIN TagLink ON TagLink.MachineID = Machines.MachineID INNER JOIN Tags ON TagLink.Tag = Tags.TagID INNER JOIN Security ON Security.MachineID = Machines.MachineID WHERE Tags.Tag = @tag AND ( Security.ADGroup = ";

                StringBuilder bquery3 = new StringBuilder(query3);
                for (int groupIndex = 0; groupIndex < adGroups.Count; groupIndex++)
                {
                    bquery3.Append("@group" + groupIndex + " OR Security.ADGroup = ");
                }
                // " OR Security.ADGroup = " is 23 characters long, so removing the last 23 drops
                // the dangling connector. adGroups must hold at least one entry. With none, the
                // cut eats into the base text, ExecuteReader throws, and the catch below reports
                // it.
                int byeQuery2 = bquery2.Length - 23;
                bquery2.Remove(byeQuery2, 23);

                int byeQuery3 = bquery3.Length - 23;
                bquery3.Remove(byeQuery3, 23);
                // Closes the parenthesis so the OR chain stays scoped under the "Tags.Tag = @tag
                // AND" condition.
                bquery3.Append(" )");

                // Outside Details view, each call appends one blank header. changeView clears
                // Columns before adding Name and Address, so these headers never reach Details
                // view.
                if (compView.View != View.Details)
                {
                    ColumnHeader columnHeader = new ColumnHeader();
                    compView.Columns.Add(columnHeader);
                }
                try
                {
                    dbConnection2.Open();
                    // A null filter takes the all-machines query. Otherwise the tag query runs
                    // with @tag set to the filter.
                    if (test == null)
                    {
                        SqlCommand serTag = new SqlCommand(bquery2.ToString(), dbConnection2);
                        for (int groupIndex = 0; groupIndex < adGroups.Count; groupIndex++)
                        {
                            serTag.Parameters.AddWithValue("@group" + groupIndex, adGroups[groupIndex]);
                        }
                        SqlDataReader readTag = serTag.ExecuteReader();

                        while (readTag.Read())
                        {
                            // The counter advances twice per pass. With the two selected fields, 0
                            // becomes 1 inside the body and 2 after the loop step, so the body
                            // runs once per row.
                            int txtCount = 0;
                            for (; txtCount < readTag.FieldCount; txtCount++)
                            {
                                txtCount++;
                                string title = readTag.GetValue(0).ToString();
                                string subtext = readTag.GetValue(1).ToString();
                                addComputer(title, subtext);
                            }
                        }
                        readTag.Close();
                    }
                    if (test != null)
                    {
                        SqlCommand serTag = new SqlCommand(bquery3.ToString(), dbConnection2);
                        // The filter is the text of the selected tree node, and it must equal a
                        // Tags.Tag value exactly.
                        serTag.Parameters.AddWithValue("@tag", test);
                        for (int groupIndex = 0; groupIndex < adGroups.Count; groupIndex++)
                        {
                            serTag.Parameters.AddWithValue("@group" + groupIndex, adGroups[groupIndex]);
                        }
                        SqlDataReader readTag = serTag.ExecuteReader();

                        while (readTag.Read())
                        {
                            int i = 0;
                            for (; i < readTag.FieldCount; i++)
                            {
                                i++;
                                string title = readTag.GetValue(0).ToString();
                                string subtext = readTag.GetValue(1).ToString();
                                addComputer(title, subtext);
                            }
                        }
                        readTag.Close();
                    }
                }
                catch (Exception errBuild)
                {
                    MessageBox.Show("Error generating listview please check your database settings.\n" + errBuild);
                }
                finally
                {
                    dbConnection2.Close();
                }

            }
                #endregion

            if (xmlStatus == true)
            {
                #region XML

                compView.Items.Clear();

                globals conf = new globals();
                // Both readers wrap the same stream. Only reader is advanced; fs is closed at the
                // end.
                FileStream fs = new FileStream(conf.defaultBackup, FileMode.Open);

                XmlTextReader reader = new XmlTextReader(fs);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                XmlTextReader reader2 = new XmlTextReader(fs);
                reader2.WhitespaceHandling = WhitespaceHandling.None;
                // XML mode applies no tag filtering. Both branches list every machine node.
                // Unfiltered, the "name" attribute is the title; filtered, the "description"
                // attribute is.
                if (filter == null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            if (reader.Name == "machine")
                            {
                                string title = reader.GetAttribute("name");

                                string subtext = reader.GetAttribute("address");

                                addComputer(title, subtext);
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }

                if (filter != null)
                {
                    try
                    {
                        StringBuilder addTitle = new StringBuilder();
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.Name == "machine")
                                {
                                    string title = reader.GetAttribute("description");

                                    string subtext = reader.GetAttribute("address");
                                    addComputer(title, subtext);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Error reading data off of xml backup, make sure xml file exists and is accessible.\n" + e);
                    }
                    finally
                    {
                        reader2.Close();
                    }
                }
                fs.Close();

                #endregion
            }
        }

        #region Menu Actions

        /// <summary>
        /// Shows the about box modally.
        /// </summary>
        private void aboutBtn_Click(object sender, EventArgs e)
        {
            about showAbout = new about();
            showAbout.ShowDialog();

        }

        /// <summary>
        /// Opens the properties editor for the focused item's address, which is SubItems[1]. A
        /// focused item must exist.
        /// </summary>
        private void propBtn_Click(object sender, EventArgs e)
        {
            editItem edIt = new editItem(compView.FocusedItem.SubItems[1].Text);
            edIt.ShowDialog();

        }

        /// <summary>
        /// Opens the configuration dialog modally.
        /// </summary>
        private void confBtn_Click(object sender, EventArgs e)
        {
            Configure frm2 = new Configure();
            frm2.ShowDialog();
        }

        /// <summary>
        /// The confirmation shows the description, and getID matches a description or an address,
        /// so the description also finds the row. The list is not rebuilt here.
        /// </summary>
        private void delBtn_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Are you sure you want to delete\nthis computer from the list?\nSelected: " + compView.FocusedItem.Text, "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                string id = compView.FocusedItem.Text;
                remEntry(getID(id));
            }
        }

        /// <summary>
        /// The dialog is modal, so the unfiltered rebuild runs only after it closes and picks up
        /// any newly added machine.
        /// </summary>
        private void newConnectBtn_Click(object sender, EventArgs e)
        {
            newconnect newConnect = new newconnect();
            newConnect.ShowDialog();
            buildList(null);
        }

        /// <summary>
        /// Opened modeless but owned by this form, so WinForms keeps it above Form1 and closes it
        /// together with Form1.
        /// </summary>
        private void tagManager_Click(object sender, EventArgs e)
        {
            tagmanager tagMan1 = new tagmanager();
            AddOwnedForm(tagMan1);
            tagMan1.Show();
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editItem addProp = new editItem(compView.FocusedItem.SubItems[1].Text);
            addProp.ShowDialog();
        }

        /// <summary>
        /// Connects to the focused item using its address from SubItems[1].
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            loadVNC(compView.FocusedItem.SubItems[1].Text);
        }

        /// <summary>
        /// Same confirmation and delete path as delBtn_Click.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Are you sure you want to delete\nthis computer from the list?\nSelected: " + compView.FocusedItem.Text, "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                string id = compView.FocusedItem.Text;
                remEntry(getID(id));
            }
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            newconnect newConnect = new newconnect();
            newConnect.ShowDialog();
            buildList(null);
        }

        /// <summary>
        /// Opens the security editor modally.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            securityeditor secEditor = new securityeditor();
            secEditor.ShowDialog();
        }


        private void iconViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeView();
        }

        /// <summary>
        /// Switches the data source and rebuilds the list. Entering XML mode disables delete, new
        /// connection and the tag tree. Leaving XML mode reloads the tags and turns those controls
        /// back on.
        /// </summary>
        private void xmlBtn_Click(object sender, EventArgs e)
        {
            if (xmlStatus == false)
            {
                xmlStatus = true;
                buildList(null);
                xmlStatusLbl.Text = "Running With: XML";
                // Runs before the two buttons are disabled, so an admin's re-enable inside
                // disable_controls cannot switch them back on in XML mode.
                disable_controls();
                delBtn.Enabled = false;
                newConnectBtn.Enabled = false;

                tagList.Enabled = false;
            }
            else
            {
                xmlStatus = false;
                buildList(null);
                loadTags();
                xmlStatusLbl.Text = "Running With: SQL";
                delBtn.Enabled = true;
                tagList.Enabled = true;
                newConnectBtn.Enabled = true;

                // Runs last, so a non-admin loses the buttons that the three lines above just
                // enabled.
                disable_controls();

            }
        }

        private void servicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Launches the Services console aimed at the selected machine. At least one item must
            // be selected, because SelectedItems[0] is used.
            Process.Start("services.msc", "/computer=" + compView.SelectedItems[0].SubItems[1].Text + "");
        }

        #endregion

        private void adminShareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Builds a UNC path to the C$ share. For example, address pc01 gives \\pc01\C$.
            Process.Start("Explorer.exe", "\\\\" + compView.SelectedItems[0].SubItems[1].Text + "\\C$");
        }

        private void pingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // /k keeps the console window open after ping exits, so the output stays visible.
            Process.Start("cmd.exe", "/k ping.exe " + compView.SelectedItems[0].SubItems[1].Text + "");
        }

      

        private void textBox1_OnEnter(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                // The text is passed as-is as the viewer's arguments. The tooltip describes its
                // syntax, e.g. "host::5901 -password secret".
                Process.Start("vncviewer.exe", "" + textBox1.Text + "");
                textBox1.Text = "";
            }
        }

        /// <summary>
        /// SQL mode only. Replaces the selected node's children with the tags whose TagParentLink
        /// parent has the node's text. The node is expanded after each row.
        /// </summary>
        private void checkChild(TreeViewEventArgs e)
        {
            if (xmlStatus == false)
            {
                tagList.SelectedNode.Nodes.Clear();
                globals conf = new globals();
                SqlConnection dbConnection2 = new SqlConnection(conf.connect);
                string emTags = "SELECT Tags.Tag FROM TagParentLink INNER JOIN Tags ON Tags.TagID = TagParentLink.TagID INNER JOIN Tags AS Tags_1 ON Tags_1.TagID = TagParentLink.ParentID WHERE Tags_1.Tag = @parentTag ";
                SqlCommand serTag = new SqlCommand(emTags, dbConnection2);
                serTag.Parameters.AddWithValue("@parentTag", e.Node.Text);
                try
                {
                    dbConnection2.Open();
                    SqlDataReader readTag = serTag.ExecuteReader();
                    while (readTag.Read())
                    {
                        // The counter steps twice per pass, so with the one selected field the
                        // body runs once per row: 0 is below 1, then i becomes 1, then 2.
                        int i = 0;
                        for (; i < readTag.FieldCount; i++)
                        {
                            tagList.SelectedNode.Nodes.Add(readTag.GetValue(0).ToString());
                            i++;
                        }
                        e.Node.Expand();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error loading the child tags of " + e.Node.Text + ".\n" + ex.Message);
                }
                finally
                {
                    dbConnection2.Close();
                }
            }
        }

        private void tagList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A saved search is a search element of settings.xml named by its second attribute.
            XmlDocument settings = new XmlDocument();
            // Loaded on every selection so that searches saved since startup are recognized.
            settings.Load("settings.xml");
            foreach (XmlElement saved in settings.GetElementsByTagName("search"))
            {
                // Attribute 1 is the name and attribute 0 is the query, in the order
                // savSearchBtn_Click writes them. With duplicate names, the first match in
                // document order wins.
                if (saved.Attributes.Count > 1 && saved.Attributes[1].Value == e.Node.Text)
                {
                    search doSearch = new search();
                    // searchBuilder turns the stored search text and the user's groups into SQL
                    // text, which runAdvSearch then executes.
                    runAdvSearch(doSearch.searchBuilder(saved.Attributes[0].Value, adGroups).ToString());
                    // A saved search skips both the child-tag lookup and the tag filter.
                    return;
                }
            }
            // Child tags are loaded before the list is rebuilt with the node text as its tag
            // filter.
            checkChild(e);
            buildList(e.Node.Text);
        }

        /// <summary>
        /// Enter connects to the focused item. Escape runs the search builder with an empty term
        /// and replaces the list with its result.
        /// </summary>
        private void compView_OnEscape(object sender, KeyPressEventArgs e)
        {
            search doSearch = new search();

            if (e.KeyChar == (char)Keys.Enter)
            {
                loadVNC(compView.FocusedItem.SubItems[1].Text);
            }
            else if (e.KeyChar == (char)Keys.Escape)
            {
                string query = doSearch.searchBuilder("", adGroups).ToString();
                runAdvSearch(query);
            }
        }

        private void compView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Aborts and then joins the previous info thread, so at most one grabData thread is
            // alive when a new one starts.
            if (grabData != null)
            {
                if (grabData.IsAlive)
                {
                    grabData.Abort();
                    grabData.Join();
                }
            }
            try
            {
              
                // If no item has focus, the NullReferenceException raised here or below is dropped
                // by the empty catch, and no thread starts.
                systemInfo();
                computer = compView.FocusedItem.SubItems[1].Text;
                usernameLbl.Visible = false;
                phoneLbl.Visible = false;
                // Both events are cleared so the new WMIreader and ldap_lookup instances start
                // from the non-signalled state.
                m_EventStopThread.Reset();
                m_EventThreadStopped.Reset();
                computer = compView.FocusedItem.SubItems[1].Text;
                grabData = new Thread(getInfo);
                grabData.Start();           //Start Thread

            }
            catch (Exception)
            {
               
            }
        }

        private void compView_OnDoubleClick(object sender, EventArgs e)
        {
            loadVNC(compView.FocusedItem.SubItems[1].Text);
        }

        private void Form1_ResizeEnd(object sender, System.EventArgs e)
        {
            // Hiding the list and switching View away and back forces compView to re-lay out once
            // per resize. This takes the place of the ResizeRedraw turned off in the constructor.
            compView.Visible = false;
            if (compView.View == View.Details)
            {
                compView.View = View.Tile;
                compView.View = View.Details;
            }
            else
            {
                compView.View = View.Details;
                compView.View = View.Tile;
            }
            compView.Visible = true;
        }

        /// <summary>
        /// Wired through the NoDing delegate of srchBox. Only Enter with non-empty text runs a
        /// search.
        /// </summary>
        private void OnSearchBoxNoDing(System.Windows.Forms.Keys keyCode)
        {
            if (keyCode == Keys.Enter)
                if (srchBox.Text != "")
                {
                    compView.Items.Clear();
                    search doSearch = new search();
                    // Builds SQL text from the typed term and the user's groups, then replaces the
                    // list with the results.
                    string query = doSearch.searchBuilder(srchBox.Text, adGroups).ToString();
                    runAdvSearch(query);
                }
        }

        /// <summary>
        /// Quick-connect handler: on Enter, the box text becomes the vncviewer.exe arguments and
        /// the box is cleared.
        /// </summary>
        private void OnQuickConnectNoDing(System.Windows.Forms.Keys keyCode)
        {
            if (keyCode == Keys.Enter)
            {
                Process.Start("vncviewer.exe", "" + textBox1.Text + "");
                textBox1.Text = "";
            }
        }



        private void savSearchBtn_Click(object sender, EventArgs e)
        {
            if (srchBox.Text != "")
            {
                System.Random saveSearchRandom = new System.Random();
                // The name combines a fixed prefix with a non-negative random int, e.g. "Custom
                // Search1234". Repeats are possible; AfterSelect then runs the first matching
                // entry.
                string srchName = "Custom Search" + saveSearchRandom.Next();
                
                
                XmlDocument settings = new XmlDocument();
                try{
                    settings.Load("settings.xml");
                    XmlElement saved = settings.CreateElement("search");
                    // "query" is set before "name" so the attributes land at positions 0 and 1,
                    // which loadTags and tagList_AfterSelect read by index.
                    saved.SetAttribute("query", srchBox.Text);
                    saved.SetAttribute("name", srchName);
                    // settings.xml must already have a root element. The new search is appended
                    // directly under it.
                    settings.DocumentElement.AppendChild(saved);
                    settings.Save("settings.xml");
                    // Adds the tree node right away, so the search is usable without reloading the
                    // tags.
                    tagList.Nodes.Add(srchName);
                }
                catch(Exception er ){
                    MessageBox.Show("Error saving search:\n" + er.Message);
                }
               
            }

        }

       /// <summary>
       /// Reflows the left panel when the tag panel's expanded state changes. At designer size,
       /// Panel1 is 131 by 367. Expanding gives the tag panel 126 by 222, the tree 203 high, and
       /// the info panel its fixed 127 by 125 at y 227.
       /// </summary>
       private void tagListPanel_OnResize(object sender, ScrewTurn.DropDownPanelEventArgs e)
        {
            // If the panel was expanded
            int pWidth = splitContainer1.Panel1.Width;
            int pHeight = splitContainer1.Panel1.Height;
            if (e.PanelExpanded)
            {
                // Shrink the other panel
                infoPanel.SuspendLayout();
                sysInfo.SuspendLayout();
                infoPanel.Size = new Size(127, 125);
                sysInfo.Size = new Size(125, 106);
                // The 145 pixels held back cover the info panel's 125 pixels plus the gaps above
                // and below it.
                tagListPanel.Size = new Size(pWidth-5, pHeight - 145);
                tagList.Size = new Size(pWidth -5, tagListPanel.Height - 19);
                infoPanel.Location = new Point(3, tagListPanel.Height + 5);

                // Setup docking
                tagListPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
                infoPanel.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
                sysInfo.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);

                // Reset
                sysInfo.ResumeLayout(true);
                infoPanel.ResumeLayout(true);
                tagListPanel.ResumeLayout(true);
                tagList.ResumeLayout(true);
            }
            // If the panel was collapsed
            if (!e.PanelExpanded)
            {
                // Expand the other panel
                int panelTaglistHeight = tagListPanel.Height;
                infoPanel.SuspendLayout();
                sysInfo.SuspendLayout();
                tagListPanel.SuspendLayout();
                tagList.SuspendLayout();
                // The info panel takes the remaining height less 15. sysInfo is 21 pixels shorter
                // to leave room for its header. For example, a 20-high collapsed tag panel in a
                // 367-high Panel1 gives 332 and 311.
                infoPanel.Size = new Size(pWidth-5, pHeight - panelTaglistHeight - 15);
                sysInfo.Size = new Size(pWidth - 5, pHeight - panelTaglistHeight - 36);
                
                // Setup docking
                tagListPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
                infoPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left| AnchorStyles.Right));
                sysInfo.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left| AnchorStyles.Right));

                // Reset
                sysInfo.ResumeLayout(true);
                infoPanel.ResumeLayout(true);
                
            }
        }

        #region Get system info

        /// <summary>
        /// Asks local WMI to ping the address in computer. A StatusCode of 0 means a reply came
        /// back. status is cleared first, so a missing or failed reply leaves it false.
        /// </summary>
        private void isMachineAlive()
        {
            status = false;
            String SearchString = "SELECT StatusCode FROM Win32_PingStatus WHERE ADDRESS ='{0}'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher();
            searcher.Query = new ObjectQuery(string.Format(SearchString, computer));
            searcher.Scope = new ManagementScope(@"//localhost/root/cimv2");
            ManagementObjectCollection manageObject = searcher.Get();

            foreach (ManagementObject obj in manageObject)
            {
                if (Convert.ToInt32(obj.GetPropertyValue("StatusCode")) == 0)
                {
                    status = true;
                }
            }
        }
        /// <summary>
        /// Written by the ping thread and read by getInfo on the grabData thread.
        /// </summary>
        bool status = false;

        public delegate void DelegateAddString( string user, string @extension);
        public DelegateAddString m_DelegateAddString;

        /// <summary>
        /// Worker thread that runs getInfo for the current selection. compView_SelectedIndexChanged
        /// replaces it on each change.
        /// </summary>
        Thread grabData;

        /// <summary>
        /// false means the SQL database and true means the XML backup. xmlBtn_Click toggles it, and
        /// loadTags, buildList, checkChild and loadVNC branch on it.
        /// </summary>
        internal bool xmlStatus = false;
        Thread getStatus;
        Thread getUser;
        Thread getPhone;

        /// <summary>
        /// Runs on grabData, and only for admins. It pings the machine, then aborts any user or
        /// phone threads left over. If the machine answers, it runs WMIreader.remoteUser for about
        /// 750 ms and, given a user name, ldapsearch for about 250 ms. Both values go to AddString
        /// on the UI thread, and the focused item is marked online. Every exception is swallowed.
        /// </summary>
        private void getInfo()
        {
            if (isAdmin == true)
            {
                WMIreader GetUsername = new WMIreader(m_EventStopThread, m_EventThreadStopped, this);
                ldap_lookup GetPhone = new ldap_lookup(m_EventStopThread, m_EventThreadStopped, this);
                try
                {
                    getStatus = new Thread(isMachineAlive);
                    getStatus.Name = "CheckPCOnlineThread";
                    getStatus.Start();
                    // status is read after a fixed 250 ms, without joining the ping thread. A
                    // reply that arrives later counts as offline for this pass.
                    Thread.Sleep(250);
                    if (getUser != null)
                    {
                        if (getUser.IsAlive == true)
                        {

                            getUser.Abort();    //kill the thread off
                            Thread.Sleep(250);
                        }
                    }

                    if (getPhone != null)
                    {
                        if (getPhone.IsAlive == true)
                        {
                            getPhone.Abort(); //and if still running kill it
                        }
                    }


                    if (status == true)
                    {
                        GetUsername.computerName = computer;
                        getUser = new Thread(GetUsername.remoteUser);
                        getUser.Name = "GetUserThread";
                        getUser.Start();//Spawn Thread to resolve username
                        // Spins until the thread reports alive, so the 750 ms window is measured
                        // from when it is actually running.
                        do
                        {
                        } while (getUser.IsAlive != true);
                        Thread.Sleep(750);
                        getUser.Abort();//kill the thread off


                        if (GetUsername.userName != "")
                        {
                            getPhone = new Thread(GetPhone.ldapsearch);
                            getPhone.Name = "PhoneThread";
                            // The user name found by WMI becomes the LDAP search input.
                            GetPhone.user = GetUsername.userName;
                            getPhone.Start();//Spawn Thread to resolve phone extension
                            do
                            {
                            } while (getPhone.IsAlive != true);
                            Thread.Sleep(250);
                            getPhone.Abort();//kill the thread off
                        }

                        // The labels are shown only when both a user name and an extension were
                        // found.
                        if ((GetUsername.userName != "") && (GetPhone.extension != ""))
                        {

                            // Invoke blocks until AddString has run on the UI thread, which owns
                            // the status labels.
                            Invoke(m_DelegateAddString, GetUsername.userName, GetPhone.extension);

                        }
                        // Restores the online appearance of the focused item: tooltip, default
                        // text color and regular font.
                        Invoke((MethodInvoker)delegate
                        {
                            compView.FocusedItem.ToolTipText = "System Online";
                            compView.FocusedItem.ForeColor = SystemColors.WindowText;
                            compView.FocusedItem.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                        });

                        if (getUser != null)
                        {
                            if (getUser.IsAlive == true)
                            {
                                getUser.Abort();    //kill the thread off
                            }
                        }
                        if (getPhone != null)
                        {
                            if (getPhone.IsAlive == true)
                            {
                                getPhone.Abort(); //and if still running kill it
                            }
                        }
                    }

                }
                catch (Exception)
                {

                }
            }
        }


        /// <summary>
        /// Runs on the UI thread through m_DelegateAddString. It shows the user and extension in
        /// the status strip, then aborts and joins any lookup threads still running.
        /// </summary>
        private void AddString( string user, string @extension)
        {
            compView.SuspendLayout();
            phoneLbl.Text = extension;
            usernameLbl.Text = user;
            phoneLbl.Visible = true;
            usernameLbl.Visible = true;
            compView.ResumeLayout(false);
            if(getUser != null){
                if (getUser.IsAlive == true){
                    getUser.Abort();    //kill the thread off
                    getUser.Join();
                }
            }
            if(getPhone != null){
                if (getPhone.IsAlive == true){
                    getPhone.Abort(); //and if still running kill it
                    getPhone.Join();
                }
            }
        }

        /// <summary>
        /// Fills the sysInfo box from WMIData rows whose WMIName is 'Name' or 'UserName', one line
        /// each, for the focused machine's ID. The finally block writes the text even after an
        /// error, so the box shows whatever was read, possibly nothing.
        /// </summary>
        private void systemInfo()
        {
            globals conf = new globals();
            SqlConnection dbConnection2 = new SqlConnection(conf.connect);
            string getMachId = getID(compView.FocusedItem.SubItems[1].Text);

            string query = "SELECT Data FROM WMIData WHERE MachineID = @machineId AND ( WMIName = 'Name' OR WMIName = 'UserName' ) ";
            SqlCommand testTags = new SqlCommand(query, dbConnection2);
            // getID returns null on failure. The parameter then becomes an empty string, and the
            // query matches nothing.
            testTags.Parameters.AddWithValue("@machineId", getMachId ?? "");

            StringBuilder sb = new StringBuilder();
            try
            {
                dbConnection2.Open();
                SqlDataReader tagRead = testTags.ExecuteReader();
                while (tagRead.Read())
                {
                    // tagCount restarts at 0 for each row, so each row contributes its first field
                    // exactly once.
                    int tagCount = 0;
                    if (tagRead.FieldCount > tagCount)
                    {
                        sb.Append(tagRead.GetValue(0).ToString() + "\n");
                        tagCount++;
                    }

                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            finally
            {
                dbConnection2.Close();
                sysInfo.Text = sb.ToString();
            }
            #endregion
        }

        /// <summary>
        /// Adds one list row: the title as the item text with image index 0 (the "comp.ico" entry
        /// of iconList), and the address in gray as a subitem. The address is also added to the
        /// quick-connect autocomplete list.
        /// </summary>
        public void addComputer(string title, string subtext)
        {
            string[] itm = { title };
            // Create the items and subitems for each row in the list.
            ListViewItem rw1 = new ListViewItem(itm, 0);

            // This becomes SubItems[1]. The connect, properties, admin and info handlers all read
            // the address from there.
            ListViewItem.ListViewSubItem subtext2 = rw1.SubItems.Add(subtext);

            subtext2.ForeColor = Color.Gray;
            string adTitle = title + " " + subtext;

            compView.Items.Add(rw1);
            textBox1.AutoCompleteCustomSource.Add(subtext);
        }

        /// <summary>
        /// Runs SQL text as given and lists the first two columns, description then address,
        /// through addComputer. There is only a finally, so a database error reaches the event
        /// handler that called this method.
        /// </summary>
        private void runAdvSearch(string query)
        {
            textBox1.AutoCompleteCustomSource.Clear();
            compView.Items.Clear();
            globals conf = new globals();
            SqlConnection dbConnection2 = new SqlConnection(conf.connect);
            SqlCommand serTag = new SqlCommand(query, dbConnection2);
            try
            {
                dbConnection2.Open();
                SqlDataReader readTag = serTag.ExecuteReader();
                while (readTag.Read())
                {
                    string title = readTag.GetValue(0).ToString();
                    string subtext = readTag.GetValue(1).ToString();
                    addComputer(title, subtext);
                }

            }
            finally
            {
                dbConnection2.Close();
            }
        }

        /// <summary>
        /// Launches vncviewer.exe for an address. In SQL mode it uses the first Commands row for
        /// that address, building "address::port", then " -password p" if a password is set, then
        /// the extra commands. For example, pc01, port 5900, no password and commands x give
        /// "pc01::5900 x". XML mode always uses port 5900.
        /// </summary>
        private void loadVNC(string item)
        {
            #region SQL
            if (xmlStatus == false)
            {
                string id = item;
                globals conf = new globals();
                SqlConnection dbConnection2 = new SqlConnection(conf.connect);
                string querySQL = "SELECT DISTINCT Commands.Password, Commands.Port, Commands.Commands, Machines.Address FROM Commands INNER JOIN Machines ON Machines.MachineID = Commands.MachineID WHERE Machines.Address = @address ";
                SqlCommand queryAdv3 = new SqlCommand(querySQL, dbConnection2);
                queryAdv3.Parameters.AddWithValue("@address", id ?? "");
                try
                {
                    dbConnection2.Open();
                    SqlDataReader readerAdv3 = queryAdv3.ExecuteReader();
                    // The result of Read is not checked. If no row matches, GetValue throws, and
                    // the catch below shows its message.
                    readerAdv3.Read();

                    string pass = readerAdv3.GetValue(0).ToString();
                    string port = readerAdv3.GetValue(1).ToString();
                    string commands = readerAdv3.GetValue(2).ToString();
                    string ename = readerAdv3.GetValue(3).ToString();


                    readerAdv3.Close();

                    if (commands == "")
                    {
                        if (pass == "")
                        {
                            Process.Start("vncviewer.exe", "" + ename + "::" + port + "");
                        }
                        else
                        {
                            Process.Start("vncviewer.exe", "" + ename + "::" + port + " -password " + pass + ""); //connect
                        }
                    }
                    else
                    {
                        if (pass == "")
                        {
                            Process.Start("vncviewer.exe", "" + ename + "::" + port + " " + commands + "");//connect
                        }
                        else
                        {
                            Process.Start("vncviewer.exe", "" + ename + "::" + port + "" + " -password " + pass + " " + commands + ""); //connect
                        }
                    }
                }
               
                catch (Exception error)
                {
                    MessageBox.Show("Error getting machine information check machine properties to make sure it's input in the database properly.\n" + error + "");
                }
                finally
                {
                    dbConnection2.Close();
                }

            }
            #endregion

            if (xmlStatus == true)
            {
                Process.Start("vncviewer.exe", "" + item + "::5900");
            }
        }

        /// <summary>
        /// Fills adGroups with the stored ADGroup values whose groups the current user belongs to.
        /// "##" is turned into "#" only for the IsInRole check. The stored form is kept so later
        /// queries match Security.ADGroup exactly. For example, A##B is checked as DOMAIN\A#B and
        /// stored as A##B.
        /// </summary>
        internal void getGroups()
        {
            globals conf = new globals();
            SqlConnection dbConnection2 = new SqlConnection(conf.connect);
            string query2 = string.Format("SELECT DISTINCT ADGroup FROM Security Group BY ADGroup ");
            SqlCommand testTags = new SqlCommand(query2, dbConnection2);
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            try
            {
                dbConnection2.Open();
                SqlDataReader tagRead = testTags.ExecuteReader();
                while (tagRead.Read())
                {

                    // Only one column is selected, so each row is checked once.
                    for (int i = 0; i < tagRead.FieldCount; i++)
                    {
                        string DBGroup = tagRead.GetValue(0).ToString();
                        string DBGroup2 = DBGroup.Replace("##", "#");
                        bool gotGroup = principal.IsInRole(domainName + "\\" + DBGroup2);
                        if (gotGroup == true)
                        {
                            adGroups.Add("" + DBGroup + "");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error grabbing security groups of current user: " + ex);
            }
            finally
            {
                dbConnection2.Close();

            }
        }
        /// <summary>
        /// Returns the first MachineID, as a string, whose Description or Address equals item. If
        /// no row matches or the query fails, it shows a message and returns null. The finally
        /// block closes the connection before the value is returned.
        /// </summary>
        internal string getID(string item)
        {
            globals conf = new globals();
            SqlConnection dbConnection2 = new SqlConnection(conf.connect);
            SqlCommand getID = new SqlCommand("SELECT MachineID FROM " + "Machines" + " WHERE Description = @item OR Address = @item ", dbConnection2);
            getID.Parameters.AddWithValue("@item", item ?? "");

            try
            {
                dbConnection2.Open();
                SqlDataReader txtRead = getID.ExecuteReader();
                // When no row matches, GetValue throws InvalidOperationException, which leads to
                // the message and the null return.
                txtRead.Read();
                string tagIDrow = txtRead.GetValue(0).ToString();

                return tagIDrow;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error getting ID for machine " + item + " : " + ex + "");
            }
            finally
            {
                dbConnection2.Close();
            }
            return null;
        }

        private void remEntry(string ID)
        {
            globals conf = new globals();
            SqlConnection dbConnection2 = new SqlConnection(conf.connect);
            SqlCommand delMachine = new SqlCommand("DELETE FROM Machines WHERE MachineID = @id DELETE FROM Security WHERE MachineID = @id DELETE FROM Commands WHERE MachineID = @id ", dbConnection2);
            delMachine.Parameters.AddWithValue("@id", ID ?? "");

            try
            {
                dbConnection2.Open();
                delMachine.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error deleting computer with ID of " + ID + ". You can try again or manually remove from database.\n" + ex);
            }
            finally
            {
                dbConnection2.Close();
            }
        }

        /// <summary>
        /// Switches between Tile and Details view. Entering Details rebuilds the two columns from
        /// scratch. Width -2 asks WinForms to size each column to its header, and the columns are
        /// then resized again to fit their content.
        /// </summary>
        private void changeView()
        {
            if (compView.View != View.Details)
            {
                compView.View = View.Details;
                compView.Columns.Clear();
                compView.Columns.Add("Name", -2, HorizontalAlignment.Left);
                compView.Columns.Add("Address", -2, HorizontalAlignment.Right);
                compView.AllowColumnReorder = true;
                compView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                compView.FullRowSelect = true;
            }
            else
            {
                compView.View = View.Tile;
                compView.FullRowSelect = false;
            }
        }

        /// <summary>
        /// Each column click flips the sort order between ascending and descending, whichever
        /// column was clicked. ListView sorts by item text.
        /// </summary>
        private void sort(object sender, ColumnClickEventArgs e)
        {
            if (compView.Sorting == System.Windows.Forms.SortOrder.Descending)
            {
                compView.Sorting = System.Windows.Forms.SortOrder.Ascending;
                compView.Refresh();
                // For an empty list this is -1, and the guard skips RedrawItems, which would
                // reject that range.
                int items = compView.Items.Count - 1;
                if (items >= 0)
                    compView.RedrawItems(0, items, false);
            }
            else
            {
                compView.Sorting = System.Windows.Forms.SortOrder.Descending;
                compView.Refresh();
                int items = compView.Items.Count - 1;
                if (items >= 0)
                    compView.RedrawItems(0, items, false);
            }

        }

        /// <summary>
        /// Enables the admin controls if the user is in DOMAIN\Administrators or DOMAIN\Domain
        /// Admins, and disables them otherwise. isAdmin makes a match permanent for the loop. A
        /// user only in Administrators is enabled on the first pass and not disabled on the second.
        /// A user only in Domain Admins is disabled first, then enabled.
        /// </summary>
        private void disable_controls()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            string[] adGroup = new string[] { "Administrators", "Domain Admins" };
            foreach (string Group in adGroup)
            {
                bool adminRole = principal.IsInRole(domainName + "\\" + Group);


                if (adminRole == true)
                {
                    confBtn.Enabled = true;
                    newConnectBtn.Enabled = true;
                    delBtn.Enabled = true;
                    textBox1.Enabled = true;
                    propBtn.Enabled = true;
                    tagMenu.Enabled = true;
                    listviewMenu.Enabled = true;
                    
                    isAdmin = true;
                }
                // Disables only when this group fails and no earlier check succeeded, so a later
                // non-matching group cannot undo an earlier match.
                if(adminRole == false && isAdmin == false)
                {
                    confBtn.Enabled = false;
                    newConnectBtn.Enabled = false;
                    delBtn.Enabled = false;
                    textBox1.Enabled = false;
                    propBtn.Enabled = false;
                    tagMenu.Enabled = false;
                    listviewMenu.Enabled = false;
                   
                }
                
            }
        }
    }
}
