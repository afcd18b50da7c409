/*
 * Drives the form's firmware buttons against a running Monitor. A good Intel HEX file must program
 * and end connected. A missing path and a bad checksum must each give their own error message. A
 * bootloader that is absent or stops early must leave the form connected with no message at all.
 * Each test starts from fresh settings and runs its checks inside Ui.Run on a form opened
 * connected.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace CyroFen.Tests
{
    public class FirmwareTests
    {
        public FirmwareTests()
        {
            StartTests.FreshSettings();
        }

        /// <summary>An Intel HEX image of 0x0000..0x7BFF in 16-byte records; one checksum spoilt if asked.</summary>
        static string Hex(string name, bool spoilt = false)
        {
            StringBuilder text = new StringBuilder();
            // Each record carries the 16 data bytes 00..0F, and 0x7C00 / 16 gives 1984 records
            // before the end record.
            for (int address = 0; address < 0x7C00; address += 16)
            {
                // The checksum is the two's complement of the byte sum. At address 0x0000 the sum
                // is 16 + 0 + 0 + 120 (the data 0..15) = 136, so the record ends in 78. At 0x1000
                // the right value is 68, and the spoilt file writes 00 there instead.
                int sum = 16 + (address >> 8) + (address & 0xFF);
                text.AppendFormat(":10{0:X4}00", address);
                for (int i = 0; i < 16; i++)
                {
                    text.AppendFormat("{0:X2}", i);
                    sum += i;
                }
                text.AppendFormat("{0:X2}\r\n", spoilt && address == 0x1000 ? 0 : (-sum) & 0xFF);
            }
            text.Append(":00000001FF\r\n");
            string file = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(file, text.ToString());
            return file;
        }

        [Fact]
        public void UpdatesFirmwareThroughTheBootloaderAndReconnects()
        {
            string hex = Hex("Monitor 2.1.hex");
            using (Monitor monitor = new Monitor(Monitor.WithTable(60, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    // The path is queued with ui.Answer before btnLoadFirmware is clicked, and the
                    // progress bar's text then shows only the file name.
                    ui.Answer(hex);
                    ui.Click(form, "btnLoadFirmware");
                    ProgressBar bar = Ui.Find<ProgressBar>(form, "progressBar1");
                    Assert.Equal("Monitor 2.1.hex", bar.Text);

                    ui.Click(form, "btnUpdate");
                    // Messages are compared up to their first carriage return, so only the first
                    // line of the single message box must match.
                    Assert.Equal(new[] { "Update Complete!" }, ui.Messages.Select(message => message.Split('\r')[0]));
                    Assert.Equal(bar.Maximum, bar.Value);
                    Assert.True(monitor.Said("got force reset"));
                    Assert.True(ui.WaitFor(() => Ui.Status(form) == "USB device is connected", 10000));
                });
        }

        [Fact]
        public void MissingOrBrokenHexFileIsReported()
        {
            string broken = Hex("broken.hex", spoilt: true);
            using (new Monitor(Monitor.WithTable(60, 2, 8)))
                Ui.Run(ui =>
                {
                    // The path written before the form opens names no file, so the first update
                    // must stop at the file check.
                    ConfigSettings.WriteSetting("FirmwarePath", "/no/such/firmware.hex");
                    frmPCInterface form = ui.OpenConnected();
                    ui.Click(form, "btnUpdate");
                    Assert.Equal("Error: Firmware File not found", ui.Messages.Last());

                    ui.Answer(broken);
                    ui.Click(form, "btnLoadFirmware");
                    ui.Click(form, "btnUpdate");
                    // The spoilt checksum gives a programming failure rather than a second file
                    // error, and the full list shows that no other message came up.
                    Assert.Equal(new[] { "Error: Firmware File not found", "Error: Programming failure, check connection and try again" }, ui.Messages);
                    Assert.True(ui.WaitFor(() => Ui.Status(form) == "USB device is connected", 10000));
                });
        }

        [Fact]
        public void BootloaderThatIsMissingOrEndsWithoutItsAnswerLeavesTheProgramWorking()
        {
            string bootloader = Path.Combine(StartTests.Folder, "BootLoader", "AN1310cl.exe");
            string[] scripts =
            {
                null,                                                                   // not there
                "exit 1",                                                               // ends at the break
                "case \"$*\" in *' /a') echo 'BREAK asserted';; esac",                  // ends while programming
                "case \"$*\" in *' /a') echo 'BREAK asserted';; *' /p '*) echo 'Programming complete';; esac",   // ends at the restart
                "echo 'BREAK asserted'; rm \"$0\"",                                     // gone before programming
            };
            // The real bootloader is kept aside as .real and is put back in finally, even when an
            // assertion fails.
            File.Move(bootloader, bootloader + ".real");
            try
            {
                using (new Monitor(Monitor.WithTable(60, 2, 8)))
                    Ui.Run(ui =>
                    {
                        ConfigSettings.WriteSetting("FirmwarePath", Hex("Monitor 2.1.hex"));
                        frmPCInterface form = ui.OpenConnected();
                        foreach (string script in scripts)
                        {
                            File.Delete(bootloader);
                            if (script != null)
                            {
                                File.WriteAllText(bootloader, "#!/bin/sh\n" + script + "\n");
                                // File.WriteAllText leaves the script without execute permission,
                                // and without chmod it could not be started as a program.
                                Process.Start("chmod", "+x \"" + bootloader + "\"").WaitForExit();
                            }
                            ui.Click(form, "btnUpdate");
                            Assert.True(ui.WaitFor(() => Ui.Status(form) == "USB device is connected", 10000), script);
                        }
                        // None of the five failing bootloaders may raise a message box.
                        Assert.Empty(ui.Messages);
                    });
            }
            finally
            {
                File.Delete(bootloader);
                File.Move(bootloader + ".real", bootloader);
            }
        }
    }
}
