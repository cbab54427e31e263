/*
 * Shared helpers that read settings from settings.xml in the working directory and act on the
 * machine database. Each settings property opens and scans the file anew on every access, so the
 * connect property, used by loadVNC and tagID, rereads the file for each database call. loadVNC
 * looks a machine up by name, reads its password and address in two queries on one connection, and
 * starts the VNC viewer with arguments built by QuoteArgument. Database errors in loadVNC and
 * tagID are shown or swallowed rather than thrown.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Security.Cryptography;


using System.Data;
using System.Data.SqlClient;

namespace VNCAdmin2._
{
    class globals
    {
        /// <summary>
        /// Returns the value of the first text node anywhere in the file, whatever element holds
        /// it, so the connection string must be the first text content in settings.xml. It returns
        /// null if the file has no text at all.
        /// </summary>
        public String connect
        {
            get
            {
                XmlTextReader reader = null;
                reader = new XmlTextReader("settings.xml");
                // A null resolver stops the reader from fetching external resources such as a
                // referenced DTD.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        String connect = reader.Value;
                        reader.Close();
                        return connect;
                    }
                }
                reader.Close();
                return null;
            }
        }

        public String defaultSecurity
        {
            get
            {
                XmlTextReader reader = new XmlTextReader("settings.xml");
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;

                while (reader.Read())
                {
                    // ReadString returns the element's text content; the first defaultGroup
                    // element wins, and null means there is none.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "defaultGroup")
                    {
                        String value = reader.ReadString();
                        reader.Close();
                        return value;
                    }
                }
                reader.Close();
                return null;
            }
        }

        public void loadVNC(String item)
        {
            String itemName = item;

            SqlConnection conn = new SqlConnection(connect);
            SqlCommand cmd2 = new SqlCommand("SELECT Password, Port, Commands FROM Commands INNER JOIN Machines ON Machines.MachineID = Commands.MachineID WHERE Name = @name ", conn);
            cmd2.Parameters.AddWithValue("@name", (object)itemName ?? DBNull.Value);
            SqlCommand cmd3 = new SqlCommand("SELECT Address FROM Machines WHERE Name = @name ", conn);
            cmd3.Parameters.AddWithValue("@name", (object)itemName ?? DBNull.Value);

            try
            {
                conn.Open();
                SqlDataReader reader = cmd2.ExecuteReader();
                // The result of Read is not checked: with no matching row, or with a NULL
                // password, GetString throws and the catch shows the message box.
                reader.Read();

                String password = reader.GetString(0);
                reader.Close();

                SqlDataReader reader1 = cmd3.ExecuteReader();
                reader1.Read();

                String address = reader1.GetString(0);
                reader1.Close();

                // With an empty password the viewer gets only the quoted address plus a trailing
                // space. Otherwise the quoted password follows -password. The port is always 5900,
                // in the double-colon form.
                if (password == "")
                {

                    System.Diagnostics.Process.Start("vncviewer.exe", QuoteArgument(address + "::5900") + " " + password);
                }
                else
                {
                    System.Diagnostics.Process.Start("vncviewer.exe", QuoteArgument(address + "::5900") + " -password " + QuoteArgument(password));
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Error getting information for computer. Please check the address information for computer " + itemName);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Quotes one argument by the usual Windows command-line parsing rules. Backslashes are
        /// literal unless a quote follows them, so a run of n backslashes before a quote becomes
        /// 2n+1, and before the closing quote becomes 2n. For a"b the result is "a\"b", for C:\x y\
        /// it is "C:\x y\\", and an empty string becomes "". A non-empty value with no whitespace
        /// or quote is returned unchanged.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value.Length > 0 && value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
                return value;
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\') { backslashes++; continue; }
                if (c == '"') sb.Append('\\', backslashes * 2 + 1);
                else sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Returns the highest TagID plus one, as text, for use as the next tag key; "1" when the
        /// table is empty, and null on any error.
        /// </summary>
        internal string tagID()
        {
            SqlConnection conn = new SqlConnection(connect);
            SqlCommand cmd = new SqlCommand("SELECT TOP 1 TagID FROM Tags ORDER BY TagID DESC ", conn);

            try
            {
                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();

                // The loop returns on its first row, so it runs at most once; reaching the return
                // of "1" means the table had no rows.
                while (reader.Read())
                {
                    // The unboxing cast needs TagID to be int, as createDatabase defines it; a top
                    // TagID of 41 yields "42".
                    int value = (int)reader.GetValue(0) + 1;
                    String id = value.ToString();

                    return id;
                }
                reader.Close();
                return "1";

            }
            catch (Exception)
            {

            }
            finally
            {
                conn.Close();

            }
            return null;
        }

        public String defaultBackup
        {
            get
            {
                XmlTextReader reader = new XmlTextReader("settings.xml");
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;

                while (reader.Read())
                {
                    // Uses the same scan as defaultSecurity, here for the backupLocation element.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "backupLocation")
                    {
                        String value = reader.ReadString();
                        reader.Close();
                        return value;
                    }
                }
                reader.Close();
                return null;
            }
        }
    }
}
