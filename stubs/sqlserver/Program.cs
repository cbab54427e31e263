// Stands in for Microsoft SQL Server here: speaks the TDS 7.4 that System.Data.SqlClient needs and
// hands the SQL on to SQLite, one file DATADIR/<catalog>.db per catalog (see TSql.cs for the T-SQL).
// Usage: dotnet sqlserver.dll [PORT] [DATADIR]  (port 1433, DATADIR the current folder by default).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;
using SQLitePCL;

static class Program
{
    static void Main(string[] a)
    {
        int port = a.Length > 0 ? int.Parse(a[0]) : 1433;
        string dir = Path.GetFullPath(a.Length > 1 ? a[1] : ".");
        Directory.CreateDirectory(dir);
        // Only the loopback address is listened on, so clients on other machines can't connect,
        // unlike SQL Server, which accepts TCP connections on the interfaces it is configured for.
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, catalogs in {dir}");
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() => new Session(c, dir).Run()) { IsBackground = true }.Start();
        }
    }
}

class SqlErr : Exception { public SqlErr(string m) : base(m) { } }

class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    const string DateFmt = "yyyy-MM-dd HH:mm:ss.fff";
    readonly TcpClient tcp;
    readonly NetworkStream ns;
    readonly string dir;
    int packetSize = 4096;
    SqliteConnection conn;
    sqlite3 db;

    public Session(TcpClient c, string d) { tcp = c; ns = c.GetStream(); dir = d; }

    public void Run()
    {
        try
        {
            using (tcp)
                while (true)
                {
                    var (type, msg) = Read();
                    if (msg == null) break;
                    var ms = new MemoryStream();
                    var w = new BinaryWriter(ms);
                    try { Handle(type, msg, w); }
                    catch (Exception e) { ms.SetLength(0); Error(w, e.Message); Done(w, 0xFD, 2, 0, 0); }
                    Send(ms.ToArray());
                }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { conn?.Dispose(); }
    }

    // One message: packets reassembled up to the one with the EOM status bit.
    (int, byte[]) Read()
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        int type = -1;
        while (true)
        {
            if (!Fill(h)) return (0, null);
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(body)) return (0, null);
            if (type < 0) type = h[0];
            ms.Write(body);
            if ((h[1] & 1) != 0) return (type, ms.ToArray());
        }
    }

    bool Fill(byte[] b)
    {
        for (int o = 0, r; o < b.Length; o += r)
            if ((r = ns.Read(b, o, b.Length - o)) <= 0) return false;
        return true;
    }

    void Send(byte[] data)
    {
        int off = 0, id = 1;
        do
        {
            int n = Math.Min(packetSize - 8, data.Length - off);
            var p = new byte[n + 8];
            p[0] = 4;
            p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8);
            p[3] = (byte)(n + 8);
            p[6] = (byte)id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            ns.Write(p);
            off += n;
        } while (off < data.Length);
    }

    void Handle(int type, byte[] m, BinaryWriter w)
    {
        switch (type)
        {
            case 0x12: PreLogin(w); break;
            case 0x10: Login(m, w); break;
            case 1:
                int h = m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0; // ALL_HEADERS
                if (h < 4 || h > m.Length) h = 0;
                Exec(Encoding.Unicode.GetString(m, h, m.Length - h), null, w, false, false);
                break;
            case 3: Rpc(m, w); break;
            // Nothing is cancelled: each batch has already run to its end before the next message
            // is read, so the attention only gets its acknowledgement, where SQL Server would stop
            // the running request.
            case 6: Done(w, 0xFD, 0x20, 0, 0); break; // ATTENTION: DONE with the attention bit
            // Transaction manager requests, which SqlClient sends for BeginTransaction, Commit and
            // Rollback, and bulk load requests land here and fail, while SQL Server carries them
            // out.
            default: throw new SqlErr($"TDS message type {type} is not supported by this stand-in");
        }
    }

    void PreLogin(BinaryWriter w)
    {
        // VERSION, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0, THREADID, MARS = off
        var opts = new byte[][] { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.Write((byte)i);
            w.Write(new[] { (byte)(off >> 8), (byte)off, (byte)0, (byte)opts[i].Length });
            off += opts[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var o in opts) w.Write(o);
    }

    void Login(byte[] m, BinaryWriter w)
    {
        string Str(int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
        int ps = Math.Clamp(BitConverter.ToInt32(m, 8), 512, 32767);
        bool sspi = (m[25] & 0x80) != 0; // fIntSecurity: accepted without looking at the ticket
        // No password is read or checked, so any non-empty login name is let in, while SQL Server
        // checks the password and refuses a wrong one with the same error 18456.
        if (!sspi && Str(40) == "")
        {
            Error(w, "Login failed for user ''.", 18456); // SQL Server refuses an empty login name
            Done(w, 0xFD, 2, 0, 0);
            return;
        }
        string cat = Str(68);
        if (cat == "") cat = "master";
        var file = Path.Combine(dir, string.Concat(cat.Select(c => c == '/' || c == '\\' || c == 0 ? '_' : c)) + ".db");
        try
        {
            // Under Microsoft.Data.Sqlite's default open mode, a catalog with no file yet is
            // created empty here, whereas SQL Server refuses a login to a database that does not
            // exist with error 4060.
            conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
            conn.Open();
            db = conn.Handle;
            raw.sqlite3_busy_timeout(db, 10000);
        }
        catch (Exception e)
        {
            Error(w, $"Cannot open database \"{cat}\" requested by the login. The login failed. ({e.Message})", 4060);
            Done(w, 0xFD, 2, 0, 0);
            return;
        }
        Console.WriteLine($"login {(sspi ? "(integrated security)" : Str(40))} to {cat}");
        EnvChange(w, 1, cat, "master");
        EnvChange(w, 4, ps.ToString(), "4096");
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
        const string prog = "Microsoft SQL Server";
        w.Write((byte)0xAD); w.Write((ushort)(10 + prog.Length * 2));
        w.Write(new byte[] { 1, 0x74, 0, 0, 4 }); // SQL interface, TDS 7.4
        BVar(w, prog);
        w.Write(new byte[] { 16, 0, 0x07, 0xD0 });
        Done(w, 0xFD, 0, 0, 0);
        packetSize = ps;
    }

    static void EnvChange(BinaryWriter w, byte type, string nv, string ov)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (nv.Length + ov.Length))); w.Write(type);
        BVar(w, nv); BVar(w, ov);
    }

    static void BVar(BinaryWriter w, string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    static void Done(BinaryWriter w, byte tok, int status, int cmd, long count)
    {
        w.Write(tok); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(count);
    }

    static void Error(BinaryWriter w, string msg, int number = 50000)
    {
        if (msg.Length > 4000) msg = msg[..4000];
        const string srv = "sqlserver";
        w.Write((byte)0xAA); w.Write((ushort)(16 + 2 * (msg.Length + srv.Length)));
        // Every error carries number 50000 or the one passed in, state 1, severity 16 and SQLite's
        // own message; SQL Server gives each failure its own number, so code that tests
        // SqlException.Number for a particular error won't see it.
        w.Write(number); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg));
        BVar(w, srv); BVar(w, ""); w.Write(1);
    }

    // RPC: sp_executesql (ProcID 10 or by name): @stmt, @params, then the parameters by name.
    void Rpc(byte[] m, BinaryWriter w)
    {
        var r = new Rd { m = m, p = BitConverter.ToInt32(m, 0) };
        while (r.p < m.Length)
        {
            int nl = r.U16(), id = 0;
            string proc = nl == 0xFFFF ? null : r.Str(nl * 2);
            if (proc == null) id = r.U16();
            r.U16(); // option flags
            var vals = new List<(string, object)>();
            while (r.p < m.Length && m[r.p] != 0xFF && m[r.p] != 0x80)
            {
                string n = r.Str(r.B() * 2);
                r.B(); // status flags
                vals.Add((n, r.Value()));
            }
            if (r.p < m.Length) r.p++; // batch separator
            bool more = r.p < m.Length;
            // Only sp_executesql runs; any other procedure, including SQL Server's system
            // procedures and the program's own, gets error 2812, which SQL Server gives only for a
            // procedure that does not exist.
            if (id == 10 || proc != null && proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var ps = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var (n, v) in vals.Skip(2)) ps[n.StartsWith('@') ? n : "@" + n] = v;
                Exec(vals.Count > 0 ? vals[0].Item2 as string ?? "" : "", ps, w, true, more);
            }
            else
            {
                Error(w, $"Could not find stored procedure '{proc ?? "#" + id}'.", 2812);
                Done(w, 0xFE, 2 | (more ? 1 : 0), 0, 0);
            }
        }
    }

    class Rd
    {
        public byte[] m;
        public int p;
        public byte B() => m[p++];
        public int U16() { p += 2; return BitConverter.ToUInt16(m, p - 2); }
        public int I32() { p += 4; return BitConverter.ToInt32(m, p - 4); }
        public byte[] Bytes(int n) { p += n; return m[(p - n)..p]; }
        public string Str(int n) => Encoding.Unicode.GetString(Bytes(n));

        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Bytes(8));
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
            return ms.ToArray();
        }

        static string Date(DateTime d) => d.ToString(DateFmt, Inv);

        // A parameter's TYPE_INFO and value (the types SqlClient sends for the program's values:
        // int, bit, datetime, nvarchar/varchar and NULL); integers come back as long, datetimes as ISO text.
        public object Value()
        {
            byte t = B();
            switch (t)
            {
                case 0x1F: return null;
                case 0x26: case 0x68: case 0x6F:
                    {
                        B(); int n = B();
                        if (n == 0) return null;
                        if (t == 0x68) return (long)(B() != 0 ? 1 : 0);
                        if (t == 0x6F) return Date(new DateTime(1900, 1, 1).AddDays(I32()).AddMilliseconds(Math.Round((uint)I32() / 0.3)));
                        return n switch { 1 => B(), 2 => BitConverter.ToInt16(Bytes(2)), 4 => I32(), _ => BitConverter.ToInt64(Bytes(8)) };
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                    {
                        int max = U16();
                        p += 5; // collation
                        byte[] b;
                        if (max == 0xFFFF) b = Plp();
                        else { int n = U16(); b = n == 0xFFFF ? null : Bytes(n); }
                        return b == null ? null : (t is 0xE7 or 0xEF ? Encoding.Unicode : Encoding.Latin1).GetString(b);
                    }
                default: throw new SqlErr($"Parameter type 0x{t:X2} is not supported by this stand-in");
            }
        }
    }

    // Runs a batch statement by statement; table variables are dropped at the end.
    void Exec(string sql, Dictionary<string, object> ps, BinaryWriter w, bool rpc, bool more)
    {
        if (db == null) throw new SqlErr("Login first");
        var t = new TSql();
        int status = 0;
        try
        {
            foreach (var (kw, s) in t.Translate(sql))
            {
                var ms = new MemoryStream();
                Statement(s, kw, ps, new BinaryWriter(ms), rpc ? (byte)0xFF : (byte)0xFD);
                w.Write(ms.ToArray());
            }
        }
        catch (Exception e) { Error(w, e.Message); status = 2; }
        finally
        {
            foreach (var n in t.Tables) raw.sqlite3_exec(db, $"DROP TABLE IF EXISTS temp.{TSql.Q(n)}");
        }
        if (rpc) { w.Write((byte)0x79); w.Write(0); } // RETURNSTATUS
        Done(w, rpc ? (byte)0xFE : (byte)0xFD, status | (more ? 1 : 0), 0, 0);
    }

    void Statement(string sql, string kw, Dictionary<string, object> ps, BinaryWriter w, byte tok)
    {
        if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt st) != 0) throw new SqlErr(raw.sqlite3_errmsg(db).utf8_to_string());
        using (st)
        {
            for (int i = 1; i <= raw.sqlite3_bind_parameter_count(st); i++)
            {
                var n = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                object v = null;
                if (n == null || ps == null || !ps.TryGetValue(n, out v)) throw new SqlErr($"Must declare the scalar variable \"{n}\".");
                int rc = v switch
                {
                    null => raw.sqlite3_bind_null(st, i),
                    long l => raw.sqlite3_bind_int64(st, i, l),
                    double d => raw.sqlite3_bind_double(st, i, d),
                    float f => raw.sqlite3_bind_double(st, i, f),
                    byte[] b => raw.sqlite3_bind_blob(st, i, b),
                    _ => raw.sqlite3_bind_text(st, i, v.ToString()),
                };
            }
            int nc = raw.sqlite3_column_count(st), r;
            var rows = new List<object[]>();
            while ((r = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
            {
                var row = new object[nc];
                for (int c = 0; c < nc; c++)
                    row[c] = raw.sqlite3_column_type(st, c) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, c),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, c),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(st, c).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, c).ToArray(),
                        _ => null,
                    };
                rows.Add(row);
            }
            if (r != raw.SQLITE_DONE) throw new SqlErr(raw.sqlite3_errmsg(db).utf8_to_string());
            if (nc > 0)
            {
                var kinds = new char[nc];
                w.Write((byte)0x81); w.Write((ushort)nc); // COLMETADATA
                for (int c = 0; c < nc; c++)
                {
                    char k = kinds[c] = Kind(raw.sqlite3_column_decltype(st, c).utf8_to_string(), rows.Select(x => x[c]));
                    w.Write(0); w.Write((ushort)1); // user type, nullable
                    switch (k)
                    {
                        case 'I': w.Write(new byte[] { 0x26, 4 }); break;
                        case 'L': w.Write(new byte[] { 0x26, 8 }); break;
                        case 'B': w.Write(new byte[] { 0x68, 1 }); break;
                        // Decimal, numeric and money columns are sent as float, so a reader gets
                        // double where SQL Server would give decimal.
                        case 'F': w.Write(new byte[] { 0x6D, 8 }); break;
                        case 'D': w.Write(new byte[] { 0x6F, 8 }); break;
                        case 'X': w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                        default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                    }
                    BVar(w, raw.sqlite3_column_name(st, c).utf8_to_string() ?? "");
                }
                foreach (var row in rows)
                {
                    w.Write((byte)0xD1);
                    for (int c = 0; c < nc; c++) Cell(w, kinds[c], row[c]);
                }
                Done(w, tok, 0x11, 0xC1, rows.Count);
            }
            else if (kw is "INSERT" or "UPDATE" or "DELETE")
                Done(w, tok, 0x11, kw == "INSERT" ? 0xC3 : kw == "DELETE" ? 0xC4 : 0xC5, raw.sqlite3_changes(db));
            else Done(w, tok, 1, 0, 0);
        }
    }

    // The column's TDS type: from the declared type, or for an expression from the values it holds.
    static char Kind(string decl, IEnumerable<object> vals)
    {
        var d = decl?.ToLowerInvariant();
        if (d == null)
        {
            var v = vals.Where(x => x != null).ToList();
            if (v.Any(x => x is string)) return 'S';
            if (v.Any(x => x is byte[])) return 'X';
            if (v.Any(x => x is double)) return 'F';
            return v.All(x => (long)x is >= int.MinValue and <= int.MaxValue) ? 'I' : 'L';
        }
        if (d.Contains("bigint")) return 'L';
        if (d.Contains("int")) return 'I';
        if (d.StartsWith("bit") || d.StartsWith("bool")) return 'B';
        if (d.Contains("date") || d.Contains("time")) return 'D';
        if (d.Contains("char") || d.Contains("text") || d.Contains("clob")) return 'S';
        if (d.Contains("real") || d.Contains("floa") || d.Contains("doub") || d.Contains("dec") || d.Contains("num") || d.Contains("money")) return 'F';
        if (d.Contains("bin") || d.Contains("blob") || d.Contains("image")) return 'X';
        return 'S';
    }

    static void Cell(BinaryWriter w, char k, object v)
    {
        if (v == null) { if (k is 'S' or 'X') w.Write(ulong.MaxValue); else w.Write((byte)0); return; }
        switch (k)
        {
            case 'I': w.Write((byte)4); w.Write(Convert.ToInt32(v, Inv)); break;
            case 'L': w.Write((byte)8); w.Write(Convert.ToInt64(v, Inv)); break;
            case 'B': w.Write((byte)1); w.Write((byte)(v is string s ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0) : Convert.ToDouble(v) != 0 ? 1 : 0)); break;
            case 'F': w.Write((byte)8); w.Write(Convert.ToDouble(v, Inv)); break;
            case 'D':
                var dt = Convert.ToDateTime(v, Inv);
                w.Write((byte)8); w.Write((dt.Date - new DateTime(1900, 1, 1)).Days);
                w.Write((uint)Math.Min(25919999, Math.Round(dt.TimeOfDay.Ticks * 0.3 / 10000))); break;
            default:
                var b = v as byte[] ?? (k == 'X' ? Encoding.UTF8 : Encoding.Unicode).GetBytes(Convert.ToString(v, Inv));
                w.Write((ulong)b.Length); // PLP: total, one chunk, terminator
                if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                w.Write(0); break;
        }
    }
}
