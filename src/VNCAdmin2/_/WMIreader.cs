/*
 * Remote WMI reads over the root\cimv2 namespace of a named computer, with wmiInfo.query building
 * the scope and running a WQL query. WMIreader keeps the logged-on user name, WMIsql copies every
 * property of three classes into the WMIData table, and wmiInfo's own methods return maker, model
 * and processor text. remoteUser and wmiQueryBuilder swallow errors, while oemInfo and cpuInfo
 * pass them on to their callers.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Management;
using System.Threading;

namespace VNCAdmin2._
{
    /// <summary>
    /// Reads the user logged on to computerName through WMI; userName stays "" when the computer
    /// does not answer.
    /// </summary>
    class WMIreader
    {
        public string computerName = "";
        public string userName = "";

        public WMIreader(ManualResetEvent eventStop, ManualResetEvent eventStopped, Form1 form)
        {
        }

        public void remoteUser()
        {
            try
            {
                foreach (ManagementObject obj in wmiInfo.query(computerName, "SELECT UserName FROM Win32_ComputerSystem"))
                {
                    // With several instances the last one wins; on any error userName keeps its
                    // previous value.
                    userName = Convert.ToString(obj["UserName"]);
                }
            }
            catch (Exception)
            {

            }
        }
    }

    /// <summary>
    /// Replaces a computer's WMIData rows with the properties of its computer system, operating
    /// system and processor; Type holds the WMI class. An unreachable computer changes nothing.
    /// </summary>
    class WMIsql
    {
        public string computer = "";
        private editItem m_form;

        public WMIsql(ManualResetEvent eventStop, ManualResetEvent eventStopped, editItem form)
        {
            m_form = form;
        }

        public void wmiQueryBuilder()
        {
            // All rows are gathered before the database is opened, so a computer that fails to
            // answer throws during the queries and its old WMIData rows stay.
            ArrayList rows = new ArrayList();
            globals Global = new globals();
            SqlConnection myConnection = new SqlConnection(Global.connect);
            try
            {
                foreach (string wmiClass in new string[] { "Win32_ComputerSystem", "Win32_OperatingSystem", "Win32_Processor" })
                {
                    foreach (ManagementObject obj in wmiInfo.query(computer, "SELECT * FROM " + wmiClass))
                    {
                        foreach (PropertyData property in obj.Properties)
                        {
                            // Each row is value text, property name and WMI class;
                            // Convert.ToString turns a null value into an empty string.
                            rows.Add(new string[] { Convert.ToString(property.Value), property.Name, wmiClass });
                        }
                    }
                }
                string machineID = m_form.macID(computer);
                SqlCommand cmdDel = new SqlCommand("DELETE FROM WMIData WHERE MachineID = @MachineID ", myConnection);
                // A null machine ID from macID is sent as DBNull.
                cmdDel.Parameters.AddWithValue("@MachineID", (object)machineID ?? DBNull.Value);
                SqlCommand cmdAdd = new SqlCommand("INSERT INTO WMIData ( MachineID, Data, WMIName, Type ) VALUES ( @MachineID, @Data, @WMIName, @Type ) ", myConnection);
                myConnection.Open();
                cmdDel.ExecuteNonQuery();
                foreach (string[] row in rows)
                {
                    // Parameters are cleared so each row gets its own four values.
                    cmdAdd.Parameters.Clear();
                    cmdAdd.Parameters.AddWithValue("@MachineID", (object)machineID ?? DBNull.Value);
                    cmdAdd.Parameters.AddWithValue("@Data", row[0]);
                    cmdAdd.Parameters.AddWithValue("@WMIName", row[1]);
                    cmdAdd.Parameters.AddWithValue("@Type", row[2]);
                    cmdAdd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                myConnection.Close();
            }
        }
    }

    /// <summary>
    /// Live WMI lookups of a computer's maker, model and processor.
    /// </summary>
    class wmiInfo
    {
        internal static ManagementObjectCollection query(string computer, string wql)
        {
            // For computer PC1 the scope is \\PC1\root\cimv2; exceptions are not caught here.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ManagementScope("\\\\" + computer + "\\root\\cimv2"), new ObjectQuery(wql));
            return searcher.Get();
        }

        public string oemInfo(string remotePC)
        {
            string oem = "";
            foreach (ManagementObject obj in query(remotePC, "SELECT Manufacturer, Model FROM Win32_ComputerSystem"))
            {
                // Maker and model are joined by a space; with no instance the result stays empty.
                oem = obj["Manufacturer"] + " " + obj["Model"];
            }
            return oem;
        }

        public string cpuInfo(string remotePC)
        {
            string cpu = "";
            foreach (ManagementObject obj in query(remotePC, "SELECT Name FROM Win32_Processor"))
            {
                // With several processors, the last one's name is returned.
                cpu = Convert.ToString(obj["Name"]);
            }
            return cpu;
        }
    }
}
