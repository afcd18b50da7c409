/*
 * Drives a Windows Forms front end for a USB-attached tank monitor. A timer watches the COM port
 * list and opens the selected port, and request frames built by SendReceiveDataFromUnit then read
 * or write the unit's settings block and lookup table. Replies fill a 768-byte buffer byte by byte
 * on the serial port's thread; ParseIncomingData validates them, and the buffer, its write
 * position and the DataReceived flag are shared between the two threads under ReceiveLock. The
 * lookup grid can be loaded from and saved to CSV, and the unit's 365-day history can be turned
 * into litres and written to CSV. Firmware updates stop port polling and run a bundled bootloader
 * tool for break, program and restart, with ReturnString carrying its latest output from the
 * process event handlers to polling loops. SetLanguage must run first at load because it replaces
 * the built-in message texts with those from a .resx file.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Management;
using System.Resources;
using System.Globalization;
using System.Reflection;

namespace CyroFen
{
    public partial class frmPCInterface : Form
    {
        /// <summary>
        /// Only builds the designer controls; hooking the serial event, opening the log and
        /// starting the port timer are left to frmPCInterface_Load.
        /// </summary>
        public frmPCInterface()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Built-in English texts for popups, dialogs and tooltips. SetLanguage overwrites each of
        /// them from the selected .resx file at load. If it throws partway, the fields it has not
        /// reached keep these values, and a key missing from the file leaves its field null because
        /// ResourceManager.GetString returns null for unknown names.
        /// </summary>
        string InitialPopup = "This program will allow you to change the Tank settings and upgrade the firmware on your Monitor.\r\n\r\nYou do not need to remove the sensor from your tank.\r\n\r\nPlease ensure that the USB drivers are already installed (available on the website).\r\n\r\nPlug the Monitor into a spare USB port and then press the button to proceed.";
        string CommunicationError = "Error communicating with monitor";
        string FWUpdateComplete = "Update Complete";        
        string FWUpdateFailed = "Update failed - Code: ";
        string PleaseEnterNumericValue = "Error, Please enter a numeric value";
        string PleaseEnterNumericValue10000 = "Error, Please enter a numeric value less than 10000";
        string SaveLookupToPC = "Do you wish to save Lookup Table to PC?";
        string FileErrorConnectionError = "File error or connection error";
        string CannotSaveEmptyLookup = "You cannot save an empty lookup table";
        string FWUpdateCompleteLegacy = "Update Complete!\r\n\r\nYou DO NOT need to re-synch the transmitter to the receiver.\r\n\r\nPlease set the correct time on the monitor.\r\n\r\nYou DO NOT need to reconfigure the device settings.";
        /// <summary>
        /// Shown by InitiateBreak only when the unit did not answer the reset request, so the user
        /// must start the monitor's update mode by hand; OK continues the update and Cancel aborts
        /// it.
        /// </summary>
        string FWPutMonitorIntoUpdateMode = "Please put monitor into Update Mode:\r\n\r\n" +
                "a) Ensure you are viewing the home screen.\r\n" +
                "b) Cancel from \"Lrn\" mode (if applicable) by pressing any key.\r\n" +
                "c) Hold ENTER for 20 seconds.\r\n" +
                "d) The monitor will beep 5 times and then the screen will go blank.\r\n" +
                "e) Press OK to complete the update.";
        string FWUpdateCancelled = "Error: Update cancelled";
        string FWFileNotFound = "Error: Firmware File not found";
        string FWProgrammingFailure = "Error: Programming failure, check connection and try again";
        string FWBoorloaderNotFound = "Error: bootloader not found";
        string FWCannotConnectToPort = "Error: Could not connect to port";
        string LookupNeeds50Rows = "Error, Lookup table needs at least 50 rows";
        string ErrorOccured = "Error occured";
        string CSVFormatting = "Warning, please ensure the CSV file is properly formatted";
        string CSVFormattingWarning = "Error, CSV file must be correctly formatted";
        string FirstColumnIncorrect = "Error, first column has an incorrect row (";
        string SecondColumnIncorrect = "Error, second column has an incorrect row (";
        string Error300RowsOnly = "Error, the lookup table can be a maximum of 300 elements only";
        string OutletOffsetTooLarge = "Error, Sensor Offset or Outlet Height is too large";
        string TankLagend_Litres = " Litres, ";
        string TankLegend_CM = " cm high";
        string LoadLookupTitle = "Load lookup table from .csv file";
        string SaveLookupTitle = "Save Lookup Table to .csv file";
        string CSVFilename = "Lookup.csv";
        string CSVFilenameFilter = "Csv Files |*.csv";
        string LoadHexFileTitle = "Load HEX file";
        string LoadHexFileName = "Firmware.hex";
        string LoadHexFileFilter = "Hex Files |*.hex";
        string DumpHistoryTitle = "Save reading history to .csv file";
        string DumpCSVFileName = "DataDump.csv";
        string ToolTipDeviceConnected = "USB device is connected";
        string ToolTipDeviceDisconnected = "USB device is disconnected";
        string ToolTipDeviceConnectError = "Error - USB device could not connect";
        string DataDumpPopup = "Do you want to save the entire data memory to file?";

        /// <summary>
        /// Rebuilt by CompareComPorts whenever the number of ports changes; its entries are added
        /// to cboUSBPort in the same order, so an index in this list is also the combo box index.
        /// </summary>
        List<COMPortInfo> MycomPortInfoList = new List<COMPortInfo>();

        /// <summary>
        /// Starts at zero so the first timer tick fills the port list whenever at least one port
        /// exists.
        /// </summary>
        int ComPortCount = 0;

        /// <summary>
        /// Latest bootloader output: the stdout handler replaces it with each new line and the
        /// stderr handler appends to it. InitiateBreak, ProgramUnit and RestartUnit reset it to
        /// empty before starting the tool and then search it for marker phrases.
        /// </summary>
        string ReturnString = "";
        /// <summary>
        /// Read from settings at load, changed by btnLoadFirmware_Click and written back to
        /// settings when the form closes; btnUpdate_Click checks that the file exists before using
        /// it.
        /// </summary>
        string FirmwarePath = "";

        /// <summary>
        /// DataReceived is raised by SerialDataReceived when a whole frame is in the buffer and is
        /// always cleared by ParseIncomingData. ConnectionMessageDisplayed stops repeated
        /// OpenConnection failures from the timer showing the same popup again, until
        /// CloseConnection or the refresh button clears it.
        /// </summary>
        bool DataReceived = false, ConnectionMessageDisplayed = false;

        /// <summary>
        /// Holds one incoming frame starting at byte 0; bytes 2 and 3 give the frame's total length
        /// big-endian, including the two CRC bytes at its end. A frame must complete before the
        /// 768th byte is stored, since the receive handler resets when the write position reaches
        /// the end.
        /// </summary>
        byte[] ReceivedSerialByteArray = new byte[768];
        int ArrayPos = 0;
        readonly object ReceiveLock = new object();     // the buffer, ArrayPos and DataReceived are shared with the serial port's thread

        /// <summary>
        /// Opened in frmPCInterface_Load, written by the update steps and the bootloader output
        /// handlers, closed in frmPCInterface_FormClosing.
        /// </summary>
        StreamWriter log;

        /// <summary>
        /// ResourceManager that reads loose .resx files from a folder at run time instead of
        /// compiled resources, so the language files in the Resources folder are read directly.
        /// </summary>
        public class ResxResourceManager : ResourceManager
        {
            public ResxResourceManager(string baseName, string resourceDir)
            {
                // After the implicit parameterless base constructor has run, reflection finds the
                // base class's non-public constructor taking a base name, a directory and a
                // resource-set type, and invokes it on this same instance. This gives a file-based
                // manager that builds its sets with ResXResourceSet. If the lookup finds no match,
                // constructor is null and the call throws, which SetLanguage catches.
                Type[] parTypes = new Type[] { typeof(string), typeof(string), typeof(Type) };
                object[] param = new object[] { baseName, resourceDir, typeof(ResXResourceSet) };

                Type baseType = this.GetType().BaseType;
                ConstructorInfo constructor = baseType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, parTypes, null);
                constructor.Invoke(this, param);
            }

            /// <summary>
            /// The file-based lookup names files with a .resources extension; swapping it means,
            /// for example, that base name DefaultLanguage is looked up as DefaultLanguage.resx in
            /// the resource folder.
            /// </summary>
            protected override string GetResourceFileName(CultureInfo culture)
            {
                string result = base.GetResourceFileName(culture);
                return result.Replace(".resources", ".resx");
            }
        }        
        /// <summary>
        /// Order matters here. SetLanguage runs first so the first-run popup and every later
        /// message use the loaded texts. The receive handler is attached before any port can be
        /// opened. timer1 is enabled last, so port polling only starts once the log, firmware path
        /// and debug panel are set up.
        /// </summary>
        private void frmPCInterface_Load(object sender, EventArgs e)
        {
            SetLanguage();

            this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(SerialDataReceived);
            Debug.WriteLine("GALNOLIA PC Comms");

            // Both branches leave the log open for appending, so entries from earlier runs are
            // kept.
            if (!File.Exists("logfile.txt"))
                log = new StreamWriter("logfile.txt");
            else
                log = File.AppendText("logfile.txt");

            FirmwarePath = ConfigSettings.ReadSetting("FirmwarePath");
            // progressBar1's Text serves as the firmware file label; the full file name goes into
            // the tooltip before the shown text is cut to its first 50 characters.
            progressBar1.Text = Path.GetFileName(FirmwarePath);

            toolTip1.SetToolTip(progressBar1, progressBar1.Text);
            if (progressBar1.Text.Length > 50)
                progressBar1.Text = progressBar1.Text.Substring(0, 50);

            HeaderPicture.ImageLocation = Application.StartupPath + "/EcoMonitorLogo.jpg";

            // The debug group is shown only when the DebugVersion setting is exactly the string
            // True; any other value, including a missing one, hides it.
            if (ConfigSettings.ReadSetting("DebugVersion") == "True")
            {
                this.grpDebug.Visible = true;
                this.grpDebug.BringToFront();
            }
            else
                this.grpDebug.Visible = false;

            // The welcome popup appears until RunAlready has been written as True, which happens
            // right after it is shown once.
            if (ConfigSettings.ReadSetting("RunAlready") != "True")
            {
                MessageBox.Show(InitialPopup, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                ConfigSettings.WriteSetting("RunAlready", "True");
            }
            timer1.Enabled = true;
        }
      
        /// <summary>
        /// Every tick first rebuilds the port list if the count changed, then opens or closes the
        /// connection for the current selection. OpenConnection does nothing when the port is
        /// already open. While the unit stays silent, each tick retries but shows the error popup
        /// only once.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.CompareComPorts();
            this.ConnectDisconnectComPort();
        }

        // COM Port identification. Due to PC USB port being able to report devices unexpectedly when it suspects one has been inserted, we only refresh
        // our list if a new COM port has appeared. We don't know which one may be disconnected.
        private void CompareComPorts()
        {
            // Only the number of ports is compared; when it changes in either direction, the whole
            // list and combo box are rebuilt and the selection is recomputed.
            if (System.IO.Ports.SerialPort.GetPortNames().Length != ComPortCount)
            {
                ComPortCount = System.IO.Ports.SerialPort.GetPortNames().Length;
                MycomPortInfoList = COMPortInfo.GetCOMPortsInfo();
                // The update button stays disabled unless a port matching the description filter
                // below is found.
                btnUpdate.Enabled = false;
                cboUSBPort.Items.Clear();
                // Stays -1 when no port matches, so the selection is cleared after the loop and
                // ConnectDisconnectComPort then closes the connection. When several descriptions
                // match, the last one found is selected.
                int ComIndex = -1;
                foreach (COMPortInfo comPort in MycomPortInfoList)
                {
                    Debug.WriteLine(string.Format("{0} – {1}", comPort.Name, comPort.Description));
                    cboUSBPort.Items.Add(new ComboItem(comPort.Description, comPort.Name));
                    // Only ports whose description contains this substring are selected
                    // automatically and enable the update button.
                    if (comPort.Description.IndexOf("CP210x") > -1)     
                    {
                        ComIndex = MycomPortInfoList.IndexOf(comPort);
                        btnUpdate.Enabled = true;
                        cboUSBPort.SelectedIndex = ComIndex;
                    }
                    // Lets the form repaint while each entry is added.
                    Application.DoEvents();
                }
                // Repeated after the loop so the no-match case also applies -1 and leaves nothing
                // selected.
                cboUSBPort.SelectedIndex = ComIndex;
            }
        }

        /// <summary>
        /// True when bit bitno of var is 1; for example testBit(0x10, 4) is true and testBit(0x10,
        /// 3) is false.
        /// </summary>
        private bool testBit(byte var, byte bitno)
        {
            return ((var & (1 << bitno)) != 0);
        }

        /// <summary>
        /// Returns var with bit bitno set; the compound assignment only changes the local copy, so
        /// callers must store the result, as in bitSet(0x01, 3) giving 0x09.
        /// </summary>
        private byte bitSet(byte var, byte bitno)
        {
            return var |= (byte)(1 << bitno);
        }

        /// <summary>
        /// Sets or clears one bit of an int: SetBit(0x0A, 1, false) gives 0x08 and SetBit(0x08, 0,
        /// true) gives 0x09.
        /// </summary>
        private static int SetBit(int i, int index, Boolean on)
        {
            if (on)
                return i | (1 << index);
            else
                return i & ~(1 << index);
        }
        
        // This function is called every time a char is available in the serial port receive buffer (therefore the port must be opened)
        // We leave it to the firmware to start and finish the data reception 
        private void SerialDataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Runs on the serial port's thread, not the UI thread. Each call reads one byte into
            // the buffer. A frame is accepted only while byte 0 equals 0x53; otherwise the
            // position is reset and everything waiting in the port is discarded. Once the stored
            // count reaches the big-endian length in bytes 2 and 3, DataReceived is raised for
            // ParseIncomingData. Exceptions from the read, such as on a port being closed, are
            // ignored.
            try
            {
                // The lock is reentrant, so the recursive call below can take it again while this
                // call still holds it.
                lock (ReceiveLock)
                {
                    // Get next array byte in the buffer
                    ReceivedSerialByteArray[ArrayPos++] = (byte)serialPort1.ReadByte();

                    // Example: a frame starting 53 xx 02 99 declares 0x0299 = 665 bytes, so
                    // DataReceived is raised when the 665th byte has been stored.
                    if ((ReceivedSerialByteArray[0] == 0x53) && (ArrayPos < ReceivedSerialByteArray.Length))
                    {
                        int length = ReceivedSerialByteArray[2] << 8;
                        length += ReceivedSerialByteArray[3];
                        // Until bytes 2 and 3 have arrived they hold zeros after ClearRXBuffer,
                        // and the length > 0 test keeps such a zero value from completing a frame
                        // after one byte.
                        if ((ArrayPos >= length) && (length > 0))
                        {
                            DataReceived = true;
                            ArrayPos = 0;
                        }
                        else
                            if (serialPort1.BytesToRead > 0)
                                SerialDataReceived(sender, e);
                    }
                    else
                    {
                        // Reached when the first byte is not 0x53 or the buffer is full; the
                        // partial frame and any input still queued in the port are dropped.
                        ArrayPos = 0;
                        serialPort1.DiscardInBuffer();
                        DataReceived = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks the frame flagged by SerialDataReceived: start byte, nonzero length, and a CRC
        /// computed over every byte except the last two, which must equal those two bytes read
        /// big-endian. A valid frame is echoed in hex to the console and returns true; anything
        /// else returns false. The finally block clears DataReceived on every path, so a frame is
        /// handled at most once. Callers hold ReceiveLock.
        /// </summary>
        private bool ParseIncomingData()
        {
            try
            {
                if (DataReceived)
                {
                    if (ReceivedSerialByteArray[0] == 0x53)
                    {
                        int length = ReceivedSerialByteArray[2] << 8;
                        length += ReceivedSerialByteArray[3];
                        if (length > 0)
                        {
                            // For a 22-byte frame the CRC sits in bytes 20 and 21 and is checked
                            // over bytes 0 to 19.
                            UInt16 ReceivedCRC = (UInt16)(ReceivedSerialByteArray[length - 2] << 8);
                            ReceivedCRC += ReceivedSerialByteArray[length - 1];
                            if (ReceivedCRC == CalcCRC.GetCRC(ReceivedSerialByteArray, length - 2))
                            {
                                txtConsole.AppendText("\r\n<--- ");
                                for (int Index = 0; Index < length; Index++)
                                    txtConsole.AppendText(ReceivedSerialByteArray[Index].ToString("X2"));
                                // Firmware added live data UT
                                if (testBit(ReceivedSerialByteArray[5],4))        
                                {
                                    int data = ReceivedSerialByteArray[14] << 8;
                                    data += ReceivedSerialByteArray[15];
                                    this.txtLiveData.Text = data.ToString();    // This is UT with Float adjustment
                                    // get temperature °F value into [Degrees -40 to 215]
                                    int temp = ReceivedSerialByteArray[13] - 40;
                                    // Example: byte 13 holding 108 gives 68 here, which is passed
                                    // to the converter and shown with one decimal place.
                                    this.txtLiveTempData.Text = ConvertTemp.ConvertFahrenheitToCelsius(temp).ToString("0.0");

                                    // Only a 22-byte frame has level and capacity in bytes 16 to
                                    // 19; shorter live frames update ullage and temperature alone
                                    // and leave the other boxes as they were.
                                    if (length == 22)
                                    {
                                        lblSensorLevel.Visible = true;
                                        lblSensorCapacity.Visible = true;
                                        txtLiveLevel.Visible = true;
                                        txtLiveCapacity.Visible = true;
                                        lblLiveDataLevelLitres.Visible = true;
                                        lblLiveDataCapacityLitres.Visible = true;
                                        int data1 = ReceivedSerialByteArray[16] << 8;
                                        data1 += ReceivedSerialByteArray[17];
                                        this.txtLiveLevel.Text = data1.ToString();    // This is UT with Zero adjustment
                                        int data2 = ReceivedSerialByteArray[18] << 8;
                                        data2 += ReceivedSerialByteArray[19];
                                        this.txtLiveCapacity.Text = data2.ToString();    // This is CA
                                    }
                                    // Zeroing here applies only to live frames; other valid frames
                                    // stay in the buffer so SendReceiveDataFromUnit can copy its
                                    // reply bytes from it.
                                    ClearRXBuffer();
                                }
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            finally
            {
                DataReceived = false;
            }
        }

        /// <summary>
        /// Enabled by OpenConnection after a successful connect and disabled by CloseConnection, so
        /// unsolicited frames such as live readings are displayed between commands. Holding
        /// ReceiveLock keeps the receive handler from writing into the buffer while it is parsed.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            lock (ReceiveLock)
                ParseIncomingData();
        }
                      
        /// <summary>
        /// Zeroes the whole buffer and rewinds the write position; since the lock is reentrant,
        /// this may be called while the caller already holds it.
        /// </summary>
        private void ClearRXBuffer()
        {
            lock (ReceiveLock)
            {
                for (int Index = 0; Index < ReceivedSerialByteArray.Length; Index++)
                    ReceivedSerialByteArray[Index] = 0x00;
                ArrayPos = 0;
            }
        }

        /// <summary>
        /// Sends one request frame and waits for the reply. The frame holds a fixed two-byte
        /// header, the total length in bytes 2 and 3, a revision in byte 4, control bits in byte 5,
        /// time in 6 to 8, start and end address in 9 to 12, then any payload and a two-byte CRC.
        /// Returns the reply bytes from offset 13 covering StartAddress to EndAddress inclusive,
        /// but only when no payload was sent and a valid reply arrived in time; otherwise null.
        /// Acks receives byte 5 of a valid reply. WaitTime is recomputed from the addresses.
        /// </summary>
        private byte[] SendReceiveDataFromUnit(int StartAddress, int EndAddress, int WaitTime, byte[] DataToSend, bool ForceRecalculate, bool ForceReset, ref byte Acks)
        {
            int DataLength = 0;
            if (DataToSend != null)
                DataLength = DataToSend.Length;

            // 13 header bytes plus 2 CRC bytes; a 10-byte payload gives 25 bytes and length bytes
            // 00 19.
            byte[] SingleSendbyteArray = new byte[15 + DataLength];

            SingleSendbyteArray[0] = 0x53;
            SingleSendbyteArray[1] = 0x49;
            SingleSendbyteArray[2] = (byte)(SingleSendbyteArray.Length >> 8);
            SingleSendbyteArray[3] = (byte)SingleSendbyteArray.Length;
            SingleSendbyteArray[4] = 0x01;  // REV

            // Bit 0 carries the PC's hour, minute and second in bytes 6 to 8; when unchecked those
            // bytes stay zero.
            if (chkSendDateTime.Checked)
            {
                SingleSendbyteArray[5] = bitSet(SingleSendbyteArray[5], 0);
                SingleSendbyteArray[6] = (byte)System.DateTime.Now.Hour;
                SingleSendbyteArray[7] = (byte)System.DateTime.Now.Minute;
                SingleSendbyteArray[8] = (byte)System.DateTime.Now.Second; 
            }

            // controls: 5.1:Force Reset, 5.2:Form contains data, 5.3:Forced Recalculate
            if (ForceReset)
                SingleSendbyteArray[5] = bitSet(SingleSendbyteArray[5], 1);
            if (ForceRecalculate)
                SingleSendbyteArray[5] = bitSet(SingleSendbyteArray[5], 3);

            SingleSendbyteArray[9] = (byte)(StartAddress >> 8);
            SingleSendbyteArray[10] = (byte)StartAddress;
            SingleSendbyteArray[11] = (byte)(EndAddress >> 8);
            SingleSendbyteArray[12] = (byte)EndAddress;

            if (DataLength > 0)
            {
                SingleSendbyteArray[5] = bitSet(SingleSendbyteArray[5], 2);
                for (int Index = 0; Index < DataToSend.Length; Index++)
                    SingleSendbyteArray[13 + Index] = DataToSend[Index];                
            }         

            // Computed over every byte but the last two, which are still zero here, and stored
            // high byte first, the same layout ParseIncomingData checks on replies.
            UInt16 CRC = CalcCRC.GetCRC(SingleSendbyteArray, SingleSendbyteArray.Length - 2);
            SingleSendbyteArray[SingleSendbyteArray.Length - 2] = (byte)(CRC >> 8);
            SingleSendbyteArray[SingleSendbyteArray.Length - 1] = (byte)(CRC & 0xFF);

            txtConsole.AppendText("\r\n---> ");
            for (int Index = 0; Index < SingleSendbyteArray.Length; Index++)
                txtConsole.AppendText(SingleSendbyteArray[Index].ToString("X2"));
            // The CRC is printed once more after the dump, so the console shows it twice for each
            // request.
            txtConsole.AppendText(CRC.ToString("X2"));
            // Emptying the buffer and clearing the flag before writing makes sure only bytes
            // arriving after this request can count as its reply.
            ClearRXBuffer();
            DataReceived = false;
            serialPort1.Write(SingleSendbyteArray, 0, SingleSendbyteArray.Length);

            // Waits up to 100 x 10 ms = 1 s for the output buffer to drain, pumping window
            // messages meanwhile.
            for (int Index = 0; Index < 100; Index++)
            {
                System.Threading.Thread.Sleep(10);
                Application.DoEvents();
                if (serialPort1.BytesToWrite == 0)
                    break;
            }

            // Special case for reset system - breaks the connection
            if (ForceReset)
            {
                // The break is left asserted when this returns, and InitiateBreak closes the port
                // straight after. No reply is waited for, so the call normally returns null.
                System.Threading.Thread.Sleep(1);
                serialPort1.BreakState = true;
                System.Threading.Thread.Sleep(1000); // Wait for half the watchdog reset time to clear the break
            }
            else
            {           
                // Example: addresses 0 to 649 give (150 + 649) / 10 = 79 polls of 5 ms, about 0.4
                // s; 0 to 49 gives 19 polls, about 0.1 s. The loop sleeps without pumping
                // messages, so the form does not repaint while it waits.
                WaitTime = 150 + (EndAddress - StartAddress);
                WaitTime /= 10;
                for (int Index = 0; Index < WaitTime; Index++)
                {                
                    if (DataReceived)
                        break;
                    System.Threading.Thread.Sleep(5);
                }
            }

            byte[] ReturnedData = null; 

            // Parsing and copying happen under the lock so the receive thread cannot overwrite the
            // reply in between.
            lock (ReceiveLock)
            {
                if (DataReceived)
                {
                    if (ParseIncomingData())
                    {
                        Acks = ReceivedSerialByteArray[5];
                        if (DataLength == 0)
                        {
                            // Example: StartAddress 50 and EndAddress 649 copy 600 bytes starting
                            // at reply offset 13.
                            if (StartAddress <= EndAddress)
                            {
                                ReturnedData = new byte[EndAddress - StartAddress + 1];
                                Array.Copy(ReceivedSerialByteArray, 13, ReturnedData, 0, EndAddress - StartAddress + 1);
                                return ReturnedData;
                            }
                        }
                    }           
                }
            }
            return null;
        }

        private void btnClearScreen_Click(object sender, EventArgs e)
        {
            txtConsole.Clear();
        }

        /// <summary>
        /// Unpacks a settings block read from address 0. Bytes 6 and 7 give the table's row count,
        /// byte 39 the sensor offset and byte 40 the outlet height. From byte 50, each row is a
        /// big-endian 16-bit litre value. The 650 bytes read by the callers hold at most (650 - 50)
        /// / 2 = 300 rows, the same limit btnLoadLookup_Click enforces. Column 0 of the grid
        /// receives the row index.
        /// </summary>
        private void DownloadSettings(byte[] DownloadArray)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    int FileLength = (DownloadArray[6] << 8) + DownloadArray[7];
                    // Maxima are set before the values because a NumericUpDown rejects a value
                    // above its Maximum with an exception; for 200 rows both maxima become 95. An
                    // out-of-range byte 39 or 40 still throws, and the catch below then leaves the
                    // grid as it was.
                    UpdateSpinEditMaxValues(FileLength);

                    spnChangeSensorOffset.Value = DownloadArray[39];
                    spnChangeOutlet.Value = DownloadArray[40];
                    this.UllageSliceDataGrid.Rows.Clear();
                    for (int Index = 0; Index < FileLength; Index++)
                    {
                        // Example: bytes 50 and 51 holding 13 88 give 0x1388 = 5000 for row 0.
                        int column2value = (DownloadArray[50 + Index * 2] << 8) + DownloadArray[50 + (Index * 2) + 1];
                        String[] row = new String[] { 
                                Index.ToString(), 
                                column2value.ToString() 
                            };                        
                        this.UllageSliceDataGrid.Rows.Add(row);
                    }
                    // The label shows the first row's litre value and the row count as a height in
                    // centimetres; with no rows the index throws and the catch below only writes
                    // to the console.
                    lblItems.Text = UllageSliceDataGrid.Rows[0].Cells[1].Value.ToString() + " " + TankLagend_Litres + ", " + UllageSliceDataGrid.Rows.Count.ToString() + TankLegend_CM;
                }
                catch (Exception an)
                {
                    Console.WriteLine("The file could not be read:");
                    Console.WriteLine(an.Message);
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads addresses 0 to 649, the settings block plus up to 300 table rows, and fills the
        /// grid and spinners from them. A missing reply, or a first byte other than 0xCC, stops
        /// with the communication error before anything on the form changes.
        /// </summary>
        private void btnDownloadLookup_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    byte ack = 0;
                    byte[] ReceivedData = SendReceiveDataFromUnit(0, 649, 50, null, false, false, ref ack);
                    if ((ReceivedData == null) || (ReceivedData[0] != 0xCC))
                    {
                        MessageBox.Show(CommunicationError);
                        return;
                    }
                    DownloadSettings(ReceivedData);
                }
                catch (Exception an)
                {
                    Console.WriteLine("The file could not be read:");
                    Console.WriteLine(an.Message);
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Only the litres column is checked. Text that is not an integer, or is above 10000,
        /// cancels the edit so the cell keeps focus until corrected. 10000 itself is accepted, and
        /// that cap keeps every value within the 16 bits btnUploadLookup_Click packs per row.
        /// </summary>
        private void UllageSliceDataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                int newInteger;
                if (!int.TryParse(Convert.ToString(e.FormattedValue), out newInteger))
                {
                    e.Cancel = true;
                    MessageBox.Show(PleaseEnterNumericValue);
                }
                else
                {
                    if (Convert.ToInt32(e.FormattedValue) > 10000)
                    {
                        e.Cancel = true;
                        MessageBox.Show(PleaseEnterNumericValue10000);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the grid as a CSV whose first line starts with ';', so btnLoadLookup_Click skips
        /// it when reading back. Column 0 is written as the row index rather than the cell's text,
        /// so saved rows are always numbered from 0 upward.
        /// </summary>
        private void btnSaveLookup_Click(object sender, EventArgs e)
        {
            if (this.UllageSliceDataGrid.Rows.Count > 0)
            {
                if (MessageBox.Show(SaveLookupToPC, "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {                    
                    saveFileDialog1.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\LookupTables";
                    saveFileDialog1.Title = SaveLookupTitle;
                    saveFileDialog1.FileName = CSVFilename;
                    saveFileDialog1.Filter = CSVFilenameFilter;
                    saveFileDialog1.DefaultExt = "*.csv";
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            using (StreamWriter file = new StreamWriter(saveFileDialog1.FileName, false))
                            {
                                file.Write(";Ullage,Litres\r\n");
                                for (int Index = 0; Index < UllageSliceDataGrid.Rows.Count; Index++)
                                {
                                    file.Write(Index.ToString());
                                    file.Write(',');
                                    file.Write(UllageSliceDataGrid.Rows[Index].Cells[1].Value.ToString());
                                    file.Write("\r\n");
                                }
                                file.Flush();
                                file.Close();
                            }
                        }
                        catch
                        {
                            MessageBox.Show(FileErrorConnectionError);
                        }
                    }
                }
            }
            else
                MessageBox.Show(CannotSaveEmptyLookup);
        }

        /// <summary>
        /// Runs on a thread-pool thread for each line the bootloader writes to stdout. Empty lines
        /// and the final null are skipped. Any other line is logged and replaces ReturnString, so
        /// the polling loops only see the most recent stdout line plus any stderr text appended
        /// after it.
        /// </summary>
        private void SortOutputHandler(object sendingProcess, System.Diagnostics.DataReceivedEventArgs outLine)
        {
            // Collect the bootloader output.
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                System.Diagnostics.Debug.WriteLine(outLine.Data);
                log.WriteLine(outLine.Data);
                ReturnString = outLine.Data + "\r\n";
            }
        }    

        /// <summary>
        /// Error lines are appended rather than assigned, so they build up until the next stdout
        /// line replaces the whole string.
        /// </summary>
        private void ErrorOutputHandler(object sendingProcess, System.Diagnostics.DataReceivedEventArgs outLine)
        {
            // Collect the bootloader error output.
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                System.Diagnostics.Debug.WriteLine(outLine.Data);
                log.WriteLine(outLine.Data);
                ReturnString += (outLine.Data + "\r\n");
            }
        }   

        /// <summary>
        /// Runs the firmware update in a fixed order: InitiateBreak, ProgramUnit,
        /// RestartUnit(false) and then RestartUnit(true), each only after the one before succeeds.
        /// timer1 is stopped first so port polling cannot reopen the port while the bootloader tool
        /// is using it. Whatever the outcome, the button and timer are restored and the connection
        /// reopened; ConnectionMessageDisplayed is set true beforehand so a failed reopen shows no
        /// popup.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {            
            string Filename = FirmwarePath;
            if (!File.Exists(Filename))
            {
                MessageBox.Show(FWFileNotFound);
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceConnected);
            btnUpdate.Enabled = false;
            progressBar1.Value = 0;
            timer1.Enabled = false;

            log.WriteLine(System.DateTime.Now.ToString() + "FW Ver-" + progressBar1.Text);
            log.WriteLine("Initiating Break...");
            Application.DoEvents();
            if (InitiateBreak())
            {
                log.WriteLine("Programming Monitor...");
                // ProgramUnit passes the path to the tool in quotes, so a path containing spaces
                // stays one argument.
                if (ProgramUnit(Filename))
                {
                    log.WriteLine("Restarting Monitor");
                    System.Threading.Thread.Sleep(500);
                    Application.DoEvents();
                    if (RestartUnit(false))
                    {
                        // The second restart's result is not used; with Mode true, RestartUnit
                        // always returns false.
                        RestartUnit(true);
                        toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceDisconnected);
                        log.WriteLine("Update complete!!");
                        MessageBox.Show(FWUpdateCompleteLegacy, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }           
            }
            btnUpdate.Enabled = true;
            timer1.Enabled = true;
            this.Cursor = Cursors.Default;
            System.Threading.Thread.Sleep(300);
            ConnectionMessageDisplayed = true;
            this.OpenConnection();
        }
        
        /// <summary>
        /// Gets the unit into its bootloader. If the port is open, it tries a one-byte read of
        /// address 0; when that reply's first byte is 0xCC, a reset request follows that leaves the
        /// line in break. The port is then closed and the bootloader tool started with /a on the
        /// selected port. Returns true once the output contains "BREAK asserted", after asking the
        /// user to start update mode by hand if the unit never answered. Returns false on an open
        /// error, cancel, tool exit or exception.
        /// </summary>
        private bool InitiateBreak()
        {
            Process myProcess = null;
            bool started = false;
            try
            {
                // With nothing selected, item is null and building the arguments throws; the catch
                // then shows the error icon and the method returns false.
                ComboItem item = (ComboItem)this.cboUSBPort.SelectedItem;
                byte ack = 0;
                byte[] ClearResetData = null;
                if (this.serialPort1.IsOpen)
                {
                    ClearResetData = SendReceiveDataFromUnit(0, 0, 50, null, false, false, ref ack);
                    if (ClearResetData != null)
                    {
                        if (ClearResetData[0] == 0xCC)
                            SendReceiveDataFromUnit(0, 0, 50, null, false, true, ref ack);
                    }
                }
                // Closing the port frees it for the bootloader tool; it also disables the device
                // controls and stops timer2.
                this.CloseConnection();
                ReturnString = "";
                myProcess = new Process();
                myProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\BootLoader";
                myProcess.StartInfo.FileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\BootLoader\\AN1310cl.exe";
                myProcess.StartInfo.Arguments = "/d " + item.m_Name + " /b 115200 /a";
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.RedirectStandardInput = true;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.EnableRaisingEvents = true;
                myProcess.OutputDataReceived += new DataReceivedEventHandler(SortOutputHandler);
                myProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorOutputHandler);
                started = myProcess.Start();
                myProcess.BeginOutputReadLine();
                myProcess.BeginErrorReadLine();

                // Each pass reads HasExited once, then checks ReturnString after a 100 ms pause,
                // so a tool that exits still gets one final look at its output before the loop
                // ends.
                while (true)
                {
                    bool exited = myProcess.HasExited;
                    if (exited)
                        myProcess.WaitForExit();    // its last lines reach ReturnString first
                    if (ReturnString != null)
                    {
                        System.Threading.Thread.Sleep(100);

                        if (ReturnString.IndexOf("Could not open") > -1)
                        {
                            MessageBox.Show(CommunicationError, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        if (ReturnString.IndexOf("BREAK asserted") > -1)
                        {
                            // ClearResetData is null when the port was closed or the unit did not
                            // answer, so no software reset was sent and the user has to put the
                            // monitor into update mode before programming.
                            if (ClearResetData == null)
                            {
                                if (MessageBox.Show(FWPutMonitorIntoUpdateMode, "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                                    return true;
                                MessageBox.Show(FWUpdateCancelled, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                            // Returning from inside the loop still runs the finally block, which
                            // kills the tool if it has not exited and disposes it.
                            return true;                            
                        }
                    }
                    if (exited)
                        break;
                }
            }
            catch
            {
                lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionError;
                toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceConnectError);
            }
            finally
            {
                if (myProcess != null)
                {
                    if (started && !myProcess.HasExited)
                        myProcess.Kill();
                    myProcess.Dispose();
                    myProcess = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the bar to a step from 1 to 16 according to the address text ProgramUnit extracted
        /// from the tool's output. Matching is exact and case-sensitive on the text with spaces and
        /// line breaks removed; text not listed leaves the bar where it was. Several addresses
        /// share a step, and the listed values do not rise steadily, so the order in which lines
        /// arrive decides how the bar moves.
        /// </summary>
        private void UpdateProgress(string Pos)
        {
            switch (Pos)
            {
                case "7800":
                    progressBar1.Value = 1;
                    break;   
                case "6400":
                    progressBar1.Value = 1;
                    break;
                case "5400":
                    progressBar1.Value = 2;
                    break;
                case "4400":
                    progressBar1.Value = 3;
                    break;
                case "3400":
                    progressBar1.Value = 3;
                    break;
                case "2400":
                    progressBar1.Value = 4;
                    break;
                case "1400":
                    progressBar1.Value = 5;
                    break;
                case "400":
                    progressBar1.Value = 5;
                    break;
                case "0":
                    progressBar1.Value = 6;
                    break;
                case "7C0":
                    progressBar1.Value = 7;
                    break;
                case "F80":
                    progressBar1.Value = 7;
                    break;
                case "1740":
                    progressBar1.Value = 8;
                    break;
                case "1F00":
                    progressBar1.Value = 9;
                    break;
                case "26C0":
                    progressBar1.Value = 9;
                    break;                
                case "2E80":
                    progressBar1.Value = 10;
                    break;
                case "3640":
                    progressBar1.Value = 11;
                    break;
                case "3E00":
                    progressBar1.Value = 11;
                    break;                
                case "45C0":
                    progressBar1.Value = 12;
                    break;
                case "4D80":
                    progressBar1.Value = 13;
                    break;                
                case "5540":
                    progressBar1.Value = 13;
                    break;
                case "5D00":
                    progressBar1.Value = 14;
                    break;            
                case "64C0":
                    progressBar1.Value = 15;
                    break;
                case "7BC0":
                    progressBar1.Value = 16;
                    break;
            }         
        }

        /// <summary>
        /// Waits 1 s, then runs the bootloader tool with /p and the firmware file on the selected
        /// port, polling its output every 100 ms. Text after "address" drives the progress bar, and
        /// "complete" returns true. Each error phrase shows its message and returns false, as does
        /// the tool exiting first or any exception. The finally block kills the tool if it is still
        /// running.
        /// </summary>
        private bool ProgramUnit(string Filename)
        {
            Process myProcess = null;
            bool started = false;
            try
            {
                System.Threading.Thread.Sleep(1000);
                ReturnString = "";
                myProcess = new Process();
                myProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\BootLoader";
                myProcess.StartInfo.FileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\BootLoader\\AN1310cl.exe";
                ComboItem item = (ComboItem)this.cboUSBPort.SelectedItem;
                myProcess.StartInfo.Arguments = "/d " + item.m_Name + " /b 115200 /p \"" + Filename + "\"";
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.RedirectStandardInput = true;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.EnableRaisingEvents = true;
                myProcess.OutputDataReceived += new DataReceivedEventHandler(SortOutputHandler);
                myProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorOutputHandler);
                started = myProcess.Start();                
                myProcess.BeginOutputReadLine();
                myProcess.BeginErrorReadLine();
                string Pos = "";
                while (true)
                {
                    bool exited = myProcess.HasExited;
                    if (exited)
                        myProcess.WaitForExit();    // its last lines reach ReturnString first
                    if (ReturnString.IndexOf("address") > -1)
                    {
                        // Skips the seven letters of "address" and two more characters, so text
                        // reading address: 1F00 yields 1F00 once spaces and line breaks are
                        // removed.
                        Pos = ReturnString.Substring(ReturnString.IndexOf("address") + 9);
                        Pos = Pos.Replace(" ", "").Replace("\r", "").Replace("\n", "");       
                        UpdateProgress(Pos);
                        Application.DoEvents();
                    }

                    System.Threading.Thread.Sleep(100);
                    if (ReturnString.IndexOf("Could not open COM") > -1)
                    {
                        MessageBox.Show(CommunicationError, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    if (ReturnString.IndexOf("Could not open file") > -1)
                    {
                        MessageBox.Show(FWFileNotFound, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    if (ReturnString.IndexOf("failure") > -1)
                    {
                        MessageBox.Show(FWProgrammingFailure, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    // The specific phrase "Bootloader not found" is tested before the bare "not
                    // found", which would also match it; anything else containing "not found" is
                    // reported as a missing firmware file.
                    if (ReturnString.IndexOf("Bootloader not found") > -1)
                    {
                        MessageBox.Show(FWBoorloaderNotFound, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    if (ReturnString.IndexOf("not found") > -1)
                    {
                        MessageBox.Show(FWFileNotFound, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    // "complete" is checked only after all error phrases, so output containing
                    // both is treated as a failure.
                    if (ReturnString.IndexOf("complete") > -1)
                        return true;
                    if (exited)
                        break;
                }
            }
            catch
            {
                lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionError;
                toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceConnectError);
            }
            finally
            {
                if (started && !myProcess.HasExited)
                    myProcess.Kill();
                myProcess.Dispose();
                myProcess = null;
            }
            return false;
        }

        /// <summary>
        /// Runs the bootloader tool with /r on the selected port. With Mode false it polls the
        /// output every 5 ms and returns true once "Revision" appears, or false after an error
        /// phrase, the tool exiting or an exception. With Mode true it does not read the output and
        /// always returns false. The finally block gives the tool 100 ms, then kills it if still
        /// running.
        /// </summary>
        private bool RestartUnit(bool Mode)
        {
            Process myProcess = null;
            bool started = false;
            try
            {
                System.Threading.Thread.Sleep(1000);
                ReturnString = "";
                myProcess = new Process();

                myProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\BootLoader";
                myProcess.StartInfo.FileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\BootLoader\\AN1310cl.exe";
                ComboItem item = (ComboItem)this.cboUSBPort.SelectedItem;
                myProcess.StartInfo.Arguments = "/d " + item.m_Name + " /b 115200 /r";
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.RedirectStandardInput = true;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.EnableRaisingEvents = true;
                myProcess.OutputDataReceived += new DataReceivedEventHandler(SortOutputHandler);
                myProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorOutputHandler);
                started = myProcess.Start();
                myProcess.BeginOutputReadLine();
                myProcess.BeginErrorReadLine();

                if (!Mode)
                {
                    while (true)
                    {
                        bool exited = myProcess.HasExited;
                        if (exited)
                            myProcess.WaitForExit();    // its last lines reach ReturnString first
                        System.Threading.Thread.Sleep(5);
                        if (ReturnString.IndexOf("Could not open COM") > -1)
                        {
                            // A port that cannot be opened is reported with FWCannotConnectToPort
                            // here, while ProgramUnit shows CommunicationError for the same
                            // phrase.
                            MessageBox.Show(FWCannotConnectToPort, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        if (ReturnString.IndexOf("failure") > -1)
                        {
                            MessageBox.Show(FWProgrammingFailure, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        if (ReturnString.IndexOf("Bootloader not found") > -1)
                        {
                            MessageBox.Show(FWBoorloaderNotFound, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        // As in ProgramUnit, "Bootloader not found" must be tested before the
                        // shorter "not found".
                        if (ReturnString.IndexOf("not found") > -1)
                        {
                            MessageBox.Show(FWFileNotFound, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        if (ReturnString.IndexOf("Revision") > -1)
                            return true;
                        if (exited)
                            break;
                    }
                }
                else
                    System.Threading.Thread.Sleep(5);   // Timeout only for legacy version    
            }
            catch
            {
                lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionError;
                toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceConnectError);
            }
            finally
            {
                System.Threading.Thread.Sleep(100);
                if (started && !myProcess.HasExited)
                    myProcess.Kill();
                myProcess.Dispose();
                myProcess = null;
            }
            return false;
        }

        /// <summary>
        /// Only remembers the chosen file; btnUpdate_Click checks that it exists, and the path is
        /// saved to settings when the form closes. The shown name is cut to 50 characters after the
        /// full name goes into the tooltip.
        /// </summary>
        private void btnLoadFirmware_Click(object sender, EventArgs e)
        {
            openFileDialog1.Title = LoadHexFileTitle;
            openFileDialog1.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            openFileDialog1.FileName = LoadHexFileName;
            openFileDialog1.Filter = LoadHexFileFilter;
            openFileDialog1.DefaultExt = "*.hex";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                progressBar1.Text = Path.GetFileName(openFileDialog1.FileName);
                toolTip1.SetToolTip(progressBar1, progressBar1.Text);
                if (progressBar1.Text.Length > 50)
                    progressBar1.Text = progressBar1.Text.Substring(0, 50);
                FirmwarePath = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Saves the selected port's display text, which ComboItem.ToString supplies, and the
        /// firmware path, then closes the log that the bootloader handlers write to.
        /// </summary>
        private void frmPCInterface_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            ConfigSettings.WriteSetting("PortNum", cboUSBPort.Text);
            ConfigSettings.WriteSetting("FirmwarePath", FirmwarePath);
            log.Close();
        }
        
        /// <summary>
        /// Switching tabs retries the connection for the current selection, opening it if it is
        /// closed.
        /// </summary>
        private void tabUserOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ConnectDisconnectComPort();
        }

        /// <summary>
        /// Acts only when the port is closed. It opens the selected port at 115200 baud and reads
        /// addresses 0 to 649. A missing reply, or a first byte other than 0xCC, closes the port
        /// again and shows the error once per ConnectionMessageDisplayed cycle. On success timer2
        /// starts, the device controls are enabled and DownloadSettings fills the grid. An
        /// exception, such as nothing selected or the port in use, only sets the error icon and
        /// tooltip.
        /// </summary>
        private void OpenConnection()
        {
            try
            {
                ComboItem item = (ComboItem)this.cboUSBPort.SelectedItem;
                if (!this.serialPort1.IsOpen)
                {
                    this.serialPort1.PortName = item.m_Name;
                    this.serialPort1.BaudRate = 115200;
                    this.serialPort1.Open();
                    byte ack = 0;
                    byte[] ReceivedData = SendReceiveDataFromUnit(0, 649, 10, null, false, false, ref ack);
                    if ((ReceivedData == null) || (ReceivedData[0] != 0xCC))
                    {
                        serialPort1.Close();
                        if (!ConnectionMessageDisplayed)
                        {
                            ConnectionMessageDisplayed = true;
                            MessageBox.Show(CommunicationError);
                        }
                        return;
                    }

                    timer2.Enabled = true;
                    lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionOpen;
                    toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceConnected);
                    btnLoadLookup.Enabled = true;
                    btnDownloadLookup.Enabled = true;
                    btnLoadLookup.Enabled = true;
                    btnSaveLookup.Enabled = true;
                    btnUploadLookup.Enabled = true;
                    spnChangeOutlet.Enabled = true;
                    spnChangeSensorOffset.Enabled = true;
                    chkSendDateTime.Enabled = true;
                    UllageSliceDataGrid.Enabled = true;
                    btnDataDump.Enabled = true;

                    this.DownloadSettings(ReceivedData);
                }
            }
            catch
            {
                lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionError;
                toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceConnectError);
            }
        }

        /// <summary>
        /// Caps both spinners at half the row count minus 5: 200 rows give 95, and the 50-row
        /// minimum for uploads gives 20. The row count is also kept in spnChangeOutlet.Tag.
        /// </summary>
        private void UpdateSpinEditMaxValues(int TankHeight)
        {
            spnChangeOutlet.Tag = TankHeight;
            spnChangeSensorOffset.Maximum = (TankHeight / 2) - 5;
            spnChangeOutlet.Maximum = (TankHeight / 2) - 5;
        }

        /// <summary>
        /// Closes the port if open, stops timer2 and disables every control that talks to the unit.
        /// Clearing ConnectionMessageDisplayed lets the next failed OpenConnection show its popup
        /// again. Any exception only sets the error icon and tooltip.
        /// </summary>
        private void CloseConnection()
        {
            try
            {
                if (this.serialPort1.IsOpen)
                {
                    this.serialPort1.Close();
                }
                timer2.Enabled = false;
                ConnectionMessageDisplayed = false;
                lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionClosed;
                toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceDisconnected);
                btnLoadLookup.Enabled = false;
                btnDownloadLookup.Enabled = false;
                btnLoadLookup.Enabled = false;
                btnSaveLookup.Enabled = false;
                btnUploadLookup.Enabled = false;
                spnChangeOutlet.Enabled = false;
                spnChangeSensorOffset.Enabled = false;
                chkSendDateTime.Enabled = false;
                UllageSliceDataGrid.Enabled = false;
                btnDataDump.Enabled = false;
            }
            catch
            {
                lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionError;
                toolTip1.SetToolTip(lblConnectionStatus, ToolTipDeviceConnectError);
            }
        }
        
        /// <summary>
        /// A selected entry means connect, which OpenConnection skips when already open; no
        /// selection, as after CompareComPorts found no matching port, means disconnect.
        /// </summary>
        private void ConnectDisconnectComPort()
        {
            ComboItem item = (ComboItem)this.cboUSBPort.SelectedItem;

            if (item != null)
                OpenConnection();
            else
                CloseConnection();
        }
                
        /// <summary>
        /// Rewrites the settings block and lookup table on the unit. It reads addresses 0 to 49 and
        /// keeps those 50 bytes as the block's base. It then patches byte 5, the row count in bytes
        /// 6 and 7, the offset in byte 39 and the outlet height in byte 40, and appends each row as
        /// a big-endian 16-bit value. The whole block is written from address 0 with the
        /// recalculate bit set. Example: 200 rows make 50 + 400 = 450 bytes, end address 449 and a
        /// 465-byte frame.
        /// </summary>
        private void btnUploadLookup_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    byte ack = 0;
                    byte[] ReceivedData = SendReceiveDataFromUnit(0, 49, 10, null, false, false, ref ack);
                    if ((ReceivedData == null) || (ReceivedData[0] != 0xCC))
                    {
                        MessageBox.Show(CommunicationError);
                        return;
                    }

                    // Checked only after the unit has answered, so a disconnected unit gets the
                    // communication error first.
                    if (UllageSliceDataGrid.Rows.Count < 50)
                    {
                        MessageBox.Show(LookupNeeds50Rows);
                        return;
                    }

                    ReceivedData[5] = 0x03;   // Upload options permanently enabled           
                    int FileLength = UllageSliceDataGrid.Rows.Count;
                    ReceivedData[6] = (byte)(FileLength >> 8);
                    ReceivedData[7] = (byte)FileLength;

                    // Example: spinners set while a 200-row table was loaded allow up to 95. After
                    // a 60-row file is loaded, an offset of 30 and an outlet of 25 give 65 > 60,
                    // so nothing is sent. The maxima are then recalculated and the spinners reset
                    // to 2 and 8, which fit any table of at least 50 rows.
                    if ((spnChangeOutlet.Value + spnChangeSensorOffset.Value + 10) > FileLength)
                    {
                        MessageBox.Show(OutletOffsetTooLarge);
                        UpdateSpinEditMaxValues(FileLength);
                        spnChangeSensorOffset.Value = 2;
                        spnChangeOutlet.Value = 8;
                        return;
                    }

                    ReceivedData[39] = (byte)spnChangeSensorOffset.Value;
                    ReceivedData[40] = (byte)spnChangeOutlet.Value;

                    byte[] SendData = new byte[UllageSliceDataGrid.Rows.Count * 2 + ReceivedData.Length];
                    Array.Copy(ReceivedData, SendData, ReceivedData.Length);
                    for (int Index = 0; Index < UllageSliceDataGrid.Rows.Count; Index++)
                    {
                        String litres = UllageSliceDataGrid.Rows[Index].Cells[1].Value.ToString();                        
                        // A cell that is not an integer makes Convert.ToInt32 throw, which the
                        // catch below reports as ErrorOccured without sending anything.
                        int newInteger = Convert.ToInt32(litres);
                        byte msb = (byte)(newInteger >> 8);
                        byte lsb = (byte)(newInteger & 0xFF);                        
                        SendData[ReceivedData.Length + Index * 2] = msb;
                        SendData[ReceivedData.Length + (Index * 2) + 1] = lsb;
                    }
                    
                    // A payload is sent, so this call always returns null and only ack is used;
                    // the wait is computed from the end address, for 449 that is (150 + 449) / 10
                    // = 59 polls.
                    SendReceiveDataFromUnit(0, SendData.Length - 1, 10, SendData,true, false, ref ack);
                    // ack holds byte 5 of the latest valid reply received during this method; bit
                    // 0 set is taken as success, otherwise the whole byte is shown in decimal.
                    if (testBit(ack, 0))
                    {
                        MessageBox.Show(FWUpdateComplete, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        UpdateSpinEditMaxValues(FileLength);
                    }
                    else
                        MessageBox.Show(FWUpdateFailed + ack.ToString());
                }
                catch (Exception)
                {
                    // Clears the flag so a half-handled reply is not picked up by timer2
                    // afterwards.
                    DataReceived = false;
                    MessageBox.Show(ErrorOccured);
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens whatever the picture's Tag holds through the shell; SetLanguage sets it from the
        /// VendorURL resource. Any failure, such as a null Tag when the language file did not load,
        /// is ignored.
        /// </summary>
        private void HeaderPicture_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start((string)(HeaderPicture.Tag));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads a two-column CSV into the grid after the user confirms the format warning. Every
        /// line must split into exactly two comma-separated fields. Lines whose first field
        /// contains ';' are skipped as comments, and both fields must parse as integers, otherwise
        /// loading stops with a message. More than 300 rows is rejected after the file has been
        /// read, matching the 300 rows a 650-byte download can hold.
        /// </summary>
        private void btnLoadLookup_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(CSVFormatting, "", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                openFileDialog1.Title = LoadLookupTitle;
                openFileDialog1.FileName = CSVFilename;
                openFileDialog1.Filter = CSVFilenameFilter;
                openFileDialog1.DefaultExt = "*.csv";
                openFileDialog1.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\LookupTables";                
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        string line;
                        string[] splitline = null;
                        using (StreamReader file = new StreamReader(openFileDialog1.FileName))
                        {
                            this.UllageSliceDataGrid.Rows.Clear();
                            while (file.Peek() != -1)
                            {
                                line = file.ReadLine();
                                // A blank line splits into one field, so it also stops the load
                                // with the format error; the header line ';Ullage,Litres' passes
                                // the count check because it has exactly two fields.
                                splitline = line.Split(new Char[] { ',' });
                                if (splitline.Length != 2)
                                {
                                    MessageBox.Show(CSVFormattingWarning);
                                    return;
                                }
                                if (splitline[0].IndexOf(';') > -1)
                                    continue;
                                int result = 0;
                                if (!Int32.TryParse(splitline[0], out result))
                                {
                                    MessageBox.Show(FirstColumnIncorrect + splitline[0] + ")");
                                    this.UllageSliceDataGrid.Rows.Clear();
                                    return;
                                }
                                if (!int.TryParse(splitline[1], out result))
                                {
                                    MessageBox.Show(SecondColumnIncorrect + splitline[1] + ")");
                                    this.UllageSliceDataGrid.Rows.Clear();
                                    return;
                                }                                
                                // The two fields are added as read, so column 0 keeps the file's
                                // own numbering; only the litres column is used by upload and
                                // save.
                                this.UllageSliceDataGrid.Rows.Add(splitline);
                            }                            
                        }
                        // Checked only after the whole file has been parsed; more than 300 rows
                        // clears everything.
                        if (UllageSliceDataGrid.Rows.Count > 300)
                        {
                            MessageBox.Show(Error300RowsOnly);
                            this.UllageSliceDataGrid.Rows.Clear();
                            return;
                        }
                        // With only comment lines the grid is empty, this index throws, and the
                        // catch clears the grid.
                        lblItems.Text = UllageSliceDataGrid.Rows[0].Cells[1].Value.ToString() + " " + TankLagend_Litres + ", " + UllageSliceDataGrid.Rows.Count.ToString() + TankLegend_CM;
                    }
                    catch (Exception an)
                    {
                        Console.WriteLine("The file could not be read:");
                        Console.WriteLine(an.Message);
                        this.UllageSliceDataGrid.Rows.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the unit's memory in four requests: settings 0 to 49, lookup table 50 to 649, and
        /// two history blocks, 650 to 997 and 998 to 1744. The history holds 365 three-byte daily
        /// records, 116 in the first block (348 bytes) and 249 in the second (747 bytes). Each
        /// day's ullage is turned into litres through the lookup table and written to a CSV, one
        /// row per day going back from yesterday.
        /// </summary>
        private void btnDataDump_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(DataDumpPopup, "", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            byte ack = 0;
            byte[] ReceivedData = SendReceiveDataFromUnit(0, 49, 10, null, false, false, ref ack);
            if ((ReceivedData == null) || (ReceivedData[0] != 0xCC))
            {
                MessageBox.Show(CommunicationError);
                return;
            }

            byte[] LookupData = SendReceiveDataFromUnit(50, 649, 10, null, false, false, ref ack);
            if (LookupData == null)
            {
                MessageBox.Show(CommunicationError);
                return;
            }

            byte[] HistoryArray2 = SendReceiveDataFromUnit(650, 997, 10, null, false, false, ref ack);
            if (HistoryArray2 == null)
            {
                MessageBox.Show(CommunicationError);
                return;
            }

            // This 747-byte block makes a 762-byte reply with its 15 framing bytes, which still
            // fits the 768-byte receive buffer.
            byte[] HistoryArray3 = SendReceiveDataFromUnit(998, 1744, 10, null, false, false, ref ack);
            if (HistoryArray3 == null)
            {
                MessageBox.Show(CommunicationError);
                return;
            }

            // Column 1 gets each record's first byte. Column 0 gets a 12-bit value from the low
            // four bits of the second byte and the whole third byte. Example: bytes 05 13 8A give
            // 0x38A = 906, written later as an average ullage of 90.6.
            int[,] HistoryArray = new int[365, 2];
            for (int Index = 0; Index < 116; Index++)
            {
                HistoryArray[Index, 1] = HistoryArray2[Index * 3];
                HistoryArray[Index, 0] = ((HistoryArray2[Index * 3 + 1] & 0xF) << 8) + HistoryArray2[Index * 3 + 2];
            }

            for (int Index = 0; Index < 249; Index++)
            {
                HistoryArray[116 + Index, 1] = HistoryArray3[Index * 3];
                HistoryArray[116 + Index, 0] = ((HistoryArray3[Index * 3 + 1] & 0xF) << 8) + HistoryArray3[Index * 3 + 2];
            }

            // The row count comes from bytes 6 and 7 of the settings block, and LookupData begins
            // at address 50, so its index 0 is table row 0.
            int FileLength = (ReceivedData[6] << 8) + ReceivedData[7];
            int[] LookupArray = new int[FileLength];
            for (int Index = 0; Index < FileLength; Index++)
            {
                LookupArray[Index] = (LookupData[Index * 2] << 8) + LookupData[Index * 2 + 1];
            }

            saveFileDialog1.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\DataDumps";
            saveFileDialog1.Title = DumpHistoryTitle;
            saveFileDialog1.FileName = DumpCSVFileName;
            saveFileDialog1.Filter = CSVFilenameFilter;
            saveFileDialog1.DefaultExt = "*.csv";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (StreamWriter file = new StreamWriter(saveFileDialog1.FileName, false))
                    {
                        // Bytes 19 and 20 give today's slot in the 365-entry ring. The loop
                        // increments before use, wrapping 364 to 0, while the date steps back one
                        // day per row. With slot 364, the first row reads slot 0 dated yesterday
                        // and the next reads slot 1 dated the day before.
                        int TodaysDayNumber = (ReceivedData[19] << 8) + ReceivedData[20];
                        float RealNumber = 0;
                        int SensorOffset = ReceivedData[39];
                        int OutletOffset = ReceivedData[40];
                        float V2 = 0;
                        float NewReading = 0;
                        float L1 = 0;
                        float L2 = 0;

                        file.Write("Day Number,Litres,Average daily ullage,Estimated Date\r\n");

                        DateTime TodaysDateDT = DateTime.Now;
                        TodaysDateDT = TodaysDateDT.Date;
                        for (int Index = 0; Index < 365; Index++)
                        {
                            if (++TodaysDayNumber > 364)
                                TodaysDayNumber = 0;
                            TodaysDateDT = TodaysDateDT.AddDays(-1);
                            // Zero means no reading was stored for that day; such rows are written
                            // with 0 litres.
                            if (HistoryArray[TodaysDayNumber, 0] > 0)
                            {
                                // Ullage in tenths of a centimetre becomes centimetres and has the
                                // sensor offset removed before it is used as a row position.
                                RealNumber = HistoryArray[TodaysDayNumber, 0] / 10.0f - SensorOffset;                                  
                                RealNumber = Math.Max(0, Math.Min(RealNumber, FileLength - 1));    // an ullage inside the sensor offset reads the first row, one past the table the last
                                L1 = LookupArray[(int)RealNumber];
                                L2 = LookupArray[Math.Min((int)RealNumber + 1, FileLength - 1)];
                                // Linear interpolation between the two neighbouring rows,
                                // truncated to a whole number. With position 88.6, row 88 holding
                                // 5000 and row 89 holding 4950, the result is 4950 + 50 x 0.4 =
                                // 4970.
                                NewReading = (int)(L2 + (L1 - L2) * (1 - (RealNumber - (int)RealNumber)));
                                V2 = OutletOffset > 0 ? LookupArray[FileLength - OutletOffset] : 0;    // nothing lies below an outlet at the bottom
                                // The volume at the outlet's row is subtracted; for 200 rows and
                                // an outlet of 8, that is row 192.
                                NewReading = NewReading - V2;  
                            }
                            else
                            {
                                NewReading = 0;
                            }                           
                            file.Write((Index+1).ToString());
                            file.Write(',');
                            file.Write(NewReading.ToString());
                            file.Write(',');
                            // The raw stored value divided by 10, without the sensor offset
                            // removed.
                            file.Write(((float)HistoryArray[TodaysDayNumber,0]/10).ToString());
                            file.Write(',');
                            // The '/' in this pattern is the current culture's date separator, so
                            // the character written can differ between machines.
                            file.Write(TodaysDateDT.ToString("dd/MM/yyyy"));
                            file.Write("\r\n");
                        }

                        file.Flush();
                        file.Close();
                    }
                }
                catch
                {
                    MessageBox.Show(FileErrorConnectionError);
                }
            }
        }

        /// <summary>
        /// Clears the popup flag so a failure on this manual attempt is reported; when the port is
        /// already open, nothing else happens.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            this.ConnectionMessageDisplayed = false;
            this.OpenConnection();
        }

        /// <summary>
        /// Picks the .resx named by the LanguageResource setting from the Resources folder under
        /// the start-up path, or DefaultLanguage when that file does not exist. It then sets
        /// control texts and replaces the message fields. ResourceManager.GetString looks up the
        /// current UI culture before falling back to the neutral file. Any exception is swallowed,
        /// so whatever was assigned before it stays and the rest keep their built-in values.
        /// </summary>
        private void SetLanguage()
        {
            try
            {
                string Language = ConfigSettings.ReadSetting("LanguageResource");
                if (!File.Exists(Application.StartupPath + "\\Resources\\" + Language + ".resx"))
                    Language = "DefaultLanguage";
                ResxResourceManager rm = new ResxResourceManager(Language, Application.StartupPath + "\\Resources\\");

                this.toolTip1.SetToolTip(this.btnLoadFirmware, rm.GetString("Button_Tooltip_LocateFirmware"));
                this.toolTip1.SetToolTip(this.btnUpdate, rm.GetString("Button_Tooltip_UpdateFirmware"));
                this.chkSendDateTime.Text = rm.GetString("Checkbox_SynchTime");
                this.UllageSliceDataGrid.Columns[0].HeaderText = rm.GetString("DataGrid_Lookup_ColumnUllage");
                this.UllageSliceDataGrid.Columns[1].HeaderText = rm.GetString("DataGrid_Lookup_ColumnLitres");
                this.toolTip1.SetToolTip(this.UllageSliceDataGrid, rm.GetString("DataGrid_Lookup_Tooltip"));
                // The title is the resource text followed by the application's product version.
                this.Text = rm.GetString("Form_Title") + " " + Application.ProductVersion;
                this.toolTip1.SetToolTip(this.lblConnectionStatus, rm.GetString("Image_Tooltip_ConnectionStatus"));
                this.toolTip1.SetToolTip(this.btnDownloadLookup, rm.GetString("Image_Tooltip_DownloadLookup"));
                this.toolTip1.SetToolTip(this.btnLoadLookup, rm.GetString("Image_Tooltip_LoadLookupFile"));
                this.toolTip1.SetToolTip(this.btnSaveLookup, rm.GetString("Image_Tooltip_SaveLookupFile"));
                this.toolTip1.SetToolTip(this.btnUploadLookup, rm.GetString("Image_Tooltip_UploadLookup"));
                this.toolTip1.SetToolTip(this.btnDataDump, rm.GetString("Image_Tooltip_DownloadHistory"));
                this.lblItems.Text = rm.GetString("Label_CountOfLookupItems");
                this.lblDebug.Text = rm.GetString("Label_DebugUSBPort");
                this.lblOutlet.Text = rm.GetString("Label_OutletHeight");
                this.lblOutletCM.Text = rm.GetString("Label_OutletHeightCM");
                this.lblOffset.Text = rm.GetString("Label_SensorOffset");
                this.lblOffsetCM.Text = rm.GetString("Label_SensorOffsetCM");
                this.lblLiveUllage.Text = rm.GetString("Label_SensorUllage");
                this.lblLiveDataCM.Text = rm.GetString("Label_SensorUllageCM");
                this.lblSensorTemp.Text = rm.GetString("Label_SensorTemp");
                this.lblSensorTempCelcius.Text = rm.GetString("Label_SensorTempDegrees");
                this.lblSensorLevel.Text = rm.GetString("Label_LiveLevel");
                this.lblSensorCapacity.Text = rm.GetString("Label_LiveCapacity");
                this.lblLiveDataLevelLitres.Text = rm.GetString("Label_LiveLevel_Lt");
                this.lblLiveDataCapacityLitres.Text = rm.GetString("Label_LiveCapacity_Lt");
                this.grpDebug.Text = rm.GetString("Panel_Debug");
                this.grpUpdateSettings.Text = rm.GetString("Panel_UpdateModemSettings");
                this.grpFirmware.Text = rm.GetString("Panel_FirmwareUpdate");
                this.grpDataDump.Text = rm.GetString("Panel_DataDump");
                this.grpLiveData.Text = rm.GetString("Panel_LiveData");
                this.toolTip1.SetToolTip(this.spnChangeSensorOffset, rm.GetString("SpinEdit_Tootip_ChangeOffset"));
                this.toolTip1.SetToolTip(this.spnChangeOutlet, rm.GetString("SpinEdit_Tootip_ChangeOutletHeight"));
                this.tabPageMain.Text = rm.GetString("Tab_Title1");
                this.tabPageFirmware.Text = rm.GetString("Tab_Title2");
                // Read back by HeaderPicture_Click, which opens it through the shell.
                this.HeaderPicture.Tag = rm.GetString("VendorURL");

                InitialPopup = rm.GetString("Popup_InitialPopup");
                CommunicationError = rm.GetString("Popup_CommunicationError");
                FWUpdateComplete = rm.GetString("Popup_FWUpdateComplete");
                FWUpdateFailed = rm.GetString("Popup_FWUpdateFailed");
                PleaseEnterNumericValue = rm.GetString("Popup_PleaseEnterNumericValue");
                PleaseEnterNumericValue10000 = rm.GetString("Popup_PleaseEnterNumericValue10000");
                OutletOffsetTooLarge = rm.GetString("Popup_OutletOffsetTooLarge");
                SaveLookupToPC = rm.GetString("Popup_SaveLookupToPC");
                FileErrorConnectionError = rm.GetString("Popup_FileErrorConnectionError");
                CannotSaveEmptyLookup = rm.GetString("Popup_CannotSaveEmptyLookup");
                FWUpdateCompleteLegacy = rm.GetString("Popup_FWUpdateCompleteLegacy");
                FWPutMonitorIntoUpdateMode = rm.GetString("Popup_FWPutMonitorIntoUpdateMode");
                FWUpdateCancelled = rm.GetString("Popup_FWUpdateCancelled");
                FWFileNotFound = rm.GetString("Popup_FWFileNotFound");
                FWProgrammingFailure = rm.GetString("Popup_FWProgrammingFailure");
                FWBoorloaderNotFound = rm.GetString("Popup_FWBoorloaderNotFound");
                FWCannotConnectToPort = rm.GetString("Popup_FWCannotConnectToPort");
                LookupNeeds50Rows = rm.GetString("Popup_LookupNeeds50Rows");
                ErrorOccured = rm.GetString("Popup_ErrorOccured");
                CSVFormatting = rm.GetString("Popup_CSVFormatting");
                CSVFormattingWarning = rm.GetString("Popup_CSVFormattingWarning");
                FirstColumnIncorrect = rm.GetString("Popup_FirstColumnIncorrect");
                SecondColumnIncorrect = rm.GetString("Popup_SecondColumnIncorrect");
                Error300RowsOnly = rm.GetString("Popup_Error300RowsOnly");

                LoadLookupTitle = rm.GetString("Popup_LoadLookupTitle");
                SaveLookupTitle = rm.GetString("Popup_SaveLookupTitle");
                DumpHistoryTitle = rm.GetString("Popup_DumpHistoryTitle");
                CSVFilename = rm.GetString("Popup_CSVFilename");
                CSVFilenameFilter = rm.GetString("Popup_CSVFilenameFilter");
                LoadHexFileTitle = rm.GetString("Popup_LoadHexFileTitle");
                LoadHexFileName = rm.GetString("Popup_LoadHexFileName");
                LoadHexFileFilter = rm.GetString("Popup_LoadHexFileFilter");
                ToolTipDeviceConnected = rm.GetString("Image_Tooltip_DeviceConnected");
                ToolTipDeviceDisconnected = rm.GetString("Image_Tooltip_DeviceDisconnected");
                ToolTipDeviceConnectError = rm.GetString("Image_Tooltip_DeviceConnectError");
                DataDumpPopup = rm.GetString("Popup_DataDump");
                DumpCSVFileName = rm.GetString("Popup_DumpCSVFileName");
                TankLagend_Litres = rm.GetString("TankLagend_Litres");
                TankLegend_CM = rm.GetString("TankLegend_CM");
            }
            catch
            {
            }
        }

        //Helper class for ToString() and SelectedValue/Item
        public class ComboItem
        {
            /// <summary>
            /// The port description, shown in the combo box through ToString.
            /// </summary>
            public string m_Desc;
            /// <summary>
            /// The port name passed to SerialPort.PortName and to the bootloader tool's /d
            /// argument.
            /// </summary>
            public string m_Name;
            public ComboItem(string in_desc, string name) 
            { 
                m_Desc = in_desc; 
                m_Name = name; 
            }
            /// <summary>
            /// The combo box displays this, so cboUSBPort.Text, which is saved on close, is the
            /// description rather than the port name.
            /// </summary>
            public override string ToString() 
            { 
                return m_Desc; 
            }
        }
    }
}
