/*
 * Drives the tank-monitor form against a simulated monitor over a serial link, covering how it
 * finds the port, reads settings, follows unplugging, downloads and uploads the lookup table,
 * loads and saves CSV, dumps history and shows live data. Each test builds a Monitor from a memory
 * image, opens the form inside Ui.Run, acts through controls and dialog answers queued with
 * ui.Answer, then checks the grid, the controls, the captured ui.Messages and the monitor's
 * memory. The constructor resets the stored settings, so every test starts from the same
 * non-first-run, non-debug state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CyroFen.Tests
{
    public class SerialTests
    {
        public SerialTests()
        {
            StartTests.FreshSettings();
        }

        static DataGridView Grid(frmPCInterface form)
        {
            return Ui.Find<DataGridView>(form, "UllageSliceDataGrid");
        }

        /// <summary>
        /// Writes a temporary CSV with a ';' header and rows 0..rows-1 holding Litres(cm) - 7, so
        /// that loaded values can be told apart from the monitor's own table; extra is appended
        /// after the rows, and a fresh GUID name keeps files from different calls apart.
        /// </summary>
        static string Csv(int rows, string extra = "")
        {
            StringBuilder text = new StringBuilder(";Ullage,Litres\r\n");
            for (int cm = 0; cm < rows; cm++)
                text.Append(cm).Append(',').Append(Monitor.Litres(cm) - 7).Append("\r\n");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(file, text + extra);
            return file;
        }

        [Fact]
        public void FindsTheMonitorReadsItsSettingsAndFollowsItsPlugging()
        {
            // The memory image holds a 120-row table with sensor offset 3 and outlet 9, and the
            // checks that follow show the form copying all of these into its controls once it
            // connects.
            using (Monitor monitor = new Monitor(Monitor.WithTable(120, 3, 9)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    Assert.Equal(120, Grid(form).Rows.Count);
                    Assert.Equal(Monitor.Litres(119).ToString(), Grid(form).Rows[119].Cells[1].Value);
                    Assert.Equal(3, Ui.Find<NumericUpDown>(form, "spnChangeSensorOffset").Value);
                    Assert.Equal(9, Ui.Find<NumericUpDown>(form, "spnChangeOutlet").Value);
                    Assert.Equal("10000  Litres, , 120 cm high", Ui.Find<Label>(form, "lblItems").Text);
                    Assert.Contains("CP210x", Ui.Find<ComboBox>(form, "cboUSBPort").Text);

                    // Disposing the simulated monitor stands for unplugging it; the form must
                    // notice and disable uploading, and a new Monitor over the same memory file
                    // must bring the status back to connected without any message box.
                    monitor.Dispose();
                    Assert.True(ui.WaitFor(() => Ui.Status(form) == "USB device is disconnected", 10000));
                    Assert.False(Ui.Find<Button>(form, "btnUploadLookup").Enabled);
                    using (new Monitor(null, memoryFile: monitor.MemoryFile))
                        Assert.True(ui.WaitFor(() => Ui.Status(form) == "USB device is connected", 10000));
                    Assert.Empty(ui.Messages);
                });
        }

        [Fact]
        public void SilentMonitorGivesOneErrorAndRefreshRetries()
        {
            // The by-id link name carries the same CP210x text that the first test expects to see
            // in the port box, and that is what lets the form pick this port even though no
            // monitor answers on it.
            string byId = "/dev/serial/by-id/usb-Silicon_Labs_CP210x_USB_to_UART_Bridge-if00-port96";
            // socat joins two pseudo-terminals, one of them reachable as /dev/ttyUSB96, and
            // nothing ever reads or writes the other end, so the port opens but stays silent.
            Process socat = Process.Start(new ProcessStartInfo("socat", "PTY,link=/tmp/silent-monitor,raw,echo=0 PTY,link=/dev/ttyUSB96,raw,echo=0") { UseShellExecute = false });
            try
            {
                Assert.True(SpinWait.SpinUntil(() => File.Exists("/dev/ttyUSB96"), 5000));
                Monitor.Link("/dev/ttyUSB96", byId);
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.Open();
                    // After 4000 ms of pumping, exactly one error box must have appeared; pressing
                    // Refresh must add exactly one more and still leave the status short of
                    // connected.
                    ui.Pump(4000);
                    Assert.Equal(new[] { "Error communicating with monitor" }, ui.Messages);
                    ui.Click(form, "btnRefresh");
                    Assert.Equal(2, ui.Messages.Count);
                    Assert.NotEqual("USB device is connected", Ui.Status(form));
                });
            }
            finally
            {
                // Cleanup removes the by-id link first, then stops socat and waits for it before
                // deleting the /dev/ttyUSB96 link it created.
                File.Delete(byId);
                socat.Kill();
                socat.WaitForExit();
                File.Delete("/dev/ttyUSB96");
            }
        }

        [Fact]
        public void PortThatWillNotOpenShowsTheErrorState()
        {
            string byId = "/dev/serial/by-id/usb-Silicon_Labs_CP210x_USB_to_UART_Bridge-if00-port95";
            // /dev/ttyUSB95 points at a terminal that does not exist, so the port is listed but
            // cannot be opened; the form must show the error status and raise no message box.
            Monitor.Link("/dev/pts/no-such-terminal", "/dev/ttyUSB95");
            Monitor.Link("/dev/ttyUSB95", byId);
            try
            {
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.Open();
                    Assert.True(ui.WaitFor(() => Ui.Status(form) == "Error - USB device could not connect", 5000));
                    Assert.Empty(ui.Messages);
                });
            }
            finally
            {
                File.Delete(byId);
                File.Delete("/dev/ttyUSB95");
            }
        }

        [Fact]
        public void DownloadsTheTableFromTheMonitor()
        {
            using (Monitor monitor = new Monitor(Monitor.WithTable(80, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    // The grid is emptied first so that the 80 rows counted afterwards can only
                    // have come from the download; the truncated frame put in front of the answer
                    // must not break it.
                    Grid(form).Rows.Clear();
                    monitor.Put(0x53, 0x49, 0x00, 0x16, 0x01, 0x10, 0, 0, 0, 0);    // a live-data frame cut short
                    ui.Click(form, "btnDownloadLookup");
                    Assert.Equal(80, Grid(form).Rows.Count);
                    Assert.Equal("79", Grid(form).Rows[79].Cells[0].Value);
                    Assert.Equal(Monitor.Litres(79).ToString(), Grid(form).Rows[79].Cells[1].Value);
                    Assert.Empty(ui.Messages);
                });
        }

        [Fact]
        public void LitresCellTakesWholeNumbersUpTo10000()
        {
            using (new Monitor(Monitor.WithTable(60, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    DataGridView grid = Grid(form);
                    // Each value is typed into row 5 and then committed by moving to row 6: 10001
                    // and "many" each give their own error, while 9999 is kept.
                    foreach (string typed in new[] { "10001", "many", "9999" })
                    {
                        grid.CurrentCell = grid.Rows[5].Cells[1];
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = typed;
                        grid.CurrentCell = grid.Rows[6].Cells[1];
                        grid.CancelEdit();
                    }
                    Assert.Equal(new[] { "Error, Please enter a numeric value less than 10000", "Error, Please enter a numeric value" }, ui.Messages);
                    Assert.Equal("9999", grid.Rows[5].Cells[1].Value);
                });
        }

        [Fact]
        public void LoadsTheTableFromCsv()
        {
            string csv = Csv(120);
            using (new Monitor(Monitor.WithTable(60, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    // The queued answers close the format warning box and return the CSV path to
                    // the file dialog.
                    ui.Answer("OK", csv);
                    ui.Click(form, "btnLoadLookup");
                    Assert.Equal(120, Grid(form).Rows.Count);
                    Assert.Equal((Monitor.Litres(119) - 7).ToString(), Grid(form).Rows[119].Cells[1].Value);
                    // The label's litres figure follows the loaded table, so it drops from 10000
                    // to 9993 once every entry is 7 litres lower.
                    Assert.Equal("9993  Litres, , 120 cm high", Ui.Find<Label>(form, "lblItems").Text);
                    Assert.Equal(new[] { "Warning, please ensure the CSV file is properly formatted" }, ui.Messages);
                });
        }

        [Fact]
        public void BadCsvFilesAreRefused()
        {
            // The four files carry a non-numeric litres value, a row with three fields, 301 rows
            // and a non-numeric ullage, in that order.
            string[] files = { Csv(60, "61,x\r\n"), Csv(60, "61,1,2\r\n"), Csv(301), Csv(60, "sixty-one,5\r\n") };
            using (new Monitor(Monitor.WithTable(60, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    foreach (string file in files)
                    {
                        ui.Answer("OK", file, "OK");
                        ui.Click(form, "btnLoadLookup");
                    }
                    // Every load shows the format warning first and then its error, so only the
                    // odd-numbered messages are compared; afterwards the grid is left with no
                    // rows.
                    Assert.Equal(new[] { "Error, second column has an incorrect row (x)", "Error, CSV file must be correctly formatted",
                        "Error, the lookup table can be a maximum of 300 elements only", "Error, first column has an incorrect row (sixty-one)" },
                        ui.Messages.Where((m, i) => i % 2 == 1));
                    Assert.Equal(0, Grid(form).Rows.Count);
                });
        }

        [Fact]
        public void SavesTheTableAsCsvAndRefusesAnEmptyOne()
        {
            // The path has no extension, and the read further down shows that the form adds ".csv"
            // when it saves.
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (new Monitor(Monitor.WithTable(55, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    ui.Answer("Yes", saved);
                    ui.Click(form, "btnSaveLookup");
                    Grid(form).Rows.Clear();
                    ui.Click(form, "btnSaveLookup");
                    Assert.Equal("You cannot save an empty lookup table", ui.Messages.Last());
                });
            string[] lines = File.ReadAllLines(saved + ".csv");
            // 56 lines are the header plus the 55 rows of the table, ending with row 54.
            Assert.Equal(56, lines.Length);
            Assert.Equal(";Ullage,Litres", lines[0]);
            Assert.Equal("54," + Monitor.Litres(54), lines[55]);
        }

        [Fact]
        public void UploadsTableOffsetOutletAndTime()
        {
            string csv = Csv(120);
            using (Monitor monitor = new Monitor(Monitor.WithTable(60, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    ui.Answer("OK", csv);
                    ui.Click(form, "btnLoadLookup");
                    Ui.Find<NumericUpDown>(form, "spnChangeSensorOffset").Value = 4;
                    Ui.Find<NumericUpDown>(form, "spnChangeOutlet").Value = 11;
                    Ui.Find<CheckBox>(form, "chkSendDateTime").Checked = true;
                    ui.Click(form, "btnUploadLookup");
                    Assert.Equal("Update Complete", ui.Messages.Last());
                    // 290 bytes are the 50 bytes ahead of the table plus 120 rows of two bytes
                    // each; only the hour part of the time is compared, so a change of minute
                    // during the test cannot fail it.
                    Assert.True(monitor.Said("got write 0..289, 290 data bytes, flags 0D, time " + DateTime.Now.ToString("HH:")));

                    byte[] memory = monitor.Memory();
                    // The image keeps the row count big-endian in bytes 6 and 7, offset and outlet
                    // in bytes 39 and 40, and each row's litres as two big-endian bytes from byte
                    // 50, so row 119 sits at 50 + 238.
                    Assert.Equal(120, (memory[6] << 8) + memory[7]);
                    Assert.Equal(4, memory[39]);
                    Assert.Equal(11, memory[40]);
                    Assert.Equal(Monitor.Litres(119) - 7, (memory[50 + 238] << 8) + memory[50 + 239]);

                    Grid(form).Rows.Clear();
                    ui.Click(form, "btnDownloadLookup");
                    Assert.Equal(120, Grid(form).Rows.Count);
                    Assert.Equal((Monitor.Litres(0) - 7).ToString(), Grid(form).Rows[0].Cells[1].Value);
                });
        }

        [Fact]
        public void UploadNeeds50RowsAndRoomForOffsetAndOutlet()
        {
            using (Monitor monitor = new Monitor(Monitor.WithTable(120, 2, 8)))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    // A 49-row table must be refused; a 60-row table with offset 30 and outlet 21
                    // is refused as well, the two boxes go back to the monitor's 2 and 8, and its
                    // memory stays byte for byte the same.
                    ui.Answer("OK", Csv(49));
                    ui.Click(form, "btnLoadLookup");
                    ui.Click(form, "btnUploadLookup");
                    Assert.Equal("Error, Lookup table needs at least 50 rows", ui.Messages.Last());

                    ui.Answer("OK", Csv(60));
                    ui.Click(form, "btnLoadLookup");
                    Ui.Find<NumericUpDown>(form, "spnChangeSensorOffset").Value = 30;
                    Ui.Find<NumericUpDown>(form, "spnChangeOutlet").Value = 21;
                    ui.Click(form, "btnUploadLookup");
                    Assert.Equal("Error, Sensor Offset or Outlet Height is too large", ui.Messages.Last());
                    Assert.Equal(2, Ui.Find<NumericUpDown>(form, "spnChangeSensorOffset").Value);
                    Assert.Equal(8, Ui.Find<NumericUpDown>(form, "spnChangeOutlet").Value);
                    Assert.Equal(Monitor.WithTable(120, 2, 8), monitor.Memory());
                });
        }

        [Fact]
        public void DataDumpWritesLitresPerDayFromHistoryAndTable()
        {
            byte[] memory = Monitor.WithTable(120, 3, 9);
            memory[20] = 10;                                       // today's index
            // History holds three bytes per day from byte 650, with the reading in millimetres
            // big-endian in bytes 1 and 2.
            memory[650 + 5 * 3 + 1] = 0x01; memory[650 + 5 * 3 + 2] = 0xC5;       // day 5: 453 mm
            memory[650 + 200 * 3 + 1] = 0x02; memory[650 + 200 * 3 + 2] = 0xBC;   // day 200: 700 mm
            memory[650 + 100 * 3 + 2] = 12;                                        // day 100: 12 mm, inside the sensor offset
            memory[650 + 300 * 3 + 1] = 0x04; memory[650 + 300 * 3 + 2] = 0xE2;   // day 300: 1250 mm, past the last row
            string dump = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            using (new Monitor(memory))
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.OpenConnected();
                    ui.Answer("Yes", dump);
                    ui.Click(form, "btnDataDump");
                    // Setting the outlet to 0 and uploading makes the second dump subtract nothing
                    // below the outlet.
                    Ui.Find<NumericUpDown>(form, "spnChangeOutlet").Value = 0;
                    ui.Click(form, "btnUploadLookup");
                    ui.Answer("Yes", dump + ".outlet0");
                    ui.Click(form, "btnDataDump");
                    Assert.Equal(new[] { "Do you want to save the entire data memory to file?", "Update Complete",
                        "Do you want to save the entire data memory to file?" }, ui.Messages);
                });
            string[] lines = File.ReadAllLines(dump);
            Assert.Equal(366, lines.Length);
            // below is the litres at row 111, that is 120 rows less the outlet height of 9; each
            // day's figure has it taken away.
            int below = Monitor.Litres(120 - 9);
            // 700 mm is 70 cm and, less the offset of 3, row 67. 453 mm is not a whole centimetre,
            // so row 43 gets 35 litres added. 12 mm lies inside the offset and counts as row 0,
            // and 1250 mm runs past the table and is held at row 119.
            Assert.StartsWith("190," + (Monitor.Litres(67) - below) + ",70,", lines[190]);
            Assert.StartsWith("360," + (Monitor.Litres(43) + 35 - below) + ",45.3,", lines[360]);
            Assert.StartsWith("90," + (Monitor.Litres(0) - below) + ",1.2,", lines[90]);
            Assert.StartsWith("290," + (Monitor.Litres(119) - below) + ",125,", lines[290]);
            // Besides the four days set above, every day reports 0 litres.
            Assert.Equal(361, lines.Skip(1).Count(line => line.Split(',')[1] == "0"));
            Assert.StartsWith("190," + Monitor.Litres(67) + ",70,", File.ReadAllLines(dump + ".outlet0")[190]);
        }

        [Fact]
        public void ShowsLiveDataTheMonitorSendsByItself()
        {
            using (Monitor monitor = new Monitor(Monitor.WithTable(120, 3, 9), ullage: 40, celsius: "21.5"))
                Ui.Run(ui =>
                {
                    Thread.Sleep(7000);    // frames the monitor sent while no one listened are not taken for answers
                    frmPCInterface form = ui.OpenConnected();
                    Assert.Empty(ui.Messages);
                    Assert.True(ui.WaitFor(() => Ui.Find<TextBox>(form, "txtLiveData").Text == "40", 15000));
                    Assert.Equal("21.7", Ui.Find<TextBox>(form, "txtLiveTempData").Text);
                    int below = Monitor.Litres(120 - 9);
                    // With ullage 40 and sensor offset 3, the level comes from row 37, and the
                    // capacity from row 0, both less the litres below the outlet.
                    Assert.Equal((Monitor.Litres(37) - below).ToString(), Ui.Find<TextBox>(form, "txtLiveLevel").Text);
                    Assert.Equal((Monitor.Litres(0) - below).ToString(), Ui.Find<TextBox>(form, "txtLiveCapacity").Text);

                    monitor.Put(new byte[] { 0x53, 0x49, 0x00, 0x00 }.Concat(new byte[800]).ToArray());    // length 0, longer than the buffer
                    // Once the oversized zero-length frame has been sent, the text box is cleared,
                    // so seeing "40" again proves that live reading has started up again.
                    Ui.Find<TextBox>(form, "txtLiveData").Text = "";
                    Assert.True(ui.WaitFor(() => Ui.Find<TextBox>(form, "txtLiveData").Text == "40", 10000));
                });
        }
    }
}
