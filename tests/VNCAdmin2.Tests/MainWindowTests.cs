/*
 * Exercises the main window end to end against the seeded catalog: listing by group and tag,
 * search, launching the viewer and admin tools, adding, editing and deleting computers, tag
 * management, XML mode, view switching, panel layout and the about box. External programs are
 * replaced by logging scripts on PATH through StandIns, and lists are compared as sorted
 * "name|address" strings through Items, so display order never matters except in the sort test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScrewTurn;
using VNCAdmin2._;
using Xunit;

namespace VNCAdmin2.Tests
{
    public class MainWindowTests : ProgramTest
    {
        /// <summary>
        /// Machines 1 to 3 are seeded into VNC Users; machine 4, in Other Group only, never appears
        /// in this list.
        /// </summary>
        static readonly List<string> all = new List<string> { "database|127.0.0.3", "web prod server|127.0.0.1", "web test server|127.0.0.2" };

        [Fact]
        public void StartListsTheComputersOfTheUsersGroupsAndTheTopTags()
        {
            Form1 main = OpenMain();
            Assert.Equal(all, Items(main));
            // Only Servers shows at the top level; prod, its child through TagParentLink, appears
            // only once Servers is selected.
            Assert.Equal(new[] { "Servers" }, main.tagList.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.StartsWith("VNC Admin Console - Version ", main.Text);
            Assert.Empty(Messages);
        }

        [Fact]
        public void SelectingATagShowsItsChildrenAndItsComputers()
        {
            // Machine 2 now has a second group row, yet the list must still show it once.
            Sql("INSERT INTO Security VALUES (2, 'Domain Admins')");
            Form1 main = OpenMain();
            main.tagList.SelectedNode = main.tagList.Nodes[0];
            Assert.Equal(new[] { "prod" }, main.tagList.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(all, Items(main));
            // Only machine 1 is linked to tag 2, so selecting prod narrows the list to it.
            main.tagList.SelectedNode = main.tagList.Nodes[0].Nodes[0];
            Assert.Equal(new[] { "web prod server|127.0.0.1" }, Items(main));
        }

        [Fact]
        public void SearchNarrowsTheListAndEscapeShowsAllAgain()
        {
            Form1 main = OpenMain();
            NoDingTextBox srchBox = (NoDingTextBox)Field(main, "srchBox");
            // Machine 2 matches "web" but is dropped by "-test"; machine 4 matches "web" but is
            // outside the user's groups, leaving machine 1.
            srchBox.Text = "web -test +prod";
            srchBox.NoDing(Keys.Enter);
            Assert.Equal(new[] { "web prod server|127.0.0.1" }, Items(main));
            // Escape on the list restores the unfiltered list.
            Call(main, "compView_OnEscape", null, new KeyPressEventArgs((char)Keys.Escape));
            Assert.Equal(all, Items(main));
        }

        [Fact]
        public void SearchRulesMatchWordsDropMinusWordsAndKeepToTheGroups()
        {
            // Adds machine 5, tagged prod and in VNC Users but without "web", and tags machine 4
            // with Servers; neither may enter the results.
            Sql("INSERT INTO TagLink VALUES (4, 1) INSERT INTO Machines VALUES (5, 'db2', 'backup', '127.0.0.5') INSERT INTO Security VALUES (5, 'VNC Users') INSERT INTO TagLink VALUES (5, 2)");
            System.Collections.ArrayList groups = new System.Collections.ArrayList { "VNC Users" };
            // searchBuilder returns SQL that must still accept an appended ORDER BY; only VNC
            // Users is passed as the group list.
            Assert.Equal(new[] { "web prod server|127.0.0.1" }, Rows(new search().searchBuilder("web -test +prod", groups) + " ORDER BY Address"));
            Assert.Equal(new[] { "web prod server|127.0.0.1" }, Rows(new search().searchBuilder("web +prod", groups) + " ORDER BY Address"));
        }

        [Fact]
        public void DoubleClickAndQuickConnectStartTheViewer()
        {
            // A logging vncviewer.exe sits first on PATH for the block, and is removed again on
            // dispose.
            using (StandIns viewer = new StandIns("vncviewer.exe"))
            {
                Form1 main = OpenMain();
                Focus(main, "127.0.0.1");
                // Machine 1's Commands row supplies port 5900 and password "secret" for the
                // command line.
                Call(main, "compView_OnDoubleClick", null, EventArgs.Empty);
                NoDingTextBox quick = (NoDingTextBox)Field(main, "textBox1");
                // Quick connect passes the typed text as the arguments and must clear the box
                // afterwards.
                quick.Text = "127.0.0.9::5901 -password pw";
                quick.NoDing(Keys.Enter);
                Assert.Equal(new[] { "vncviewer.exe 127.0.0.1::5900 -password secret", "vncviewer.exe 127.0.0.9::5901 -password pw" }, viewer.Calls(2));
                Assert.Equal("", quick.Text);
            }
        }

        [Fact]
        public void AdminItemsStartPingTheAdminShareAndServicesOnTheComputer()
        {
            using (StandIns programs = new StandIns("cmd.exe", "Explorer.exe", "services.msc"))
            {
                Form1 main = OpenMain();
                ListView compView = (ListView)Field(main, "compView");
                compView.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "127.0.0.1").Selected = true;
                // The first context menu item holds the admin entries; clicking each in turn
                // should start ping, the admin share and services for the selected address.
                ToolStripMenuItem admin = (ToolStripMenuItem)((ContextMenuStrip)compView.ContextMenuStrip).Items[0];
                foreach (ToolStripItem item in admin.DropDownItems)
                    item.PerformClick();
                List<string> calls = programs.Calls(3);
                Assert.Equal("cmd.exe /k ping.exe 127.0.0.1", calls[0]);
                // Mono splits the arguments as a POSIX shell does, so the share's backslashes may not arrive.
                Assert.Matches(@"^Explorer\.exe \\?\\127\.0\.0\.1\\?C\$$", calls[1]);
                Assert.Equal("services.msc /computer=127.0.0.1", calls[2]);
            }
        }

        [Fact]
        public void NewConnectionAddsTheComputerWithItsGroupAndTags()
        {
            Form1 main = OpenMain();
            Dialogs.Enqueue(dialog =>
            {
                Type(dialog, "nameText", "pc9");
                Type(dialog, "ipText", "127.0.0.9");
                Type(dialog, "descText", "new pc");
                Type(dialog, "passText", "pw");
                Type(dialog, "cmdText", "-viewonly");
                CheckedListBox tags = (CheckedListBox)Field(dialog, "tagList");
                // Ticking prod must produce a TagLink row with tag 2.
                tags.SetItemChecked(tags.Items.IndexOf("prod"), true);
                Click(dialog, "saveBtn");
            });
            Click(main, "newConnectBtn");
            // The new machine takes ID 5, the next after the four seeded ones, and its Commands
            // row gets the default port 5900.
            Assert.Equal(new[] { "5|pc9|new pc|127.0.0.9" }, Rows("SELECT * FROM Machines WHERE MachineID = 5"));
            Assert.Equal(new[] { "pw|5900|-viewonly|5" }, Rows("SELECT * FROM Commands WHERE MachineID = 5"));
            Assert.Equal(new[] { "VNC Users" }, Rows("SELECT ADGroup FROM Security WHERE MachineID = 5"));
            Assert.Equal(new[] { "2" }, Rows("SELECT Tag FROM TagLink WHERE MachineID = 5"));
            Assert.Contains("new pc|127.0.0.9", Items(main));
        }

        [Fact]
        public void DeleteRemovesTheComputerAfterConfirming()
        {
            Form1 main = OpenMain();
            Focus(main, "127.0.0.3");
            // The confirmation box must name the machine; Answer defaults to Yes, so the delete
            // goes ahead and clears its Security rows too.
            Click(main, "delBtn");
            Assert.Contains("Selected: database", Messages.Single());
            Assert.Empty(Rows("SELECT * FROM Machines WHERE MachineID = 3"));
            Assert.Empty(Rows("SELECT * FROM Security WHERE MachineID = 3"));
        }

        [Fact]
        public void PropertiesUpdateTheComputer()
        {
            Form1 main = OpenMain();
            Focus(main, "127.0.0.1");
            Dialogs.Enqueue(dialog =>
            {
                // The dialog must load the stored name and password before anything is changed.
                Assert.Equal("web1", ((Control)Field(dialog, "nameText")).Text);
                Assert.Equal("secret", ((Control)Field(dialog, "passText")).Text);
                Type(dialog, "descText", "renamed");
                Type(dialog, "portText", "5901");
                CheckedListBox tags = (CheckedListBox)Field(dialog, "tagList");
                // Unticking prod leaves machine 1 with only tag 1.
                tags.SetItemChecked(tags.Items.IndexOf("prod"), false);
                Click(dialog, "updateBtn");
                dialog.Close();
            });
            Click(main, "propBtn");
            Assert.Equal(new[] { "Updated successfully." }, Messages);
            Assert.Equal(new[] { "web1|renamed|127.0.0.1" }, Rows("SELECT Name, Description, Address FROM Machines WHERE MachineID = 1"));
            Assert.Equal(new[] { "5901" }, Rows("SELECT Port FROM Commands WHERE MachineID = 1"));
            Assert.Equal(new[] { "1" }, Rows("SELECT Tag FROM TagLink WHERE MachineID = 1"));

            // Machine 4 is opened by address without the main window; the first update succeeds as
            // Messages[1], the second reports an error as Messages[2], and the row keeps the new
            // address.
            editItem untagged = new editItem("127.0.0.4");
            untagged.Show();
            Assert.Equal("hidden", ((Control)Field(untagged, "nameText")).Text);
            Type(untagged, "ipText", "127.0.0.14");
            Click(untagged, "updateBtn");
            Click(untagged, "updateBtn");
            Assert.Equal(new[] { "hidden|web hidden|127.0.0.14" }, Rows("SELECT Name, Description, Address FROM Machines WHERE MachineID = 4"));
            Assert.Equal("Updated successfully.", Messages[1]);
            Assert.StartsWith("Error updating record.", Messages[2]);
        }

        [Fact]
        public void TagManagerCreatesRenamesAndDeletesATag()
        {
            Form1 main = OpenMain();
            Click(main, "tagManMenu");
            // The tag manager opens as a modeless owned form, so it is driven directly rather than
            // through Dialogs.
            tagmanager manager = (tagmanager)main.OwnedForms.Single();
            ListBox tags = (ListBox)Field(manager, "tagList");
            CheckedListBox parents = (CheckedListBox)Field(manager, "parentBox");
            Type(manager, "textBox1", "web");
            parents.SetItemChecked(parents.FindStringExact("Servers"), true);
            Assert.Equal(new[] { "Servers" }, manager.checkedItems.Cast<string>());
            Click(manager, "saveBtn");
            // The new tag takes ID 3 and is stored with Parent true and one TagParentLink row to
            // Servers.
            Assert.Equal(new[] { "3|web|True" }, Rows("SELECT TagID, Tag, Parent FROM Tags WHERE TagID = 3"));
            Assert.Equal(new[] { "1" }, Rows("SELECT ParentID FROM TagParentLink WHERE TagID = 3"));
            // Saving clears the checked parents; selecting the tag again reloads them from
            // TagParentLink.
            Assert.Empty(manager.checkedItems);

            tags.SelectedIndex = tags.FindStringExact("web");
            Assert.Equal(new[] { "Servers" }, manager.checkedItems.Cast<string>());
            Type(manager, "textBox1", "webs");
            Click(manager, "updateBtn");
            Assert.Equal(new[] { "webs" }, Rows("SELECT Tag FROM Tags WHERE TagID = 3"));

            tags.SelectedIndex = tags.FindStringExact("webs");
            Click(manager, "delTag");
            Assert.Empty(Rows("SELECT * FROM Tags WHERE TagID = 3"));
            Assert.Empty(Rows("SELECT * FROM TagParentLink WHERE TagID = 3"));
            // Create, rename and delete must all pass without any message starting with "Error".
            Assert.DoesNotContain(Messages, m => m.StartsWith("Error"));
        }

        [Fact]
        public void XmlModeListsTheBackupAndBackAgain()
        {
            Form1 main = OpenMain();
            // XML mode lists the single backup entry and disables the tag tree; a second click
            // restores SQL mode and the full list.
            Click(main, "xmlBtn");
            Assert.Equal(new[] { "Local machine|localhost" }, Items(main));
            Assert.False(main.tagList.Enabled);
            Assert.Equal("Running With: XML", ((ToolStripItem)Field(main, "xmlStatusLbl")).Text);
            Click(main, "xmlBtn");
            Assert.True(main.tagList.Enabled);
            Assert.Equal("Running With: SQL", ((ToolStripItem)Field(main, "xmlStatusLbl")).Text);
            Assert.Equal(all, Items(main));
        }

        [Fact]
        public void ChangeViewSwitchesBetweenDetailsAndTiles()
        {
            Form1 main = OpenMain();
            ListView compView = (ListView)Field(main, "compView");
            // The menu item toggles the view: first click to Details with two columns, second back
            // to Tile.
            Click(main, "iconViewToolStripMenuItem");
            Assert.Equal(View.Details, compView.View);
            Assert.Equal(new[] { "Name", "Address" }, compView.Columns.Cast<ColumnHeader>().Select(c => c.Text));
            // Repeated clicks on column 0 alternate descending and ascending; sorting the emptied
            // list must not throw.
            Call(main, "sort", null, new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "web test server", "web prod server", "database" }, compView.Items.Cast<ListViewItem>().Select(i => i.Text));
            Call(main, "sort", null, new ColumnClickEventArgs(0));
            Assert.Equal("database", compView.Items[0].Text);
            compView.Items.Clear();
            Call(main, "sort", null, new ColumnClickEventArgs(0));
            Click(main, "iconViewToolStripMenuItem");
            Assert.Equal(View.Tile, compView.View);
        }

        [Fact]
        public void CollapsingTheTagPanelGivesTheInfoPanelItsRoom()
        {
            Form1 main = OpenMain();
            DropDownPanel tagListPanel = (DropDownPanel)Field(main, "tagListPanel");
            DropDownPanel infoPanel = (DropDownPanel)Field(main, "infoPanel");
            // Collapsed, the tag panel shrinks to its header and the info panel takes the room
            // directly below; expanding returns the info panel to 125.
            tagListPanel.Expanded = false;
            Assert.Equal(tagListPanel.HeaderHeight, tagListPanel.Height);
            Assert.True(infoPanel.Height > 200);
            Assert.InRange(infoPanel.Top - tagListPanel.Bottom, 0, 10);
            tagListPanel.Expanded = true;
            Assert.Equal(125, infoPanel.Height);
            Assert.True(tagListPanel.Height > 200);
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            Form1 main = OpenMain();
            string shown = null;
            Dialogs.Enqueue(dialog => { shown = ((Control)Field(dialog, "nameLbl")).Text; Click(dialog, "okBtn"); });
            Click(main, "aboutBtn");
            // The label holds two lines, the name and "Version" followed by the assembly version.
            Assert.Equal("VNC Admin Console\nVersion " + new about().AssemblyVersion, shown);
        }
    }
}
