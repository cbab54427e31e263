// Stands in for Windows's WMI (the System.Management assembly) on this machine:
// it answers WQL queries only for this machine, from what Linux shows, and
// fails as WMI does for a computer that can't be reached.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementScope
    {
        readonly string host, ns;

        public ManagementScope(string path)
        {
            var parts = (path ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            bool server = (path ?? "").StartsWith(@"\\") || (path ?? "").StartsWith("//");
            host = server && parts.Length > 0 ? parts[0] : ".";
            ns = string.Join(@"\", parts.Skip(server ? 1 : 0));
            if (ns == "") ns = @"root\cimv2";
        }

        public void Connect()
        {
            if (!IsThisMachine(host))
                throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
            // Any namespace but root\cimv2 is refused as "Invalid namespace", whereas WMI connects
            // to every namespace registered on the computer, such as root\wmi.
            if (!ns.Equals(@"root\cimv2", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid namespace");
        }

        static bool IsThisMachine(string host)
        {
            var names = new List<string> { ".", "localhost", Environment.MachineName, Dns.GetHostName() };
            var addrs = new List<IPAddress>();
            try
            {
                var me = Dns.GetHostEntry(Dns.GetHostName());
                names.Add(me.HostName);
                names.AddRange(me.Aliases);
                addrs.AddRange(me.AddressList);
            }
            catch (Exception) { }
            if (names.Any(n => string.Equals(n, host, StringComparison.OrdinalIgnoreCase))) return true;
            IPAddress ip;
            if (!IPAddress.TryParse(host.Trim('[', ']'), out ip)) return false;
            if (IPAddress.IsLoopback(ip)) return true;
            try
            {
                addrs.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(i => i.GetIPProperties().UnicastAddresses.Select(u => u.Address)));
            }
            catch (Exception) { }
            return addrs.Any(a => a.Equals(ip));
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
        public string QueryString { get; }
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher() { }
        public ManagementObjectSearcher(string scope, string query) : this(new ManagementScope(scope), new ObjectQuery(query)) { }
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { Scope = scope; Query = query; }

        public ObjectQuery Query { get; set; }
        public ManagementScope Scope { get; set; }

        /// <summary>
        /// The pattern takes at most one WHERE term, a single equality; WQL's AND, OR, LIKE and
        /// comparison operators, which WMI accepts, make the query fail here as invalid.
        /// </summary>
        static readonly Regex Wql = new Regex(
            @"^\s*SELECT\s+(?<sel>\*|\w+(?:\s*,\s*\w+)*)\s+FROM\s+(?<cls>\w+)" +
            @"(?:\s+WHERE\s+(?<prop>\w+)\s*=\s*(?:'(?<val>[^']*)'|""(?<val>[^""]*)""|(?<val>[^\s'""]+)))?\s*$",
            RegexOptions.IgnoreCase);

        public ManagementObjectCollection Get()
        {
            (Scope ?? new ManagementScope(".")).Connect();
            var m = Wql.Match(Query?.QueryString ?? "");
            if (!m.Success) throw new ManagementException("Invalid query");
            string cls = m.Groups["cls"].Value, prop = m.Groups["prop"].Value, val = m.Groups["val"].Value;
            var where = m.Groups["prop"].Success;

            List<object[]> rows;
            string[] schema;
            // Only these four classes are answered, each as one row with just the listed
            // properties; WMI serves every class in the namespace with its full property set, so
            // other class names give "Invalid class" here and other property names "Invalid
            // query".
            switch (cls.ToLowerInvariant())
            {
                case "win32_computersystem":
                    schema = new[] { "Name", "Domain", "UserName", "Manufacturer", "Model" };
                    rows = One(Environment.MachineName, Environment.UserDomainName,
                        Environment.UserDomainName + @"\" + Environment.UserName,
                        Line("/sys/class/dmi/id/sys_vendor"), Line("/sys/class/dmi/id/product_name"));
                    break;
                case "win32_operatingsystem":
                    schema = new[] { "Caption", "Version", "CSName" };
                    var pretty = Lines("/etc/os-release").FirstOrDefault(l => l.StartsWith("PRETTY_NAME="));
                    rows = One(pretty?.Substring(12).Trim().Trim('"', '\''),
                        Line("/proc/sys/kernel/osrelease"), Environment.MachineName);
                    break;
                case "win32_processor":
                    schema = new[] { "Name", "NumberOfLogicalProcessors" };
                    rows = One(Value(Lines("/proc/cpuinfo"), "model name") ?? Lscpu(), (uint)Environment.ProcessorCount);
                    break;
                case "win32_pingstatus":
                    schema = new[] { "Address", "StatusCode" };
                    if (!where || !prop.Equals("Address", StringComparison.OrdinalIgnoreCase))
                        throw new ManagementException("Invalid query");
                    rows = One(val, Ping(val));
                    where = false;
                    break;
                default:
                    throw new ManagementException("Invalid class");
            }
            string[] sel = m.Groups["sel"].Value == "*" ? schema
                : m.Groups["sel"].Value.Split(',').Select(s => s.Trim()).ToArray();
            sel = sel.Select(s => schema.FirstOrDefault(c => c.Equals(s, StringComparison.OrdinalIgnoreCase))).ToArray();
            prop = where ? schema.FirstOrDefault(c => c.Equals(prop, StringComparison.OrdinalIgnoreCase)) : null;
            if (sel.Contains(null) || (where && prop == null)) throw new ManagementException("Invalid query");

            return new ManagementObjectCollection(rows
                .Where(r => !where || string.Equals(Convert.ToString(r[Array.IndexOf(schema, prop)],
                    Globalization.CultureInfo.InvariantCulture), val, StringComparison.OrdinalIgnoreCase))
                .Select(r => new ManagementObject(sel.Distinct().Select(s => new PropertyData(s, r[Array.IndexOf(schema, s)])).ToList()))
                .ToList());
        }

        static List<object[]> One(params object[] values) => new List<object[]> { values };

        static string[] Lines(string file)
        {
            try { return File.ReadAllLines(file); } catch (Exception) { return new string[0]; }
        }

        static string Line(string file)
        {
            var l = Lines(file).FirstOrDefault()?.Trim();
            return string.IsNullOrEmpty(l) ? null : l;
        }

        // The value of the first "key : value" line of that key, or null.
        static string Value(string[] lines, string key)
        {
            var line = lines.FirstOrDefault(l => Regex.IsMatch(l, "^" + key + @"\s*:"));
            return line?.Substring(line.IndexOf(':') + 1).Trim();
        }

        // Arm's /proc/cpuinfo has no model name: lscpu names the processor by its vendor and model.
        static string Lscpu()
        {
            try
            {
                var start = new Diagnostics.ProcessStartInfo("lscpu") { UseShellExecute = false, RedirectStandardOutput = true };
                start.EnvironmentVariables["LC_ALL"] = "C";
                string[] lines;
                using (var p = Diagnostics.Process.Start(start))
                    lines = p.StandardOutput.ReadToEnd().Split('\n');
                var name = string.Join(" ", new[] { "Vendor ID", "Model name" }.Select(k => Value(lines, k)).Where(v => v != null));
                return name == "" ? null : name;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// StatusCode is either 0 or one fixed failure code, and the timeout is fixed at one
        /// second; WMI's Win32_PingStatus reports the specific ICMP status and takes Timeout and
        /// other settings from the query.
        /// </summary>
        static uint Ping(string address)
        {
            try
            {
                using (var p = new Ping())
                    return p.Send(address, 1000).Status == IPStatus.Success ? 0u : 11010u;
            }
            catch (Exception) { return 11010u; }
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        readonly List<ManagementBaseObject> items;
        internal ManagementObjectCollection(IEnumerable<ManagementBaseObject> items) { this.items = items.ToList(); }
        public int Count => items.Count;
        public IEnumerator<ManagementBaseObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Dispose does nothing here, unlike System.Management, which releases the WMI objects the
        /// collection holds.
        /// </summary>
        public void Dispose() { }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(List<PropertyData> props) { Properties = new PropertyDataCollection(props); }
        public PropertyDataCollection Properties { get; }
        public object this[string propertyName] => GetPropertyValue(propertyName);

        public object GetPropertyValue(string propertyName)
        {
            var p = Properties.FirstOrDefault(d => string.Equals(d.Name, propertyName, StringComparison.OrdinalIgnoreCase));
            if (p == null) throw new ManagementException("Not found");
            return p.Value;
        }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(List<PropertyData> props) : base(props) { }
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        readonly List<PropertyData> items;
        internal PropertyDataCollection(List<PropertyData> items) { this.items = items; }
        public IEnumerator<PropertyData> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }
}
