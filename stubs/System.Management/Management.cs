// Stand-in for WMI (System.Management) on machines without it: Mono's own throws
// NotImplementedException on Connect and Get. Only the members the program calls are here.
// The local machine answers Win32_PnPEntity with its serial device nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// Get connects the scope when needed, checks the class named after FROM, and gives one object
    /// per /dev serial node, sorted ordinally. Caption is the only property of each object: the
    /// matching /dev/serial/by-id link name with underscores as spaces, or "Communications Port",
    /// followed by the node in brackets.
    /// </summary>
    public enum ImpersonationLevel { Default, Anonymous, Identify, Impersonate, Delegate }

    public enum AuthenticationLevel { Default, None, Connect, Call, Packet, PacketIntegrity, PacketPrivacy, Unchanged = -1 }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
        public AuthenticationLevel Authentication { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Path = path;
        }

        internal string Path { get; private set; }

        /// <summary>The machine in \\server\namespace, "." when the path names none.</summary>
        internal string Server
        {
            get
            {
                if (!Path.StartsWith(@"\\"))
                    return ".";
                int end = Path.IndexOf('\\', 2);
                return end < 0 ? Path.Substring(2) : Path.Substring(2, end - 2);
            }
        }
    }

    public class ManagementScope
    {
        public ManagementPath Path { get; set; }
        /// <summary>
        /// Options is never read here, so unlike WMI the impersonation and authentication settings
        /// change nothing.
        /// </summary>
        public ConnectionOptions Options { get; set; }
        internal bool IsConnected { get; private set; }

        /// <summary>Only this machine can be reached, as a WMI host that no other answers.</summary>
        public void Connect()
        {
            string server = Path == null ? "." : Path.Server;
            if (server != "." && !string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                throw new COMException("The RPC server is unavailable.", unchecked((int)0x800706BA));
            IsConnected = true;
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; private set; }
    }

    public class ManagementBaseObject
    {
        readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                    throw new ManagementException("Not found");
                return value;
            }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties) : base(properties)
        {
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly ManagementScope scope;
        readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            if (!scope.IsConnected)
                scope.Connect();
            string text = query.QueryString;
            int from = text.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
            // Only the first word after FROM counts here: a WHERE clause is ignored and every
            // serial node is returned, while WMI filters the rows by it.
            string className = from < 0 ? "" : text.Substring(from + 6).Trim().Split(' ')[0];
            if (!string.Equals(className, "Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid class");
            List<ManagementObject> entities = new List<ManagementObject>();
            foreach (string node in SerialNodes())
            {
                string caption = Describe(node) + " (" + node + ")";
                entities.Add(new ManagementObject(new Dictionary<string, object> { { "Caption", caption } }));
            }
            return new ManagementObjectCollection(entities);
        }

        public void Dispose()
        {
        }

        static IEnumerable<string> SerialNodes()
        {
            List<string> nodes = new List<string>();
            foreach (string pattern in new[] { "ttyS*", "ttyUSB*", "ttyACM*" })
                nodes.AddRange(Directory.GetFiles("/dev", pattern));
            nodes.Sort(StringComparer.Ordinal);
            return nodes;
        }

        /// <summary>The name of the udev-style link in /dev/serial/by-id that points at the node.</summary>
        static string Describe(string node)
        {
            const string byId = "/dev/serial/by-id";
            if (Directory.Exists(byId))
            {
                foreach (string link in Directory.GetFiles(byId))
                {
                    string target = ReadLink(link);
                    if (target == null)
                        continue;
                    if (!target.StartsWith("/"))
                        target = Path.GetFullPath(Path.Combine(byId, target));
                    if (target == node)
                        return Path.GetFileName(link).Replace('_', ' ');
                }
            }
            return "Communications Port";
        }

        [DllImport("libc", EntryPoint = "readlink", SetLastError = true)]
        static extern int readlink(string path, byte[] buffer, int size);

        static string ReadLink(string path)
        {
            byte[] buffer = new byte[4096];
            int length = readlink(path, buffer, buffer.Length);
            return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, length);
        }
    }
}
