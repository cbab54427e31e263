/*
 * Drives the security, group, configuration and migration dialogs that the main window opens, and
 * checks the results in the database, the settings file and the recorded message box texts. Each
 * test enqueues its dialog actions in the order the modal dialogs will appear, then clicks the
 * menu item or button that opens the first one. That click returns only once every action has
 * closed its dialog, so the asserts after it see the finished state.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using VNCAdmin2._;
using Xunit;

namespace VNCAdmin2.Tests
{
    public class DialogTests : ProgramTest
    {
        /// <summary>
        /// Sets a checkbox cell and then invokes the grid's protected OnCellMouseUp with a left
        /// click at that cell. Setting the value alone does not make the editor act; the mouse-up
        /// is what the test relies on to save the tick at once.
        /// </summary>
        static void Tick(DataGridView grid, int row, string group, bool ticked)
        {
            int column = grid.Columns[group].Index;
            grid[column, row].Value = ticked;
            Call(grid, "OnCellMouseUp", new DataGridViewCellMouseEventArgs(column, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
        }

        [Fact]
        public void SecurityEditorSavesTicksAtOnceAndSearchNarrowsTheGrid()
        {
            // Machine 1 is now in both groups, so its row starts with both boxes ticked and ticks
            // reads "Checked|Checked".
            Sql("INSERT INTO Security VALUES (1, 'Other Group')");
            Form1 main = OpenMain();
            List<string> shown = null, ticks = null;
            Dialogs.Enqueue(dialog =>
            {
                DataGridView grid = (DataGridView)Field(dialog, "secGrid");
                // Rows are found by the machine ID in the first cell, not by position.
                DataGridViewRow[] rows = grid.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value.ToString() == "1").ToArray();
                ticks = rows.Select(r => r.Cells["Other Group"].Value + "|" + r.Cells["VNC Users"].Value).ToList();
                int row = rows[0].Index;
                Tick(grid, row, "Other Group", true);
                Tick(grid, row, "VNC Users", false);
                // Upper-case "DATA" must still find the "database" description, so the search
                // ignores case; Return is sent through search_onenter.
                Type(dialog, "searchBox", "DATA");
                Call(dialog, "search_onenter", null, new KeyPressEventArgs((char)Keys.Return));
                shown = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value.ToString()).ToList();
                dialog.Close();
            });
            Click(main, "secMenu");
            Assert.Equal(new[] { "Checked|Checked" }, ticks);
            // Ticking Other Group and unticking VNC Users with no save button leaves exactly one
            // Security row for machine 1.
            Assert.Equal(new[] { "Other Group" }, Rows("SELECT ADGroup FROM Security WHERE MachineID = 1"));
            Assert.Equal(new[] { "database" }, shown);
        }

        [Fact]
        public void GroupEditorAddsAGroupToEveryComputerAndRemovesOne()
        {
            Form1 main = OpenMain();
            List<string> listed = null;
            // The first dialog opens the group editor, a second modal, so the second queued action
            // runs inside it; the first dialog closes only after that.
            Dialogs.Enqueue(dialog => { Click(dialog, "grpEditor"); dialog.Close(); });
            Dialogs.Enqueue(dialog =>
            {
                Type(dialog, "groupText", "Helpdesk");
                Click(dialog, "addBtn");
                ListBox groups = (ListBox)Field(dialog, "groupList");
                groups.SelectedItem = "Other Group";
                Click(dialog, "removeBtn");
                listed = groups.Items.Cast<string>().OrderBy(g => g).ToList();
                dialog.Close();
            });
            Click(main, "secMenu");
            Assert.Equal(new[] { "Helpdesk", "VNC Users" }, listed);
            // Helpdesk reaches all four machines, including machine 4, which started with only
            // Other Group; removing Other Group deletes machine 4's row.
            Assert.Equal(new[] { "1", "2", "3", "4" }, Rows("SELECT MachineID FROM Security WHERE ADGroup = 'Helpdesk' ORDER BY MachineID"));
            Assert.Empty(Rows("SELECT * FROM Security WHERE ADGroup = 'Other Group'"));
        }

        [Fact]
        public void ConfigureSavesTheSettingsKeepsTheSearchesAndOpensTheMigration()
        {
            // Adds a saved search before the closing tag, so the test can check that saving the
            // configuration keeps it.
            File.WriteAllText("settings.xml", File.ReadAllText("settings.xml").Replace("</settings>", "<search query=\"web\" name=\"Web\" /></settings>"));
            // Read before the dialog opens, both to compare with what the dialog shows and to
            // check that saving leaves it unchanged.
            string connect = new globals().connect;
            Form1 main = OpenMain();
            Form migration = null;
            Dialogs.Enqueue(dialog =>
            {
                Assert.Equal(connect, ((Control)Field(dialog, "connText")).Text);
                Type(dialog, "groupText", "Admins");
                Type(dialog, "backupText", "other.xml");
                Click(dialog, "saveBtn");
                Click(dialog, "migrateBtn");
                dialog.Close();
            });
            // migrateBtn opens a second modal; this action only captures it, so its type can be
            // checked afterwards.
            Dialogs.Enqueue(dialog => { migration = dialog; dialog.Close(); });
            Click(main, "confBtn");
            Assert.IsType<dbMigration>(migration);
            Assert.Equal(new[] { "Settings saved." }, Messages);
            globals settings = new globals();
            Assert.Equal(connect, settings.connect);
            Assert.Equal("Admins", settings.defaultSecurity);
            Assert.Equal("other.xml", settings.defaultBackup);
            XmlDocument saved = new XmlDocument();
            saved.Load("settings.xml");
            Assert.Equal("Web", saved.SelectSingleNode("//search/@name").Value);
        }

        [Fact]
        public void MigrationCreatesTheTablesOnceAndRunUpgradeCopiesEveryRowWithIntegratedSecurity()
        {
            string fresh = Catalog + "new";
            // Gives UserTracking and WMIData a row each, so the copy check compares non-empty
            // tables; the two INSERTs are sent as one batch.
            Sql("INSERT INTO UserTracking VALUES ('vm\\root', 1, '2026-01-02 03:04:05') INSERT INTO WMIData VALUES (1, 'vm', 'Name', 'Win32_ComputerSystem')");
            Form1 main = OpenMain();
            Dialogs.Enqueue(dialog => { Click(dialog, "migrateBtn"); dialog.Close(); });
            Dialogs.Enqueue(dialog =>
            {
                Type(dialog, "newServerText", Server);
                Type(dialog, "newDbText", fresh);
                Click(dialog, "createDbBtn");
                // The second create reports that table Commands already exists, which is why
                // Messages[1] holds that text and four messages appear in all.
                Click(dialog, "createDbBtn");
                Type(dialog, "oldServerText", Server);
                Type(dialog, "oldDbText", Catalog);
                Click(dialog, "upgradeBtn");
                dialog.Close();
            });
            Click(main, "confBtn");
            Assert.Equal(4, Messages.Count);
            Assert.Contains("table Commands already exists", Messages[1]);
            Assert.Equal("Database upgrade complete.", Messages[3]);
            // The copy is read with Integrated Security and no user or password, and every table
            // must match the old catalog row for row.
            string connect = "Data Source=" + Server + ";Initial Catalog=" + fresh + ";Integrated Security=True;";
            foreach (string table in new[] { "Commands", "Machines", "Security", "Tags", "TagLink", "TagParentLink", "UserTracking", "WMIData" })
                Assert.Equal(Rows("SELECT * FROM " + table), Rows("SELECT * FROM " + table, connect));
        }
    }
}
