/*
 * These UI tests drive Form1 and its owned tagmanager form through ProgramTest helpers. Each test
 * changes the database, settings.xml or /etc/group, acts on named controls, then checks viewer
 * command lines, table rows, control state or list items. The group-membership test puts
 * /etc/group back in a finally block so that later tests see the file unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using VNCAdmin2._;
using Xunit;

namespace VNCAdmin2.Tests
{
    public class SlipTests : ProgramTest
    {
        [Fact]
        public void ConnectFromTheMenuAndAComputerWithCommandsGetTheRightViewerArguments()
        {
            using (StandIns viewer = new StandIns("vncviewer.exe"))
            {
                Form1 main = OpenMain();
                Focus(main, "127.0.0.1");
                Click(main, "connectToolStripMenuItem");
                Assert.Equal(new[] { "vncviewer.exe 127.0.0.1::5900 -password secret" }, viewer.Calls(1));
                // With the password cleared, the expected line drops -password and carries the
                // stored -viewonly text instead.
                Sql("UPDATE Commands SET Password = '', Commands = '-viewonly' WHERE MachineID = 1");
                Call(main, "compView_OnDoubleClick", null, EventArgs.Empty);
                // The expected list keeps the first call, so viewer.Calls returns every line
                // recorded so far.
                Assert.Equal(new[] { "vncviewer.exe 127.0.0.1::5900 -password secret", "vncviewer.exe 127.0.0.1::5900 -viewonly" }, viewer.Calls(2));
                // The values appear below as port 5901 and password other for the second computer.
                Sql("INSERT INTO Commands VALUES ('other', 5901, '', 2)");
                Focus(main, "127.0.0.2");
                Click(main, "connectToolStripMenuItem");
                Assert.Contains("vncviewer.exe 127.0.0.2::5901 -password other", viewer.Calls(3));
                Assert.Empty(Messages);
            }
        }

        [Fact]
        public void AMemberOfAdministratorsAloneGetsTheAdminControls()
        {
            string groups = File.ReadAllText("/etc/group");
            string admins = Environment.UserDomainName + "\\Domain Admins:";
            try
            {
                // Drops any Domain Admins line and adds an Administrators line for the current
                // user, so admin rights can come only from Administrators.
                File.WriteAllText("/etc/group", string.Join("\n", groups.Split('\n').Where(l => !l.StartsWith(admins)))
                    + Environment.UserDomainName + "\\Administrators:x:60999:" + Environment.UserName + "\n");
                Form1 main = OpenMain();
                Assert.True(main.isAdmin);
                foreach (string control in new[] { "confBtn", "newConnectBtn", "delBtn", "propBtn" })
                    Assert.True(((ToolStripItem)Field(main, control)).Enabled, control);
                Assert.True(((Control)Field(main, "textBox1")).Enabled);
            }
            finally
            {
                // Restores the original file even when an assertion fails.
                File.WriteAllText("/etc/group", groups);
            }
        }

        [Fact]
        public void TheFirstTagOfAnEmptyDatabaseGetsTagIDOne()
        {
            Sql("DELETE FROM Tags");
            Form1 main = OpenMain();
            Click(main, "tagManMenu");
            tagmanager manager = (tagmanager)main.OwnedForms.Single();
            Type(manager, "textBox1", "first");
            Click(manager, "saveBtn");
            // The row "1|first|False" shows that numbering starts at 1 when the table is empty.
            Assert.Equal(new[] { "1|first|False" }, Rows("SELECT * FROM Tags"));
            Assert.Single(Messages);
        }

        [Fact]
        public void SaveSearchKeepsTheSearchInSettingsAndTheTreeWhereSelectingRunsIt()
        {
            Form1 main = OpenMain();
            ((Control)Field(main, "srchBox")).Text = "web -test";
            Click(main, "savSearchBtn");
            XmlDocument settings = new XmlDocument();
            settings.Load("settings.xml");
            XmlElement saved = (XmlElement)settings.GetElementsByTagName("search")[0];
            Assert.Equal("web -test", saved.Attributes[0].Value);
            // The name is built as Custom Search followed by digits.
            Assert.Matches("^Custom Search[0-9]+$", saved.Attributes[1].Value);
            TreeNode node = main.tagList.Nodes.Cast<TreeNode>().Single(n => n.Text == saved.Attributes[1].Value);
            main.tagList.SelectedNode = node;
            Assert.Equal(new[] { "web prod server|127.0.0.1" }, Items(main));
            // Rebuilding the tree from settings must bring back the saved search node.
            main.loadTags();
            Assert.Contains(main.tagList.Nodes.Cast<TreeNode>(), n => n.Text == saved.Attributes[1].Value);
        }
    }
}
