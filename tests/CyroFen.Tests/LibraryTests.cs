/*
 * Checks helper classes one at a time: settings kept in the executable's config, port descriptions
 * taken from the WMI Caption, the local-only connection scope, the CRC, the CSV reader and the
 * temperature conversions. The conversions live in a private nested type and are reached through
 * reflection.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace CyroFen.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ConfigSettingsKeepWhatIsWrittenInTheExeConfig()
        {
            // A key that is not there reads as an empty string, not null.
            Assert.Equal("", ConfigSettings.ReadSetting("NoSuchKey"));
            ConfigSettings.WriteSetting("PortNum", "COM7");
            ConfigSettings.WriteSetting("AddedKey", "42");
            Configuration saved = ConfigurationManager.OpenExeConfiguration(typeof(ConfigSettings).Assembly.Location);
            Assert.Equal("COM7", saved.AppSettings.Settings["PortNum"].Value);
            Assert.Equal("42", ConfigSettings.ReadSetting("AddedKey"));
            // AddedKey is removed and saved again so that the next run starts from the same
            // config.
            saved.AppSettings.Settings.Remove("AddedKey");
            saved.Save(ConfigurationSaveMode.Modified);
        }

        [Fact]
        public void ComPortsComeFromThePlugAndPlayCaptions()
        {
            string byId = "/dev/serial/by-id";
            string link = Path.Combine(byId, "usb-Silicon_Labs_CP210x_USB_to_UART_Bridge-if00-test");
            string node = Ui.PortNames().First();
            // The link in /dev/serial/by-id points at the first port node, so its file name, with
            // underscores turned to spaces, becomes the description.
            Monitor.Link(node, link);
            try
            {
                COMPortInfo port = COMPortInfo.GetCOMPortsInfo().Single(p => p.Name == node);
                Assert.Equal("usb-Silicon Labs CP210x USB to UART Bridge-if00-test (" + node + ")", port.Description);
                Assert.Equal(Ui.PortNames().Length, COMPortInfo.GetCOMPortsInfo().Count);
            }
            finally
            {
                File.Delete(link);
            }
            // With the link deleted, the description falls back to the generic caption.
            Assert.Equal("Communications Port (" + node + ")", COMPortInfo.GetCOMPortsInfo().Single(p => p.Name == node).Description);
        }

        [Fact]
        public void ConnectionScopeReachesOnlyThisMachine()
        {
            System.Management.ConnectionOptions options = ProcessConnection.ProcessConnectionOptions();
            Assert.Equal(System.Management.ImpersonationLevel.Impersonate, options.Impersonation);
            Assert.True(options.EnablePrivileges);
            Assert.NotNull(ProcessConnection.ConnectionScope(Environment.MachineName, options, @"\root\CIMV2"));
            // Any host other than this machine must fail when the scope is made.
            Assert.ThrowsAny<Exception>(() => ProcessConnection.ConnectionScope("no-such-host", options, @"\root\CIMV2"));
        }

        [Fact]
        public void CrcIsTheXModemCrcOverTheGivenLength()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789??");
            // 0x31C3 is the XModem check value for the nine ASCII digits; the two trailing bytes
            // lie beyond the length and do not count.
            Assert.Equal(0x31C3, CalcCRC.GetCRC(data, 9));
            Assert.Equal(0, CalcCRC.GetCRC(data, 0));
            // A length of 12 runs past the 11 bytes, which shows that GetCRC does not clamp the
            // length to the array.
            Assert.Throws<IndexOutOfRangeException>(() => CalcCRC.GetCRC(data, 12));
        }

        [Fact]
        public void CsvParserSplitsEveryLineOnCommas()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, ";Ullage,Litres\n0,\"1,000\"\n1,990\n");
            var rows = CSVParser.parseCSV(file);
            Assert.Equal(3, rows.Count);
            // Quotes are not honoured: "1,000" splits into two fields that keep their quote marks,
            // and the header line counts as a row.
            Assert.Equal(new[] { "0", "\"1", "000\"" }, rows[1]);
            Assert.Equal(new[] { "1", "990" }, rows[2]);
            File.Delete(file);
        }

        [Fact]
        public void CsvParserReportsAMissingFileAndReturnsNoRows()
        {
            Ui.Run(ui =>
            {
                Assert.Empty(CSVParser.parseCSV("/no/such/lookup.csv"));
                // A missing file gives no rows and exactly one message box.
                Assert.Single(ui.Messages);
            });
        }

        [Fact]
        public void TemperaturesConvertBothWays()
        {
            Type convert = typeof(frmPCInterface).GetNestedType("ConvertTemp", BindingFlags.NonPublic);
            Func<string, double, double> call = (name, value) => (double)convert.GetMethod(name).Invoke(null, new object[] { value });
            Assert.Equal(100.0, call("ConvertFahrenheitToCelsius", 212), 6);
            // -40 is the one value that is equal in both scales; the comparisons allow six decimal
            // places.
            Assert.Equal(-40.0, call("ConvertFahrenheitToCelsius", -40), 6);
            Assert.Equal(212.0, call("ConvertCelsiusToFahrenheit", 100), 6);
        }
    }
}
