/*
 * Sets up every test and gives it helpers. The constructor points settings.xml at a new catalog,
 * reads server and login back out of the connection string, builds the schema with update_db,
 * seeds machines, commands, groups and tags, and starts a timer. Each tick, running on the UI
 * thread even inside a modal loop, records message box texts into Messages and clicks their
 * buttons, and hands each new modal dialog the next queued action. Tests must therefore enqueue
 * actions before the click that opens the dialog. Private fields and handlers are reached by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using VNCAdmin2._;

namespace VNCAdmin2.Tests
{
    /// <summary>
    /// Each test gets a catalog of its own on the SQL Server stand-in, with the schema that
    /// update_db makes and a few computers; a timer answers message boxes and runs the queued
    /// actions on the dialogs the program opens.
    /// </summary>
    public abstract class ProgramTest : IDisposable
    {
        /// <summary>
        /// Made the current directory first, so the relative "settings.xml" resolves beside the
        /// test binaries.
        /// </summary>
        protected static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the name is letters and digits,
        /// and the "t" makes it start with a letter.
        /// </summary>
        protected readonly string Catalog = "t" + Guid.NewGuid().ToString("N");
        protected readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Consumed first in, first out, one action per modal dialog, in the order the dialogs
        /// appear.
        /// </summary>
        protected readonly Queue<Action<Form>> Dialogs = new Queue<Action<Form>>();
        /// <summary>
        /// The button the timer looks for in a message box; Yes lets confirmations go ahead.
        /// </summary>
        protected DialogResult Answer = DialogResult.Yes;
        protected readonly string Server, User, Password;
        /// <summary>
        /// Keeps each form from being recorded or given an action again while it stays open across
        /// later ticks.
        /// </summary>
        readonly HashSet<Form> handled = new HashSet<Form>();
        readonly System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 50 };

        protected ProgramTest()
        {
            Environment.CurrentDirectory = Dir;
            File.WriteAllText("settings.xml", File.ReadAllText("shipped-settings.xml").Replace("Initial Catalog=VNCAdmin", "Initial Catalog=" + Catalog));
            // Expects Data Source first, then User ID and Password later; e.g. "Data
            // Source=s;Initial Catalog=c;User ID=u;Password=p" yields s, u and p, and a failed
            // match leaves all three empty.
            Match login = Regex.Match(new globals().connect, "Data Source=([^;]*);.*User ID=([^;]*);Password=([^;]*)");
            Server = login.Groups[1].Value;
            User = login.Groups[2].Value;
            Password = login.Groups[3].Value;
            new update_db().createDatabase(Server, Catalog, User, Password);
            // Machine 1 alone has a Commands row, machine 4 is only in Other Group, and prod (tag
            // 2) is a child of Servers (tag 1). The batch has no semicolons, so it is split at
            // each top-level INSERT.
            Sql("INSERT INTO Machines VALUES (1, 'web1', 'web prod server', '127.0.0.1') " +
                "INSERT INTO Machines VALUES (2, 'web2', 'web test server', '127.0.0.2') " +
                "INSERT INTO Machines VALUES (3, 'db1', 'database', '127.0.0.3') " +
                "INSERT INTO Machines VALUES (4, 'hidden', 'web hidden', '127.0.0.4') " +
                "INSERT INTO Commands VALUES ('secret', 5900, '', 1) " +
                "INSERT INTO Security VALUES (1, 'VNC Users') INSERT INTO Security VALUES (2, 'VNC Users') " +
                "INSERT INTO Security VALUES (3, 'VNC Users') INSERT INTO Security VALUES (4, 'Other Group') " +
                "INSERT INTO Tags VALUES (1, 'Servers', 0) INSERT INTO Tags VALUES (2, 'prod', 1) INSERT INTO TagParentLink VALUES (2, 1) " +
                "INSERT INTO TagLink VALUES (1, 1) INSERT INTO TagLink VALUES (2, 1) INSERT INTO TagLink VALUES (3, 1) INSERT INTO TagLink VALUES (1, 2)");
            answerer.Tick += answer;
            answerer.Start();
        }

        public void Dispose()
        {
            answerer.Stop();
            // A snapshot, because disposing a form removes it from OpenForms during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                f.Dispose();
        }

        void answer(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                // An invisible form is skipped this tick and picked up on a later one once shown.
                if (handled.Contains(f) || !f.Visible)
                    continue;
                if (f.GetType().Name == "MessageBoxForm")
                {
                    handled.Add(f);
                    Messages.Add((string)Field(f, "msgbox_text"));
                    // Takes the button whose DialogResult equals Answer, otherwise the first
                    // non-null one, so an OK-only box is still dismissed.
                    Button button = ((Button[])Field(f, "buttons")).FirstOrDefault(b => b != null && b.DialogResult == Answer)
                        ?? ((Button[])Field(f, "buttons")).First(b => b != null);
                    f.BeginInvoke((MethodInvoker)button.PerformClick);
                }
                else if (f.Modal && Dialogs.Count > 0)
                {
                    handled.Add(f);
                    Action<Form> action = Dialogs.Dequeue();
                    // The action runs after this tick returns, inside the dialog's own loop, and
                    // must close the dialog or the opening call never returns.
                    f.BeginInvoke((MethodInvoker)(() => action(f)));
                }
            }
        }

        protected static object Field(object o, string name)
        {
            // Walks base types, because private fields declared on a base class are not returned
            // for the derived type.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    return field.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        protected static object Call(object o, string method, params object[] args)
        {
            // Looked up by name only, so the method must not be overloaded; inherited protected
            // handlers such as OnClick are found.
            return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
        }

        protected static void Click(object form, string name)
        {
            // Menu and strip items use PerformClick; any other control has its protected OnClick
            // called, raising Click without mouse input.
            object item = Field(form, name);
            if (item is ToolStripItem)
                ((ToolStripItem)item).PerformClick();
            else
                Call(item, "OnClick", EventArgs.Empty);
        }

        protected static void Type(object form, string name, string text)
        {
            ((Control)Field(form, name)).Text = text;
        }

        /// <summary>Pumps the message loop until the condition holds or ten seconds pass.</summary>
        protected static bool WaitFor(Func<bool> condition)
        {
            // The last check runs after the deadline too, so a condition met just in time still
            // returns true.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        protected Form1 OpenMain()
        {
            Form1 main = new Form1();
            main.Show();
            // Runs messages queued while showing the window before the test looks at it.
            Application.DoEvents();
            return main;
        }

        protected static void Focus(Form1 main, string address)
        {
            ListView compView = (ListView)Field(main, "compView");
            // Single throws unless exactly one list item has this address in its second column.
            compView.FocusedItem = compView.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == address);
        }

        /// <summary>
        /// Puts the programs named first on PATH, each writing down its name and the command line
        /// it is given.
        /// </summary>
        protected sealed class StandIns : IDisposable
        {
            readonly string path = Environment.GetEnvironmentVariable("PATH");
            readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            public StandIns(params string[] programs)
            {
                Directory.CreateDirectory(dir);
                foreach (string program in programs)
                {
                    File.WriteAllText(Path.Combine(dir, program), "#!/bin/sh\nprintf '%s\\n' \"${0##*/} $*\" >> \"${0%/*}/calls.log\"\n");
                    Process.Start("chmod", "+x " + dir + "/" + program).WaitForExit();
                }
                // Prepended with the ':' separator, so these names win over real programs.
                Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            }

            public List<string> Calls(int count)
            {
                string log = Path.Combine(dir, "calls.log");
                WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Length >= count);
                // Waits up to ten seconds for at least count lines, then sorts with the
                // culture-aware default comparer: "cmd.exe" precedes "Explorer.exe" though 'E'
                // comes before 'c' ordinally. No log gives an empty list.
                return File.Exists(log) ? File.ReadAllLines(log).OrderBy(l => l).ToList() : new List<string>();
            }

            public void Dispose()
            {
                // Restores PATH and deletes the folder, log included.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(dir, true);
            }
        }

        protected static List<string> Items(Form1 main)
        {
            return ((ListView)Field(main, "compView")).Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).OrderBy(s => s).ToList();
        }

        protected void Sql(string sql)
        {
            // Opens through the program's own connection string, so it reaches the test's catalog.
            using (SqlConnection conn = new SqlConnection(new globals().connect))
            {
                conn.Open();
                new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        protected List<string> Rows(string sql, string connect = null)
        {
            List<string> rows = new List<string>();
            // connect lets the migration test read another catalog.
            using (SqlConnection conn = new SqlConnection(connect ?? new globals().connect))
            {
                conn.Open();
                SqlDataReader reader = new SqlCommand(sql, conn).ExecuteReader();
                while (reader.Read())
                    rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i).ToString())));
            }
            return rows;
        }
    }
}
