using System;
using System.Linq;
using System.Windows.Forms;
using VNCAdmin2._;
using Xunit;

namespace VNCAdmin2.Tests
{
    public class MachineInfoTests : ProgramTest
    {
        /// <summary>
        /// Domain and user joined by a backslash, the form the tests expect in UserName and in the
        /// user label.
        /// </summary>
        static readonly string user = Environment.UserDomainName + "\\" + Environment.UserName;

        [Fact]
        public void SqlWmiFillsWmiDataThatGetInfoAndTheInfoPanelShow()
        {
            Form1 main = OpenMain();
            Focus(main, "127.0.0.1");
            string info = null;
            Dialogs.Enqueue(dialog =>
            {
                // The update fills WMIData first; infoBtn then renders it as "Name : value" lines
                // ending in "\n".
                Click(dialog, "updateWMIdbBTN");
                Click(dialog, "infoBtn");
                info = ((Control)Field(dialog, "wmiProperties")).Text;
                dialog.Close();
            });
            Click(main, "propBtn");
            Assert.Equal(new[] { "Win32_ComputerSystem", "Win32_OperatingSystem", "Win32_Processor" }, Rows("SELECT DISTINCT Type FROM WMIData WHERE MachineID = 1 ORDER BY Type"));
            Assert.Contains("Name : " + Environment.MachineName + "\n", info);
            Assert.Contains("UserName : " + user + "\n", info);
            // systemInfo fills the sysInfo panel with machine name, user and processor; they are
            // compared sorted, so line order does not matter.
            Call(main, "systemInfo");
            string processor = Rows("SELECT Data FROM WMIData WHERE MachineID = 1 AND Type = 'Win32_Processor' AND WMIName = 'Name'").Single();
            Assert.Equal(new[] { Environment.MachineName, user, processor }.OrderBy(s => s), ((Control)Field(main, "sysInfo")).Text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(s => s));
        }

        [Fact]
        public void AComputerThatDoesNotAnswerGetsNoWmiData()
        {
            // A name under .invalid never resolves, so the lookup must fail within ten seconds and
            // leave WMIData empty.
            Sql("UPDATE Machines SET Address = 'nosuchhost.invalid' WHERE MachineID = 1");
            editItem edit = new editItem("nosuchhost.invalid");
            edit.Show();
            System.Diagnostics.Stopwatch lookup = System.Diagnostics.Stopwatch.StartNew();
            Click(edit, "updateWMIdbBTN");
            Assert.InRange(lookup.ElapsedMilliseconds, 0, 10000);
            Assert.Equal("WMI Lookup Complete", ((Control)Field(edit, "wmiProgress")).Text);
            Assert.Empty(Rows("SELECT * FROM WMIData"));
        }

        [Fact]
        public void SelectingThisComputerShowsItOnlineWithItsUserAndPhone()
        {
            Sql("UPDATE Machines SET Address = 'nosuchhost.invalid' WHERE MachineID = 3");
            Form1 main = OpenMain();
            ListView compView = (ListView)Field(main, "compView");
            ListViewItem item = compView.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "127.0.0.1");
            ToolStripItem userLbl = (ToolStripItem)Field(main, "usernameLbl");
            // Makes any direct control update from a background thread throw, so the labels can
            // only pass if they are set through the UI thread.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                item.Focused = true;
                item.Selected = true;
                // WaitFor pumps messages, letting marshalled updates from the background thread
                // run.
                Assert.True(WaitFor(() => userLbl.Visible));
                Assert.True(WaitFor(() => item.ToolTipText == "System Online"));
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }
            Assert.Equal(user, userLbl.Text);
            Assert.Equal("4321", ((ToolStripItem)Field(main, "phoneLbl")).Text);

            // Machine 3 was given an unresolvable address; once the grabData thread ends, its
            // tooltip must still be empty.
            ListViewItem offline = compView.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "nosuchhost.invalid");
            offline.Focused = true;
            offline.Selected = true;
            Assert.True(WaitFor(() => !((System.Threading.Thread)Field(main, "grabData")).IsAlive));
            Assert.Equal("", offline.ToolTipText);
        }

        [Fact]
        public void AUserWithoutADirectoryEntryHasNoExtension()
        {
            // Built with nulls and run on a user name that has no directory entry; the extension
            // comes back as an empty string.
            ldap_lookup lookup = new ldap_lookup(null, null, null);
            lookup.user = Environment.UserDomainName + "\\nobody";
            lookup.ldapsearch();
            Assert.Equal("", lookup.extension);
        }
    }
}
