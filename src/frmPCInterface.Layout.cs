/*
 * Builds the form's control tree: a serial port, two timers and a tooltip owned by the components
 * container, then a two-page tab control, a header picture and a connection-status label. The
 * first page edits an ullage-to-litres lookup grid with offset and outlet spinners and load, save,
 * upload, download and refresh buttons. The second page holds firmware update, read-only live
 * readings, a data dump button and a debug console with a port picker. Sizes, positions and texts
 * come from the form's resources, and clicks, ticks, cell validation, tab changes, load and
 * closing are routed to this class's handlers.
 */
namespace CyroFen
{
    partial class frmPCInterface
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is released only on an explicit Dispose, which disposes the serial
            // port, both timers and the tooltip created inside it; during finalization other
            // managed objects must not be touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPCInterface));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.grpUpdateSettings = new System.Windows.Forms.GroupBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.lblItems = new System.Windows.Forms.Label();
            this.chkSendDateTime = new System.Windows.Forms.CheckBox();
            this.lblOffsetCM = new System.Windows.Forms.Label();
            this.btnDownloadLookup = new System.Windows.Forms.Button();
            this.lblOutletCM = new System.Windows.Forms.Label();
            this.btnSaveLookup = new System.Windows.Forms.Button();
            this.spnChangeSensorOffset = new System.Windows.Forms.NumericUpDown();
            this.btnLoadLookup = new System.Windows.Forms.Button();
            this.spnChangeOutlet = new System.Windows.Forms.NumericUpDown();
            this.btnUploadLookup = new System.Windows.Forms.Button();
            this.lblOutlet = new System.Windows.Forms.Label();
            this.UllageSliceDataGrid = new System.Windows.Forms.DataGridView();
            this.Ullage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Litres = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblOffset = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lblConnectionStatus = new System.Windows.Forms.Label();
            this.btnLoadFirmware = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnDataDump = new System.Windows.Forms.Button();
            this.tabUserOptions = new System.Windows.Forms.TabControl();
            this.tabPageMain = new System.Windows.Forms.TabPage();
            this.tabPageFirmware = new System.Windows.Forms.TabPage();
            this.grpFirmware = new System.Windows.Forms.GroupBox();
            this.grpLiveData = new System.Windows.Forms.GroupBox();
            this.lblSensorTempCelcius = new System.Windows.Forms.Label();
            this.txtLiveTempData = new System.Windows.Forms.TextBox();
            this.lblLiveDataCM = new System.Windows.Forms.Label();
            this.lblLiveUllage = new System.Windows.Forms.Label();
            this.txtLiveData = new System.Windows.Forms.TextBox();
            this.lblSensorTemp = new System.Windows.Forms.Label();
            this.grpDataDump = new System.Windows.Forms.GroupBox();
            this.grpDebug = new System.Windows.Forms.GroupBox();
            this.cboUSBPort = new System.Windows.Forms.ComboBox();
            this.txtConsole = new System.Windows.Forms.TextBox();
            this.lblDebug = new System.Windows.Forms.Label();
            this.btnClearScreen = new System.Windows.Forms.Button();
            this.HeaderPicture = new System.Windows.Forms.PictureBox();
            this.lblLiveDataCapacityLitres = new System.Windows.Forms.Label();
            this.txtLiveCapacity = new System.Windows.Forms.TextBox();
            this.lblLiveDataLevelLitres = new System.Windows.Forms.Label();
            this.lblSensorLevel = new System.Windows.Forms.Label();
            this.txtLiveLevel = new System.Windows.Forms.TextBox();
            this.lblSensorCapacity = new System.Windows.Forms.Label();
            this.progressBar1 = new WinFormControls.TextProgressBar();
            this.grpUpdateSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spnChangeSensorOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnChangeOutlet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UllageSliceDataGrid)).BeginInit();
            this.tabUserOptions.SuspendLayout();
            this.tabPageMain.SuspendLayout();
            this.tabPageFirmware.SuspendLayout();
            this.grpFirmware.SuspendLayout();
            this.grpLiveData.SuspendLayout();
            this.grpDataDump.SuspendLayout();
            this.grpDebug.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HeaderPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 1;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // grpUpdateSettings
            // 
            resources.ApplyResources(this.grpUpdateSettings, "grpUpdateSettings");
            this.grpUpdateSettings.Controls.Add(this.btnRefresh);
            this.grpUpdateSettings.Controls.Add(this.lblItems);
            this.grpUpdateSettings.Controls.Add(this.chkSendDateTime);
            this.grpUpdateSettings.Controls.Add(this.lblOffsetCM);
            this.grpUpdateSettings.Controls.Add(this.btnDownloadLookup);
            this.grpUpdateSettings.Controls.Add(this.lblOutletCM);
            this.grpUpdateSettings.Controls.Add(this.btnSaveLookup);
            this.grpUpdateSettings.Controls.Add(this.spnChangeSensorOffset);
            this.grpUpdateSettings.Controls.Add(this.btnLoadLookup);
            this.grpUpdateSettings.Controls.Add(this.spnChangeOutlet);
            this.grpUpdateSettings.Controls.Add(this.btnUploadLookup);
            this.grpUpdateSettings.Controls.Add(this.lblOutlet);
            this.grpUpdateSettings.Controls.Add(this.UllageSliceDataGrid);
            this.grpUpdateSettings.Controls.Add(this.lblOffset);
            this.grpUpdateSettings.MinimumSize = new System.Drawing.Size(434, 304);
            this.grpUpdateSettings.Name = "grpUpdateSettings";
            this.grpUpdateSettings.TabStop = false;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRefresh.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnRefresh.FlatAppearance.BorderSize = 0;
            this.btnRefresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            this.toolTip1.SetToolTip(this.btnRefresh, resources.GetString("btnRefresh.ToolTip"));
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // lblItems
            // 
            resources.ApplyResources(this.lblItems, "lblItems");
            this.lblItems.Name = "lblItems";
            // 
            // chkSendDateTime
            // 
            resources.ApplyResources(this.chkSendDateTime, "chkSendDateTime");
            this.chkSendDateTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkSendDateTime.Name = "chkSendDateTime";
            this.toolTip1.SetToolTip(this.chkSendDateTime, resources.GetString("chkSendDateTime.ToolTip"));
            this.chkSendDateTime.UseVisualStyleBackColor = true;
            // 
            // lblOffsetCM
            // 
            resources.ApplyResources(this.lblOffsetCM, "lblOffsetCM");
            this.lblOffsetCM.Name = "lblOffsetCM";
            // 
            // btnDownloadLookup
            // 
            this.btnDownloadLookup.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.btnDownloadLookup, "btnDownloadLookup");
            this.btnDownloadLookup.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnDownloadLookup.FlatAppearance.BorderSize = 0;
            this.btnDownloadLookup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnDownloadLookup.Name = "btnDownloadLookup";
            this.toolTip1.SetToolTip(this.btnDownloadLookup, resources.GetString("btnDownloadLookup.ToolTip"));
            this.btnDownloadLookup.UseVisualStyleBackColor = true;
            this.btnDownloadLookup.Click += new System.EventHandler(this.btnDownloadLookup_Click);
            // 
            // lblOutletCM
            // 
            resources.ApplyResources(this.lblOutletCM, "lblOutletCM");
            this.lblOutletCM.Name = "lblOutletCM";
            // 
            // btnSaveLookup
            // 
            this.btnSaveLookup.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.btnSaveLookup, "btnSaveLookup");
            this.btnSaveLookup.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnSaveLookup.FlatAppearance.BorderSize = 0;
            this.btnSaveLookup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnSaveLookup.Name = "btnSaveLookup";
            this.toolTip1.SetToolTip(this.btnSaveLookup, resources.GetString("btnSaveLookup.ToolTip"));
            this.btnSaveLookup.UseVisualStyleBackColor = true;
            this.btnSaveLookup.Click += new System.EventHandler(this.btnSaveLookup_Click);
            // 
            // spnChangeSensorOffset
            // 
            resources.ApplyResources(this.spnChangeSensorOffset, "spnChangeSensorOffset");
            this.spnChangeSensorOffset.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.spnChangeSensorOffset.Name = "spnChangeSensorOffset";
            this.toolTip1.SetToolTip(this.spnChangeSensorOffset, resources.GetString("spnChangeSensorOffset.ToolTip"));
            this.spnChangeSensorOffset.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // btnLoadLookup
            // 
            this.btnLoadLookup.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.btnLoadLookup, "btnLoadLookup");
            this.btnLoadLookup.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnLoadLookup.FlatAppearance.BorderSize = 0;
            this.btnLoadLookup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnLoadLookup.Name = "btnLoadLookup";
            this.toolTip1.SetToolTip(this.btnLoadLookup, resources.GetString("btnLoadLookup.ToolTip"));
            this.btnLoadLookup.UseVisualStyleBackColor = true;
            this.btnLoadLookup.Click += new System.EventHandler(this.btnLoadLookup_Click);
            // 
            // spnChangeOutlet
            // 
            resources.ApplyResources(this.spnChangeOutlet, "spnChangeOutlet");
            this.spnChangeOutlet.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.spnChangeOutlet.Name = "spnChangeOutlet";
            this.toolTip1.SetToolTip(this.spnChangeOutlet, resources.GetString("spnChangeOutlet.ToolTip"));
            this.spnChangeOutlet.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            // 
            // btnUploadLookup
            // 
            this.btnUploadLookup.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.btnUploadLookup, "btnUploadLookup");
            this.btnUploadLookup.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnUploadLookup.FlatAppearance.BorderSize = 0;
            this.btnUploadLookup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnUploadLookup.Name = "btnUploadLookup";
            this.toolTip1.SetToolTip(this.btnUploadLookup, resources.GetString("btnUploadLookup.ToolTip"));
            this.btnUploadLookup.UseVisualStyleBackColor = true;
            this.btnUploadLookup.Click += new System.EventHandler(this.btnUploadLookup_Click);
            // 
            // lblOutlet
            // 
            this.lblOutlet.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblOutlet, "lblOutlet");
            this.lblOutlet.Name = "lblOutlet";
            // 
            // UllageSliceDataGrid
            // 
            this.UllageSliceDataGrid.AllowUserToAddRows = false;
            this.UllageSliceDataGrid.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.UllageSliceDataGrid, "UllageSliceDataGrid");
            this.UllageSliceDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.UllageSliceDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Ullage,
            this.Litres});
            this.UllageSliceDataGrid.Name = "UllageSliceDataGrid";
            this.toolTip1.SetToolTip(this.UllageSliceDataGrid, resources.GetString("UllageSliceDataGrid.ToolTip"));
            this.UllageSliceDataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.UllageSliceDataGrid_CellValidating);
            // 
            // Ullage
            // 
            resources.ApplyResources(this.Ullage, "Ullage");
            this.Ullage.Name = "Ullage";
            this.Ullage.ReadOnly = true;
            // 
            // Litres
            // 
            dataGridViewCellStyle1.Format = "N0";
            dataGridViewCellStyle1.NullValue = null;
            this.Litres.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.Litres, "Litres");
            this.Litres.Name = "Litres";
            // 
            // lblOffset
            // 
            this.lblOffset.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblOffset, "lblOffset");
            this.lblOffset.Name = "lblOffset";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "Lookup.csv";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.FileName = "Data Dump CSV";
            resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
            // 
            // lblConnectionStatus
            // 
            this.lblConnectionStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblConnectionStatus.Image = global::CyroFen.Properties.Resources.ConnectionClosed;
            resources.ApplyResources(this.lblConnectionStatus, "lblConnectionStatus");
            this.lblConnectionStatus.Name = "lblConnectionStatus";
            this.toolTip1.SetToolTip(this.lblConnectionStatus, resources.GetString("lblConnectionStatus.ToolTip"));
            // 
            // btnLoadFirmware
            // 
            resources.ApplyResources(this.btnLoadFirmware, "btnLoadFirmware");
            this.btnLoadFirmware.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLoadFirmware.Name = "btnLoadFirmware";
            this.toolTip1.SetToolTip(this.btnLoadFirmware, resources.GetString("btnLoadFirmware.ToolTip"));
            this.btnLoadFirmware.UseVisualStyleBackColor = true;
            this.btnLoadFirmware.Click += new System.EventHandler(this.btnLoadFirmware_Click);
            // 
            // btnUpdate
            // 
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.BackColor = System.Drawing.Color.White;
            this.btnUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnUpdate.Name = "btnUpdate";
            this.toolTip1.SetToolTip(this.btnUpdate, resources.GetString("btnUpdate.ToolTip"));
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // btnDataDump
            // 
            this.btnDataDump.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.btnDataDump, "btnDataDump");
            this.btnDataDump.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnDataDump.FlatAppearance.BorderSize = 0;
            this.btnDataDump.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnDataDump.Name = "btnDataDump";
            this.toolTip1.SetToolTip(this.btnDataDump, resources.GetString("btnDataDump.ToolTip"));
            this.btnDataDump.UseVisualStyleBackColor = true;
            this.btnDataDump.Click += new System.EventHandler(this.btnDataDump_Click);
            // 
            // tabUserOptions
            // 
            resources.ApplyResources(this.tabUserOptions, "tabUserOptions");
            this.tabUserOptions.Controls.Add(this.tabPageMain);
            this.tabUserOptions.Controls.Add(this.tabPageFirmware);
            this.tabUserOptions.Name = "tabUserOptions";
            this.tabUserOptions.SelectedIndex = 0;
            this.tabUserOptions.SelectedIndexChanged += new System.EventHandler(this.tabUserOptions_SelectedIndexChanged);
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.grpUpdateSettings);
            resources.ApplyResources(this.tabPageMain, "tabPageMain");
            this.tabPageMain.Name = "tabPageMain";
            this.tabPageMain.UseVisualStyleBackColor = true;
            // 
            // tabPageFirmware
            // 
            this.tabPageFirmware.Controls.Add(this.grpFirmware);
            this.tabPageFirmware.Controls.Add(this.grpLiveData);
            this.tabPageFirmware.Controls.Add(this.grpDataDump);
            this.tabPageFirmware.Controls.Add(this.grpDebug);
            resources.ApplyResources(this.tabPageFirmware, "tabPageFirmware");
            this.tabPageFirmware.Name = "tabPageFirmware";
            this.tabPageFirmware.UseVisualStyleBackColor = true;
            // 
            // grpFirmware
            // 
            this.grpFirmware.Controls.Add(this.progressBar1);
            this.grpFirmware.Controls.Add(this.btnUpdate);
            this.grpFirmware.Controls.Add(this.btnLoadFirmware);
            resources.ApplyResources(this.grpFirmware, "grpFirmware");
            this.grpFirmware.Name = "grpFirmware";
            this.grpFirmware.TabStop = false;
            // 
            // grpLiveData
            // 
            this.grpLiveData.Controls.Add(this.lblLiveDataCapacityLitres);
            this.grpLiveData.Controls.Add(this.txtLiveCapacity);
            this.grpLiveData.Controls.Add(this.lblLiveDataLevelLitres);
            this.grpLiveData.Controls.Add(this.lblSensorLevel);
            this.grpLiveData.Controls.Add(this.txtLiveLevel);
            this.grpLiveData.Controls.Add(this.lblSensorCapacity);
            this.grpLiveData.Controls.Add(this.lblSensorTempCelcius);
            this.grpLiveData.Controls.Add(this.txtLiveTempData);
            this.grpLiveData.Controls.Add(this.lblLiveDataCM);
            this.grpLiveData.Controls.Add(this.lblLiveUllage);
            this.grpLiveData.Controls.Add(this.txtLiveData);
            this.grpLiveData.Controls.Add(this.lblSensorTemp);
            resources.ApplyResources(this.grpLiveData, "grpLiveData");
            this.grpLiveData.Name = "grpLiveData";
            this.grpLiveData.TabStop = false;
            // 
            // lblSensorTempCelcius
            // 
            resources.ApplyResources(this.lblSensorTempCelcius, "lblSensorTempCelcius");
            this.lblSensorTempCelcius.Name = "lblSensorTempCelcius";
            // 
            // txtLiveTempData
            // 
            resources.ApplyResources(this.txtLiveTempData, "txtLiveTempData");
            this.txtLiveTempData.Name = "txtLiveTempData";
            this.txtLiveTempData.ReadOnly = true;
            // 
            // lblLiveDataCM
            // 
            resources.ApplyResources(this.lblLiveDataCM, "lblLiveDataCM");
            this.lblLiveDataCM.Name = "lblLiveDataCM";
            // 
            // lblLiveUllage
            // 
            resources.ApplyResources(this.lblLiveUllage, "lblLiveUllage");
            this.lblLiveUllage.Name = "lblLiveUllage";
            // 
            // txtLiveData
            // 
            resources.ApplyResources(this.txtLiveData, "txtLiveData");
            this.txtLiveData.Name = "txtLiveData";
            this.txtLiveData.ReadOnly = true;
            // 
            // lblSensorTemp
            // 
            resources.ApplyResources(this.lblSensorTemp, "lblSensorTemp");
            this.lblSensorTemp.Name = "lblSensorTemp";
            // 
            // grpDataDump
            // 
            this.grpDataDump.Controls.Add(this.btnDataDump);
            resources.ApplyResources(this.grpDataDump, "grpDataDump");
            this.grpDataDump.Name = "grpDataDump";
            this.grpDataDump.TabStop = false;
            // 
            // grpDebug
            // 
            resources.ApplyResources(this.grpDebug, "grpDebug");
            this.grpDebug.Controls.Add(this.cboUSBPort);
            this.grpDebug.Controls.Add(this.txtConsole);
            this.grpDebug.Controls.Add(this.lblDebug);
            this.grpDebug.Controls.Add(this.btnClearScreen);
            this.grpDebug.Name = "grpDebug";
            this.grpDebug.TabStop = false;
            // 
            // cboUSBPort
            // 
            resources.ApplyResources(this.cboUSBPort, "cboUSBPort");
            this.cboUSBPort.BackColor = System.Drawing.Color.White;
            this.cboUSBPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboUSBPort.FormattingEnabled = true;
            this.cboUSBPort.Name = "cboUSBPort";
            // 
            // txtConsole
            // 
            resources.ApplyResources(this.txtConsole, "txtConsole");
            this.txtConsole.Name = "txtConsole";
            this.txtConsole.ReadOnly = true;
            // 
            // lblDebug
            // 
            resources.ApplyResources(this.lblDebug, "lblDebug");
            this.lblDebug.Name = "lblDebug";
            // 
            // btnClearScreen
            // 
            resources.ApplyResources(this.btnClearScreen, "btnClearScreen");
            this.btnClearScreen.Name = "btnClearScreen";
            this.btnClearScreen.UseVisualStyleBackColor = true;
            this.btnClearScreen.Click += new System.EventHandler(this.btnClearScreen_Click);
            // 
            // HeaderPicture
            // 
            resources.ApplyResources(this.HeaderPicture, "HeaderPicture");
            this.HeaderPicture.Cursor = System.Windows.Forms.Cursors.Hand;
            this.HeaderPicture.Name = "HeaderPicture";
            this.HeaderPicture.TabStop = false;
            this.HeaderPicture.Click += new System.EventHandler(this.HeaderPicture_Click);
            // 
            // lblLiveDataCapacityLitres
            // 
            resources.ApplyResources(this.lblLiveDataCapacityLitres, "lblLiveDataCapacityLitres");
            this.lblLiveDataCapacityLitres.Name = "lblLiveDataCapacityLitres";
            // 
            // txtLiveCapacity
            // 
            resources.ApplyResources(this.txtLiveCapacity, "txtLiveCapacity");
            this.txtLiveCapacity.Name = "txtLiveCapacity";
            this.txtLiveCapacity.ReadOnly = true;
            // 
            // lblLiveDataLevelLitres
            // 
            resources.ApplyResources(this.lblLiveDataLevelLitres, "lblLiveDataLevelLitres");
            this.lblLiveDataLevelLitres.Name = "lblLiveDataLevelLitres";
            // 
            // lblSensorLevel
            // 
            resources.ApplyResources(this.lblSensorLevel, "lblSensorLevel");
            this.lblSensorLevel.Name = "lblSensorLevel";
            // 
            // txtLiveLevel
            // 
            resources.ApplyResources(this.txtLiveLevel, "txtLiveLevel");
            this.txtLiveLevel.Name = "txtLiveLevel";
            this.txtLiveLevel.ReadOnly = true;
            // 
            // lblSensorCapacity
            // 
            resources.ApplyResources(this.lblSensorCapacity, "lblSensorCapacity");
            this.lblSensorCapacity.Name = "lblSensorCapacity";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.ForeColor = System.Drawing.Color.Black;
            this.progressBar1.Maximum = 16;
            this.progressBar1.Name = "progressBar1";
            // 
            // frmPCInterface
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblConnectionStatus);
            this.Controls.Add(this.HeaderPicture);
            this.Controls.Add(this.tabUserOptions);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPCInterface";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPCInterface_FormClosing);
            this.Load += new System.EventHandler(this.frmPCInterface_Load);
            this.grpUpdateSettings.ResumeLayout(false);
            this.grpUpdateSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spnChangeSensorOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnChangeOutlet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UllageSliceDataGrid)).EndInit();
            this.tabUserOptions.ResumeLayout(false);
            this.tabPageMain.ResumeLayout(false);
            this.tabPageFirmware.ResumeLayout(false);
            this.grpFirmware.ResumeLayout(false);
            this.grpLiveData.ResumeLayout(false);
            this.grpLiveData.PerformLayout();
            this.grpDataDump.ResumeLayout(false);
            this.grpDebug.ResumeLayout(false);
            this.grpDebug.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HeaderPicture)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.IO.Ports.SerialPort serialPort1;
        /// <summary>
        /// Starts enabled and ticks once a second from the moment the form is built.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Set to a 1 ms interval but left stopped, so it ticks only once something enables it.
        /// </summary>
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button btnUploadLookup;
        private System.Windows.Forms.Button btnLoadLookup;
        /// <summary>
        /// Users cannot add or delete rows and the Ullage column is read-only, so only the Litres
        /// values are edited, each passing through CellValidating; Litres shows whole numbers with
        /// group separators (N0).
        /// </summary>
        private System.Windows.Forms.DataGridView UllageSliceDataGrid;
        /// <summary>
        /// Accepts 0 to 20 and starts at 2; the outlet spinner has the same range and starts at 8.
        /// </summary>
        private System.Windows.Forms.NumericUpDown spnChangeSensorOffset;
        private System.Windows.Forms.NumericUpDown spnChangeOutlet;
        private System.Windows.Forms.Label lblOutlet;
        private System.Windows.Forms.Label lblOffset;
        private System.Windows.Forms.GroupBox grpUpdateSettings;
        private System.Windows.Forms.Label lblOffsetCM;
        private System.Windows.Forms.Label lblOutletCM;
        private System.Windows.Forms.CheckBox chkSendDateTime;
        private System.Windows.Forms.Button btnDownloadLookup;
        private System.Windows.Forms.Button btnSaveLookup;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Ullage;
        private System.Windows.Forms.DataGridViewTextBoxColumn Litres;
        private System.Windows.Forms.TabControl tabUserOptions;
        private System.Windows.Forms.TabPage tabPageMain;
        private System.Windows.Forms.TabPage tabPageFirmware;
        private System.Windows.Forms.GroupBox grpDebug;
        private System.Windows.Forms.TextBox txtConsole;
        private System.Windows.Forms.Label lblDebug;
        private System.Windows.Forms.Button btnClearScreen;
        private System.Windows.Forms.Button btnLoadFirmware;
        private System.Windows.Forms.Button btnUpdate;
        /// <summary>
        /// Maximum is 16, so progress values run from 0 to 16.
        /// </summary>
        private WinFormControls.TextProgressBar progressBar1;
        private System.Windows.Forms.PictureBox HeaderPicture;
        /// <summary>
        /// DropDownList style lets users pick only a listed port, never type one.
        /// </summary>
        private System.Windows.Forms.ComboBox cboUSBPort;
        private System.Windows.Forms.Label lblItems;
        private System.Windows.Forms.Label lblConnectionStatus;
        private System.Windows.Forms.GroupBox grpDataDump;
        private System.Windows.Forms.Label lblSensorTempCelcius;
        private System.Windows.Forms.Button btnDataDump;
        private System.Windows.Forms.TextBox txtLiveTempData;
        private System.Windows.Forms.TextBox txtLiveData;
        private System.Windows.Forms.Label lblSensorTemp;
        private System.Windows.Forms.Label lblLiveUllage;
        private System.Windows.Forms.Label lblLiveDataCM;
        private System.Windows.Forms.GroupBox grpLiveData;
        private System.Windows.Forms.GroupBox grpFirmware;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Label lblLiveDataCapacityLitres;
        private System.Windows.Forms.TextBox txtLiveCapacity;
        private System.Windows.Forms.Label lblLiveDataLevelLitres;
        private System.Windows.Forms.Label lblSensorLevel;
        private System.Windows.Forms.TextBox txtLiveLevel;
        private System.Windows.Forms.Label lblSensorCapacity;
    }
}
