/*
 * Builds a machine search as one T-SQL batch from a space-separated query string and a list of
 * security groups. searchBuilder takes the first word as the main term and passes the other words
 * to constructQuery. That method turns words starting with '-' into DELETE statements and all
 * other words into extra AND conditions. finalQuery supplies the OR list of groups that decides
 * which matches are copied into the result table. The batch fills a table variable with matches,
 * prunes it, filters it by group and ends with a SELECT of Description and Address, so it must run
 * as a single command.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections;

namespace VNCAdmin2._
{
    class search
    {
        public StringBuilder searchBuilder(String query, ArrayList groups)
        {
            String searchterm;
            ArrayList queries = new ArrayList();
            String input = query;

            // Splitting on single spaces keeps the empty words produced by repeated spaces. An
            // empty query still yields one empty word, so queries[0] below always exists, and an
            // empty main term gives LIKE '%%'.
            String[] words = input.Split(' ');

            foreach (String word in words)
            { queries.Add(word); }

            // Doubling single quotes keeps each term inside its SQL string literal; the same
            // escaping is applied to every filter and group.
            searchterm = queries[0].ToString().Replace("'", "''");
            queries.RemoveAt(0);


            StringBuilder builder = new StringBuilder();
            String partial, additional;


            partial = "DECLARE @tempTable1 table( [Description] nvarchar(75), [Address] nvarchar(50), [Tag] nvarchar(50), [Security] nvarchar(50)); DECLARE @machineTable table( [Description] nvarchar(75), [Address] nvarchar(50)); " +
            "INSERT INTO @tempTable1 ([Description], [Address], [Tag], [Security]) " +
            "SELECT DISTINCT Machines.Description, Machines.Address, Tags.Tag, Security.ADGroup " +
            "FROM Machines " +
            "INNER JOIN Security ON Machines.MachineID = Security.MachineID " +
            "INNER JOIN TagLink ON Machines.MachineID = TagLink.MachineID " +
            "INNER JOIN Tags ON TagLink.Tag = Tags.TagID " +
            "WHERE ( Machines.Description LIKE '%"+ searchterm + "%' OR Machines.Address LIKE '%" + searchterm + "%' OR Tags.Tag LIKE '%" + searchterm + "%' ) ";

            additional = " INSERT INTO @machineTable([Description], [Address]) SELECT DISTINCT Description, Address FROM @tempTable1 WHERE ";
            
            // Order matters here: the match INSERT and its DELETEs must finish before the
            // group-filtered copy into @machineTable. For "web -test +prod", web is the main term,
            // prod adds an AND clause, and test deletes rows afterwards.
            builder.Append(constructQuery(partial, queries));
            builder.Append(additional);
            builder.Append(finalQuery(groups));
            builder.Append("; ");
            builder.Append("SELECT Description, Address FROM @machineTable ");
            
            return builder;
        }

        /// <summary>
        /// Appends an AND clause for each kept word to the WHERE of partialQuery and closes that
        /// INSERT with ';'. It then appends the DELETE statements, so exclusions run against the
        /// filled temporary table rather than inside the WHERE.
        /// </summary>
        public StringBuilder constructQuery(String partialQuery, ArrayList filters)
        {
            StringBuilder builder = new StringBuilder(partialQuery);
            StringBuilder cleanupQuery = new StringBuilder();
       
            String query, query1, query2;

            foreach (string filter in filters)
            {
                if (filter.StartsWith("-"))
                {
                    query = filter.Remove(0, 1).Replace("'", "''");

                    // Deletion works row by row: a row goes if its description, address or tag
                    // contains the word. Rows for the same machine with other tags stay unless
                    // their description or address also matches.
                    query1 = "DELETE FROM @tempTable1 WHERE Description LIKE '%" + query + "%' OR Address LIKE '%" + query + "%' OR Tag LIKE '%" + query + "%'; ";
                    cleanupQuery.Append(query1);
                }


                if (!filter.StartsWith("-"))
                {
                    query = filter;

                    // A leading '+' is only a marker; it is stripped and the word is treated like
                    // a bare word.
                    if (filter.StartsWith("+"))
                    { query = filter.Remove(0, 1); }

                    query = query.Replace("'", "''");

                    //query
                    query2 = " AND ( Machines.Description LIKE '%" + query + "%' OR Machines.Address LIKE '%" + query + "%' OR Tags.Tag LIKE '%" + query + "%' )";

                    builder.Append(query2);    
                }
            }

            builder.Append(";");
            builder.Append(" " + cleanupQuery.ToString());
            return builder;
        }

        /// <summary>
        /// Joins the groups as "Security = 'g' OR" and trims the final OR, so [A, B] gives "
        /// Security = 'A' OR Security = 'B' ". At least one group is required: with none, Remove
        /// gets a start of -2 and throws.
        /// </summary>
        public StringBuilder finalQuery(ArrayList securityGroups)
        {
            StringBuilder builder = new StringBuilder();

            foreach (string group in securityGroups)
            {
                builder.Append(" Security = '" + group.Replace("'", "''") + "' OR");
            }

            int spot = builder.Length - 2;
            int numChars = 2;
            builder.Remove(spot, numChars);

            return builder;
        }
    }
}
