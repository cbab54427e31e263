using System;
using System.DirectoryServices;
using System.Threading;

namespace VNCAdmin2._
{
    /// <summary>
    /// Looks up the telephoneNumber of user (DOMAIN\name) in the directory of the program's
    /// domain; extension stays "" when the user has no entry or the directory does not answer.
    /// </summary>
    class ldap_lookup
    {
        public string user = "";
        public string extension = "";

        public ldap_lookup(ManualResetEvent eventStop, ManualResetEvent eventStopped, Form1 form)
        {
        }

        public void ldapsearch()
        {
            try
            {
                string account = user.Substring(user.IndexOf('\\') + 1);
                DirectoryEntry domain = new DirectoryEntry("LDAP://" + Form1.domainName + "/DC=" + Form1.domainName.Replace(".", ",DC="));
                DirectorySearcher searcher = new DirectorySearcher(domain, "(sAMAccountName=" + account + ")", new string[] { "telephoneNumber" });
                SearchResult result = searcher.FindOne();
                if (result != null && result.Properties["telephoneNumber"].Count > 0)
                {
                    extension = result.Properties["telephoneNumber"][0].ToString();
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
