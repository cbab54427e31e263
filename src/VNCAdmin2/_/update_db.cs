/*
 * Creates the application's eight-table schema in a database and copies data from another database
 * into it. createDatabase builds a connection string from its arguments and runs one CREATE TABLE
 * per table in sequence. migrateDatabase expects that schema in the target and copies every row of
 * the same tables from a source connection. Both show failures in a message box rather than
 * throwing, and neither uses a transaction, so a failure leaves whatever tables or rows were
 * already written.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace VNCAdmin2._
{
    class update_db
    {
        public void createDatabase(String server, String databaseName, String username, String password)
        {
            String connectionString = "";
            // Integrated security is used only when both username and password are empty; if just
            // one is empty, SQL authentication runs with the empty value.
            if (username == "" && password == "")
            {
                connectionString = "Data Source=" + server + ";Initial Catalog=" + databaseName + ";Integrated Security=True;";
            }
            else
            {
                connectionString = "Data Source=" + server + ";Initial Catalog=" + databaseName + ";Uid=" + username + ";Pwd=" + password + ";";
            }

            // create the connection
            SqlConnection conn = new SqlConnection(connectionString);

            // comands for database creation
            SqlCommand cmd = new SqlCommand("CREATE TABLE Commands (Password nvarchar(50), Port int, Commands nvarchar(50), MachineID int PRIMARY KEY) ", conn);
            SqlCommand cmd1 = new SqlCommand("CREATE TABLE Machines (MachineID int PRIMARY KEY, Name nvarchar(50), Description nvarchar(75), Address nvarchar(50)) ", conn);
            SqlCommand cmd2 = new SqlCommand("CREATE TABLE Security (MachineID int, ADGroup nvarchar(50)) ", conn);
            SqlCommand cmd3 = new SqlCommand("CREATE TABLE Tags (TagID int PRIMARY KEY, Tag nvarchar(50), Parent bit) ", conn);
            SqlCommand cmd4 = new SqlCommand("CREATE TABLE TagLink (MachineID int, Tag int) ", conn);
            SqlCommand cmd5 = new SqlCommand("CREATE TABLE TagParentLink (TagID int, ParentID int) ", conn);
            SqlCommand cmd6 = new SqlCommand("CREATE TABLE UserTracking (Username nvarchar(75), MachineID int, Time datetime) ", conn);

            SqlCommand cmd7 = new SqlCommand("CREATE TABLE WMIData (MachineID int, Data text, WMIName nvarchar(50), Type nvarchar(75))  ", conn);

            // Tables are created one at a time. The first failing statement, such as one for a
            // table that already exists, stops the rest and leaves the earlier tables in place.
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
                cmd1.ExecuteNonQuery();
                cmd2.ExecuteNonQuery();
                cmd3.ExecuteNonQuery();
                cmd4.ExecuteNonQuery();
                cmd5.ExecuteNonQuery();
                cmd6.ExecuteNonQuery();
                cmd7.ExecuteNonQuery();


            }

            catch (Exception ex)
            {
                MessageBox.Show("Error generating fresh database schema:\n" + ex.Message);
            }
            finally
            {
                conn.Close();
            }


        }

        /// <summary>
        /// Copies every row of the eight schema tables from the old database into the new one,
        /// whose tables must already exist.
        /// </summary>
        public void migrateDatabase(SqlConnection oldConnection, SqlConnection newConnection)
        {
            // This list must match the tables that createDatabase makes, because each source
            // table's column names are reused unchanged in the target.
            String[] tables = { "Commands", "Machines", "Security", "Tags", "TagLink", "TagParentLink", "UserTracking", "WMIData" };
            try
            {
                oldConnection.Open();
                newConnection.Open();
                foreach (String table in tables)
                {
                    // The open reader keeps oldConnection busy while rows are inserted, which is
                    // why the inserts go through the separate newConnection.
                    SqlDataReader reader = new SqlCommand("SELECT * FROM " + table, oldConnection).ExecuteReader();
                    while (reader.Read())
                    {
                        SqlCommand insert = new SqlCommand("", newConnection);
                        String columns = "", values = "";
                        // Column names and values come from the row itself, so no column list is
                        // hard-coded. A Tags row builds INSERT INTO Tags ( TagID, Tag, Parent )
                        // VALUES ( @p0, @p1, @p2 ), and NULLs arrive as DBNull and are inserted as
                        // NULL.
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            columns += (i > 0 ? ", " : "") + reader.GetName(i);
                            values += (i > 0 ? ", " : "") + "@p" + i;
                            insert.Parameters.AddWithValue("@p" + i, reader.GetValue(i));
                        }
                        insert.CommandText = "INSERT INTO " + table + " ( " + columns + " ) VALUES ( " + values + " ) ";
                        insert.ExecuteNonQuery();
                    }
                    reader.Close();
                }
                MessageBox.Show("Database upgrade complete.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error upgrading database:\n" + ex.Message);
            }
            finally
            {
                // Both connections are closed even after a failure; rows inserted before the
                // failure stay in the new database.
                oldConnection.Close();
                newConnection.Close();
            }
        }
    }
}
