// Stands in for Microsoft SQL Server here: turns the T-SQL that the program sends into SQLite SQL.
// A batch is split into statements (at ';' or at a top-level SELECT/INSERT/UPDATE/DELETE/DECLARE/...),
// table variables become temp tables, TOP n becomes LIMIT n, [x] becomes "x", text columns get
// COLLATE NOCASE (SQL Server's default collation compares case-insensitively).
using System.Text;

class TSql
{
    static readonly HashSet<string> Starters = new() { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "CREATE", "DROP", "ALTER" };
    static readonly HashSet<string> Joiners = new() { "UNION", "ALL", "EXCEPT", "INTERSECT", "AS", "ON" };
    public readonly HashSet<string> Tables = new(StringComparer.OrdinalIgnoreCase); // declared table variables

    public static string Q(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";

    // Significant tokens: words (with @ and #), numbers, quoted texts and names, operators; comments dropped.
    static List<string> Lex(string s)
    {
        var t = new List<string>();
        for (int i = 0, j; i < s.Length; i = j)
        {
            char c = s[i], n = i + 1 < s.Length ? s[i + 1] : '\0';
            j = i + 1;
            if (char.IsWhiteSpace(c)) continue;
            if (c == '-' && n == '-') { j = s.IndexOf('\n', i); if (j < 0) j = s.Length; continue; }
            if (c == '/' && n == '*') { j = s.IndexOf("*/", i + 2); j = j < 0 ? s.Length : j + 2; continue; }
            if (c is '\'' or '"' or '[' || c is 'N' or 'n' && n == '\'')
            {
                if (c is 'N' or 'n') { j++; c = '\''; }
                char close = c == '[' ? ']' : c;
                for (; j < s.Length; j++)
                    if (s[j] == close && (++j >= s.Length || s[j] != close)) break;
            }
            else if (char.IsLetterOrDigit(c) || c is '_' or '@' or '#')
                while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '@' or '#' or '$' || s[j] == '.' && char.IsDigit(c))) j++;
            else if (n != '\0' && new[] { "<=", ">=", "<>", "!=", "||" }.Contains($"{c}{n}")) j++;
            t.Add(c == '\'' && s[i] != '\'' ? s[(i + 1)..j] : s[i..j]);
        }
        return t;
    }

    // The batch as (first keyword, SQLite statement) pairs.
    public List<(string, string)> Translate(string sql)
    {
        var res = new List<(string, string)>();
        var cur = new List<string>();
        int depth = 0;
        string prev = null;
        bool sel = false;
        void Flush() { if (cur.Count > 0) res.Add(Statement(cur)); cur = new(); prev = null; sel = false; }
        foreach (var tk in Lex(sql))
        {
            var u = tk.ToUpperInvariant();
            if (depth == 0 && tk == ";") { Flush(); continue; }
            if (depth == 0 && cur.Count > 0 && Starters.Contains(u) && !Joiners.Contains(prev)
                && !(u == "SELECT" && cur[0].ToUpperInvariant() is "INSERT" or "WITH" && !sel)) Flush();
            if (tk == "(") depth++;
            if (tk == ")") depth--;
            if (depth == 0 && u is "SELECT" or "VALUES") sel = true;
            cur.Add(tk);
            prev = u;
        }
        Flush();
        return res;
    }

    (string, string) Statement(List<string> ts)
    {
        var o = new List<string>();
        var lim = new string[100];
        string f = ts[0].ToUpperInvariant();
        string U(int k) => k < ts.Count ? ts[k].ToUpperInvariant() : "";
        int i = 0, d = 0;
        if (f == "DECLARE") // DECLARE @t [AS] TABLE (...) -> CREATE TEMP TABLE "@t" (...)
        {
            i = U(2) == "AS" ? 3 : 2;
            if (!ts[1].StartsWith('@') || U(i) != "TABLE") throw new SqlErr("Only table variables can be declared here");
            Tables.Add(ts[1]);
            o.Add("CREATE TEMP TABLE " + Q(ts[1]));
            i++;
        }
        for (; i < ts.Count; i++)
        {
            string t = ts[i], u = t.ToUpperInvariant();
            if (t == "(") d++;
            if (t == ")") { if (lim[d] != null) o.Add("LIMIT " + lim[d]); lim[d] = null; d--; }
            if (u == "TOP" && i > 0 && U(i - 1) is "SELECT" or "DISTINCT" or "ALL")
            {
                bool p = ts[i + 1] == "(";
                lim[d] = ts[i + (p ? 2 : 1)];
                i += p ? 3 : 1;
                continue;
            }
            if (t[0] == '[') t = Q(t[1..^1].Replace("]]", "]"));
            else if (t[0] == '@' && Tables.Contains(t)) t = Q(t);
            o.Add(t);
            // a text column's type in CREATE TABLE / DECLARE: "( name type" or ", name type"
            if (f is "CREATE" or "DECLARE" && d == 1 && (u.Contains("CHAR") || u.Contains("TEXT"))
                && i >= 2 && ts[i - 2] is "(" or "," && (char.IsLetter(ts[i - 1][0]) || ts[i - 1][0] is '[' or '"' or '_'))
            {
                if (U(i + 1) == "(") do o.Add(ts[++i]); while (ts[i] != ")");
                o.Add("COLLATE NOCASE");
            }
        }
        if (lim[0] != null) o.Add("LIMIT " + lim[0]);
        return (f, string.Join(" ", o));
    }
}
