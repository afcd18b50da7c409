using System;
using System.Collections.Generic;
using System.Management;

namespace CyroFen
{
    /// <summary>
    /// A serial port as WMI's Plug and Play list names it: Name is the port ("COM3"), Description
    /// the device's caption ("Silicon Labs CP210x USB to UART Bridge (COM3)").
    /// </summary>
    class COMPortInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public static List<COMPortInfo> GetCOMPortsInfo()
        {
            List<COMPortInfo> comPortInfoList = new List<COMPortInfo>();
            List<string> portNames = new List<string>(System.IO.Ports.SerialPort.GetPortNames());

            ConnectionOptions options = ProcessConnection.ProcessConnectionOptions();
            ManagementScope connectionScope = ProcessConnection.ConnectionScope(Environment.MachineName, options, @"\root\CIMV2");
            ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_PnPEntity");
            using (ManagementObjectSearcher comPortSearcher = new ManagementObjectSearcher(connectionScope, objectQuery))
            {
                foreach (ManagementBaseObject obj in comPortSearcher.Get())
                {
                    object captionObj = obj["Caption"];
                    if (captionObj == null)
                        continue;
                    string caption = captionObj.ToString();
                    int open = caption.LastIndexOf('(');
                    int close = caption.LastIndexOf(')');
                    if (open < 0 || close < open)
                        continue;
                    string port = caption.Substring(open + 1, close - open - 1);
                    if (portNames.Contains(port))
                        comPortInfoList.Add(new COMPortInfo { Name = port, Description = caption });
                }
            }
            return comPortInfoList;
        }
    }
}
