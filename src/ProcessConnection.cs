/*
 * Builds WMI connection options and a connected management scope; callers take options from
 * ProcessConnectionOptions and pass them to ConnectionScope, which connects at once.
 */
using System.Management;
using System.IO;

namespace CyroFen
{
    class ProcessConnection
    {
        public static ConnectionOptions ProcessConnectionOptions()
        {
            ConnectionOptions options = new ConnectionOptions();
            options.Impersonation = ImpersonationLevel.Impersonate;
            options.Authentication = AuthenticationLevel.Default;
            options.EnablePrivileges = true;
            return options;
        }

        public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
        {
            ManagementScope connectScope = new ManagementScope();
            // The path must start with a backslash, e.g. "pc1" and @"\root\cimv2" give
            // \\pc1\root\cimv2.
            connectScope.Path = new ManagementPath(@"\\" + machineName + path);
            connectScope.Options = options;
            // Connect throws if the machine or namespace cannot be reached.
            connectScope.Connect();
            return connectScope;
        }
    }
}
