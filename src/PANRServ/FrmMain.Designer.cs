namespace PANRServ
{
    partial class FrmMain
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the controls that FrmMain.cs declares, with their handlers, on the tabs and the status strip.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageLog = new System.Windows.Forms.TabPage();
            this.tabPageConfig = new System.Windows.Forms.TabPage();
            this.tpTestPureAccess = new System.Windows.Forms.TabPage();
            this.tbTestAlarms = new System.Windows.Forms.TabPage();
            this.tabPageTimezoneMap = new System.Windows.Forms.TabPage();
            this.tabPageAbout = new System.Windows.Forms.TabPage();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBxLogCtrl = new System.Windows.Forms.ComboBox();
            this.label40 = new System.Windows.Forms.Label();
            this.comboBoxLogTStamp = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBoxLogMaxBytes = new System.Windows.Forms.ComboBox();
            this.checkBoxLogToFile = new System.Windows.Forms.CheckBox();
            this.labelSrvcLogDays = new System.Windows.Forms.Label();
            this.textBoxSrvcLogDays = new System.Windows.Forms.TextBox();
            this.buttonViewLog = new System.Windows.Forms.Button();
            this.buttonPurgeLog = new System.Windows.Forms.Button();
            this.trackBarPurgeLog = new System.Windows.Forms.TrackBar();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.panel1PA = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pureAccessUrlText = new System.Windows.Forms.TextBox();
            this.buttonPureAccessUrl_InBrowser = new System.Windows.Forms.Button();
            this.checkBoxPureAccessUrlStripPort = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPureAccessUsername = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPureAccessPassword = new System.Windows.Forms.TextBox();
            this.checkBoxShowPAPass = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoLogin = new System.Windows.Forms.CheckBox();
            this.buttonWsStartStop = new System.Windows.Forms.Button();
            this.checkBoxShowReqBaseURL = new System.Windows.Forms.CheckBox();
            this.checkBoxShowPADetail = new System.Windows.Forms.CheckBox();
            this.checkBoxWsExtraLog = new System.Windows.Forms.CheckBox();
            this.checkBoxQuickUsersLogin = new System.Windows.Forms.CheckBox();
            this.checkBoxOutputSysDate = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxDisregardMsg = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxLockXSecondsAfterAdmit = new System.Windows.Forms.TextBox();
            this.panel2Input = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxInputPort = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxInputUser = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxInputPass = new System.Windows.Forms.TextBox();
            this.checkBoxShowBasicPass = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxInputImgPath = new System.Windows.Forms.TextBox();
            this.buttonSetImgPath = new System.Windows.Forms.Button();
            this.checkBoxBasicInFaster = new System.Windows.Forms.CheckBox();
            this.panel3Output = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxOutputIPAddr = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxOutputPort = new System.Windows.Forms.TextBox();
            this.buttonStartSrvrConnectionOutput = new System.Windows.Forms.Button();
            this.buttonSaveSettings = new System.Windows.Forms.Button();
            this.btnGetTenant = new System.Windows.Forms.Button();
            this.buttonPATestGetUser = new System.Windows.Forms.Button();
            this.buttonPATestGetUsers = new System.Windows.Forms.Button();
            this.buttonTestGetAccesspoint = new System.Windows.Forms.Button();
            this.buttonTestGetAccesspoints = new System.Windows.Forms.Button();
            this.btnClearCache = new System.Windows.Forms.Button();
            this.groupBoxAddedPATests = new System.Windows.Forms.GroupBox();
            this.buttonTestAdmit = new System.Windows.Forms.Button();
            this.buttonTestUnlock = new System.Windows.Forms.Button();
            this.buttonTestLockdown = new System.Windows.Forms.Button();
            this.buttonTestSetnormal = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.txtPureAccessOutput = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.comboBoxTestAlarmsAlarms = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.comboBoxTestAlarmsDoors = new System.Windows.Forms.ComboBox();
            this.buttonTestAlarmsFillComboBox = new System.Windows.Forms.Button();
            this.buttonTestAlarmsSendMsg = new System.Windows.Forms.Button();
            this.buttonSendLockDn = new System.Windows.Forms.Button();
            this.buttonTZGrid_Init = new System.Windows.Forms.Button();
            this.checkBoxTZGrid_InclWindowsTZInfo = new System.Windows.Forms.CheckBox();
            this.buttonTZGrid_AddOffsets = new System.Windows.Forms.Button();
            this.label20 = new System.Windows.Forms.Label();
            this.textBoxTZGrid_ExportJsonFilename = new System.Windows.Forms.TextBox();
            this.buttonTZGrid_ExportToJson = new System.Windows.Forms.Button();
            this.buttonTZGrid_wJsonExport = new System.Windows.Forms.Button();
            this.checkBoxTZGrid_DaylightSavings = new System.Windows.Forms.CheckBox();
            this.labelTZGrid_status = new System.Windows.Forms.Label();
            this.dataGridViewTimezoneMap = new System.Windows.Forms.DataGridView();
            this.labelAssemblyVersion = new System.Windows.Forms.Label();
            this.labelAssemblyCopyright = new System.Windows.Forms.Label();
            this.ColumnIsonId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnIsonLabel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnTZoneIdx = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnTZoneLabel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnMatched = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnIsonOffsetStandardT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnIsonOffsetSavingsT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelReqThCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelWSNotificationsState = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl1.SuspendLayout();
            this.tabPageLog.SuspendLayout();
            this.tabPageConfig.SuspendLayout();
            this.tpTestPureAccess.SuspendLayout();
            this.tbTestAlarms.SuspendLayout();
            this.tabPageTimezoneMap.SuspendLayout();
            this.tabPageAbout.SuspendLayout();
            this.panel1PA.SuspendLayout();
            this.panel2Input.SuspendLayout();
            this.panel3Output.SuspendLayout();
            this.groupBoxAddedPATests.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPurgeLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTimezoneMap)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageLog);
            this.tabControl1.Controls.Add(this.tabPageConfig);
            this.tabControl1.Controls.Add(this.tpTestPureAccess);
            this.tabControl1.Controls.Add(this.tbTestAlarms);
            this.tabControl1.Controls.Add(this.tabPageTimezoneMap);
            this.tabControl1.Controls.Add(this.tabPageAbout);
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(900, 578);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageLog
            // 
            this.tabPageLog.Controls.Add(this.label11);
            this.tabPageLog.Controls.Add(this.comboBxLogCtrl);
            this.tabPageLog.Controls.Add(this.label40);
            this.tabPageLog.Controls.Add(this.comboBoxLogTStamp);
            this.tabPageLog.Controls.Add(this.label14);
            this.tabPageLog.Controls.Add(this.comboBoxLogMaxBytes);
            this.tabPageLog.Controls.Add(this.checkBoxLogToFile);
            this.tabPageLog.Controls.Add(this.labelSrvcLogDays);
            this.tabPageLog.Controls.Add(this.textBoxSrvcLogDays);
            this.tabPageLog.Controls.Add(this.buttonViewLog);
            this.tabPageLog.Controls.Add(this.buttonPurgeLog);
            this.tabPageLog.Controls.Add(this.trackBarPurgeLog);
            this.tabPageLog.Controls.Add(this.textBoxLog);
            this.tabPageLog.Location = new System.Drawing.Point(4, 22);
            this.tabPageLog.Name = "tabPageLog";
            this.tabPageLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLog.Size = new System.Drawing.Size(892, 552);
            this.tabPageLog.TabIndex = 1;
            this.tabPageLog.Text = "Log";
            this.tabPageLog.UseVisualStyleBackColor = true;
            // 
            // tabPageConfig
            // 
            this.tabPageConfig.Controls.Add(this.panel1PA);
            this.tabPageConfig.Controls.Add(this.panel2Input);
            this.tabPageConfig.Controls.Add(this.panel3Output);
            this.tabPageConfig.Controls.Add(this.buttonSaveSettings);
            this.tabPageConfig.Location = new System.Drawing.Point(4, 22);
            this.tabPageConfig.Name = "tabPageConfig";
            this.tabPageConfig.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConfig.Size = new System.Drawing.Size(892, 552);
            this.tabPageConfig.TabIndex = 2;
            this.tabPageConfig.Text = "Config";
            this.tabPageConfig.UseVisualStyleBackColor = true;
            // 
            // tpTestPureAccess
            // 
            this.tpTestPureAccess.Controls.Add(this.btnGetTenant);
            this.tpTestPureAccess.Controls.Add(this.buttonPATestGetUser);
            this.tpTestPureAccess.Controls.Add(this.buttonPATestGetUsers);
            this.tpTestPureAccess.Controls.Add(this.buttonTestGetAccesspoint);
            this.tpTestPureAccess.Controls.Add(this.buttonTestGetAccesspoints);
            this.tpTestPureAccess.Controls.Add(this.btnClearCache);
            this.tpTestPureAccess.Controls.Add(this.groupBoxAddedPATests);
            this.tpTestPureAccess.Controls.Add(this.label7);
            this.tpTestPureAccess.Controls.Add(this.txtPureAccessOutput);
            this.tpTestPureAccess.Location = new System.Drawing.Point(4, 22);
            this.tpTestPureAccess.Name = "tpTestPureAccess";
            this.tpTestPureAccess.Padding = new System.Windows.Forms.Padding(3);
            this.tpTestPureAccess.Size = new System.Drawing.Size(892, 552);
            this.tpTestPureAccess.TabIndex = 3;
            this.tpTestPureAccess.Text = "Test service";
            this.tpTestPureAccess.UseVisualStyleBackColor = true;
            // 
            // tbTestAlarms
            // 
            this.tbTestAlarms.Controls.Add(this.label17);
            this.tbTestAlarms.Controls.Add(this.comboBoxTestAlarmsAlarms);
            this.tbTestAlarms.Controls.Add(this.label18);
            this.tbTestAlarms.Controls.Add(this.comboBoxTestAlarmsDoors);
            this.tbTestAlarms.Controls.Add(this.buttonTestAlarmsFillComboBox);
            this.tbTestAlarms.Controls.Add(this.buttonTestAlarmsSendMsg);
            this.tbTestAlarms.Controls.Add(this.buttonSendLockDn);
            this.tbTestAlarms.Location = new System.Drawing.Point(4, 22);
            this.tbTestAlarms.Name = "tbTestAlarms";
            this.tbTestAlarms.Padding = new System.Windows.Forms.Padding(3);
            this.tbTestAlarms.Size = new System.Drawing.Size(892, 552);
            this.tbTestAlarms.TabIndex = 4;
            this.tbTestAlarms.Text = "Test alarms";
            this.tbTestAlarms.UseVisualStyleBackColor = true;
            // 
            // tabPageTimezoneMap
            // 
            this.tabPageTimezoneMap.Controls.Add(this.buttonTZGrid_Init);
            this.tabPageTimezoneMap.Controls.Add(this.checkBoxTZGrid_InclWindowsTZInfo);
            this.tabPageTimezoneMap.Controls.Add(this.buttonTZGrid_AddOffsets);
            this.tabPageTimezoneMap.Controls.Add(this.label20);
            this.tabPageTimezoneMap.Controls.Add(this.textBoxTZGrid_ExportJsonFilename);
            this.tabPageTimezoneMap.Controls.Add(this.buttonTZGrid_ExportToJson);
            this.tabPageTimezoneMap.Controls.Add(this.buttonTZGrid_wJsonExport);
            this.tabPageTimezoneMap.Controls.Add(this.checkBoxTZGrid_DaylightSavings);
            this.tabPageTimezoneMap.Controls.Add(this.labelTZGrid_status);
            this.tabPageTimezoneMap.Controls.Add(this.dataGridViewTimezoneMap);
            this.tabPageTimezoneMap.Location = new System.Drawing.Point(4, 22);
            this.tabPageTimezoneMap.Name = "tabPageTimezoneMap";
            this.tabPageTimezoneMap.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTimezoneMap.Size = new System.Drawing.Size(892, 552);
            this.tabPageTimezoneMap.TabIndex = 5;
            this.tabPageTimezoneMap.Text = "Time-zone map";
            this.tabPageTimezoneMap.UseVisualStyleBackColor = true;
            // 
            // tabPageAbout
            // 
            this.tabPageAbout.Controls.Add(this.labelAssemblyVersion);
            this.tabPageAbout.Controls.Add(this.labelAssemblyCopyright);
            this.tabPageAbout.Location = new System.Drawing.Point(4, 22);
            this.tabPageAbout.Name = "tabPageAbout";
            this.tabPageAbout.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAbout.Size = new System.Drawing.Size(892, 552);
            this.tabPageAbout.TabIndex = 6;
            this.tabPageAbout.Text = "About";
            this.tabPageAbout.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(8, 11);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(60, 13);
            this.label11.TabIndex = 7;
            this.label11.Text = "Log level";
            // 
            // comboBxLogCtrl
            // 
            this.comboBxLogCtrl.Items.AddRange(new object[] {
            "0 - Critical",
            "1 - Error",
            "2 - Info",
            "3 - Pending",
            "4 - Debug",
            "5 - All"});
            this.comboBxLogCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBxLogCtrl.FormattingEnabled = true;
            this.comboBxLogCtrl.Location = new System.Drawing.Point(70, 8);
            this.comboBxLogCtrl.Name = "comboBxLogCtrl";
            this.comboBxLogCtrl.Size = new System.Drawing.Size(120, 21);
            this.comboBxLogCtrl.TabIndex = 8;
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(200, 11);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(65, 13);
            this.label40.TabIndex = 9;
            this.label40.Text = "Time stamp";
            // 
            // comboBoxLogTStamp
            // 
            this.comboBoxLogTStamp.Items.AddRange(new object[] {
            "None",
            "Date and time",
            "Time only",
            "Date only"});
            this.comboBoxLogTStamp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLogTStamp.FormattingEnabled = true;
            this.comboBoxLogTStamp.Location = new System.Drawing.Point(270, 8);
            this.comboBoxLogTStamp.Name = "comboBoxLogTStamp";
            this.comboBoxLogTStamp.Size = new System.Drawing.Size(120, 21);
            this.comboBoxLogTStamp.TabIndex = 10;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(400, 11);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(60, 13);
            this.label14.TabIndex = 11;
            this.label14.Text = "Max bytes";
            // 
            // comboBoxLogMaxBytes
            // 
            this.comboBoxLogMaxBytes.Items.AddRange(new object[] {
            "5000",
            "15000",
            "32767"});
            this.comboBoxLogMaxBytes.FormattingEnabled = true;
            this.comboBoxLogMaxBytes.Location = new System.Drawing.Point(465, 8);
            this.comboBoxLogMaxBytes.Name = "comboBoxLogMaxBytes";
            this.comboBoxLogMaxBytes.Size = new System.Drawing.Size(80, 21);
            this.comboBoxLogMaxBytes.TabIndex = 12;
            this.comboBoxLogMaxBytes.SelectedIndexChanged += new System.EventHandler(this.comboBoxLogMaxBytes_SelectedIndexChanged);
            // 
            // checkBoxLogToFile
            // 
            this.checkBoxLogToFile.AutoSize = true;
            this.checkBoxLogToFile.Location = new System.Drawing.Point(8, 38);
            this.checkBoxLogToFile.Name = "checkBoxLogToFile";
            this.checkBoxLogToFile.Size = new System.Drawing.Size(90, 17);
            this.checkBoxLogToFile.TabIndex = 13;
            this.checkBoxLogToFile.Text = "Log to file";
            this.checkBoxLogToFile.UseVisualStyleBackColor = true;
            this.checkBoxLogToFile.CheckedChanged += new System.EventHandler(this.checkBoxLogToFile_CheckedChanged);
            // 
            // labelSrvcLogDays
            // 
            this.labelSrvcLogDays.AutoSize = true;
            this.labelSrvcLogDays.Location = new System.Drawing.Point(110, 39);
            this.labelSrvcLogDays.Name = "labelSrvcLogDays";
            this.labelSrvcLogDays.Size = new System.Drawing.Size(50, 13);
            this.labelSrvcLogDays.TabIndex = 14;
            this.labelSrvcLogDays.Text = "Log days";
            // 
            // textBoxSrvcLogDays
            // 
            this.textBoxSrvcLogDays.Location = new System.Drawing.Point(170, 36);
            this.textBoxSrvcLogDays.Name = "textBoxSrvcLogDays";
            this.textBoxSrvcLogDays.Size = new System.Drawing.Size(50, 20);
            this.textBoxSrvcLogDays.TabIndex = 15;
            this.textBoxSrvcLogDays.Leave += new System.EventHandler(this.textBoxSrvcLogDays_Leave);
            // 
            // buttonViewLog
            // 
            this.buttonViewLog.Location = new System.Drawing.Point(230, 34);
            this.buttonViewLog.Name = "buttonViewLog";
            this.buttonViewLog.Size = new System.Drawing.Size(80, 23);
            this.buttonViewLog.TabIndex = 16;
            this.buttonViewLog.Text = "View log";
            this.buttonViewLog.UseVisualStyleBackColor = true;
            this.buttonViewLog.Click += new System.EventHandler(this.buttonViewLog_Click);
            // 
            // buttonPurgeLog
            // 
            this.buttonPurgeLog.Location = new System.Drawing.Point(320, 34);
            this.buttonPurgeLog.Name = "buttonPurgeLog";
            this.buttonPurgeLog.Size = new System.Drawing.Size(80, 23);
            this.buttonPurgeLog.TabIndex = 17;
            this.buttonPurgeLog.Text = "Purge";
            this.buttonPurgeLog.UseVisualStyleBackColor = true;
            this.buttonPurgeLog.Click += new System.EventHandler(this.buttonPurgeLog_Click);
            // 
            // trackBarPurgeLog
            // 
            this.trackBarPurgeLog.Location = new System.Drawing.Point(405, 32);
            this.trackBarPurgeLog.Maximum = 100;
            this.trackBarPurgeLog.Name = "trackBarPurgeLog";
            this.trackBarPurgeLog.Size = new System.Drawing.Size(150, 45);
            this.trackBarPurgeLog.TabIndex = 18;
            this.trackBarPurgeLog.TickFrequency = 10;
            this.trackBarPurgeLog.Value = 50;
            // 
            // textBoxLog
            // 
            this.textBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLog.Location = new System.Drawing.Point(8, 80);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(876, 466);
            this.textBoxLog.TabIndex = 19;
            // 
            // panel1PA
            // 
            this.panel1PA.Controls.Add(this.label1);
            this.panel1PA.Controls.Add(this.pureAccessUrlText);
            this.panel1PA.Controls.Add(this.buttonPureAccessUrl_InBrowser);
            this.panel1PA.Controls.Add(this.checkBoxPureAccessUrlStripPort);
            this.panel1PA.Controls.Add(this.label2);
            this.panel1PA.Controls.Add(this.txtPureAccessUsername);
            this.panel1PA.Controls.Add(this.label3);
            this.panel1PA.Controls.Add(this.txtPureAccessPassword);
            this.panel1PA.Controls.Add(this.checkBoxShowPAPass);
            this.panel1PA.Controls.Add(this.checkBoxAutoLogin);
            this.panel1PA.Controls.Add(this.buttonWsStartStop);
            this.panel1PA.Controls.Add(this.checkBoxShowReqBaseURL);
            this.panel1PA.Controls.Add(this.checkBoxShowPADetail);
            this.panel1PA.Controls.Add(this.checkBoxWsExtraLog);
            this.panel1PA.Controls.Add(this.checkBoxQuickUsersLogin);
            this.panel1PA.Controls.Add(this.checkBoxOutputSysDate);
            this.panel1PA.Controls.Add(this.label4);
            this.panel1PA.Controls.Add(this.comboBoxDisregardMsg);
            this.panel1PA.Controls.Add(this.label12);
            this.panel1PA.Controls.Add(this.textBoxLockXSecondsAfterAdmit);
            this.panel1PA.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1PA.Location = new System.Drawing.Point(8, 8);
            this.panel1PA.Name = "panel1PA";
            this.panel1PA.Size = new System.Drawing.Size(876, 124);
            this.panel1PA.TabIndex = 20;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Service URL";
            // 
            // pureAccessUrlText
            // 
            this.pureAccessUrlText.Location = new System.Drawing.Point(110, 8);
            this.pureAccessUrlText.Name = "pureAccessUrlText";
            this.pureAccessUrlText.Size = new System.Drawing.Size(400, 20);
            this.pureAccessUrlText.TabIndex = 22;
            this.pureAccessUrlText.TextChanged += new System.EventHandler(this.pureAccessUrlText_TextChanged);
            this.pureAccessUrlText.Leave += new System.EventHandler(this.pureAccessUrlText_Leave);
            // 
            // buttonPureAccessUrl_InBrowser
            // 
            this.buttonPureAccessUrl_InBrowser.Location = new System.Drawing.Point(520, 6);
            this.buttonPureAccessUrl_InBrowser.Name = "buttonPureAccessUrl_InBrowser";
            this.buttonPureAccessUrl_InBrowser.Size = new System.Drawing.Size(70, 23);
            this.buttonPureAccessUrl_InBrowser.TabIndex = 23;
            this.buttonPureAccessUrl_InBrowser.Text = "Open";
            this.buttonPureAccessUrl_InBrowser.UseVisualStyleBackColor = true;
            this.buttonPureAccessUrl_InBrowser.Click += new System.EventHandler(this.buttonPureAccessUrl_InBrowser_Click);
            // 
            // checkBoxPureAccessUrlStripPort
            // 
            this.checkBoxPureAccessUrlStripPort.AutoSize = true;
            this.checkBoxPureAccessUrlStripPort.Location = new System.Drawing.Point(600, 10);
            this.checkBoxPureAccessUrlStripPort.Name = "checkBoxPureAccessUrlStripPort";
            this.checkBoxPureAccessUrlStripPort.Size = new System.Drawing.Size(80, 17);
            this.checkBoxPureAccessUrlStripPort.TabIndex = 24;
            this.checkBoxPureAccessUrlStripPort.Text = "Strip port";
            this.checkBoxPureAccessUrlStripPort.UseVisualStyleBackColor = true;
            this.checkBoxPureAccessUrlStripPort.CheckedChanged += new System.EventHandler(this.checkBoxPureAccessUrlStripPort_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 25;
            this.label2.Text = "User name";
            // 
            // txtPureAccessUsername
            // 
            this.txtPureAccessUsername.Location = new System.Drawing.Point(110, 36);
            this.txtPureAccessUsername.Name = "txtPureAccessUsername";
            this.txtPureAccessUsername.Size = new System.Drawing.Size(180, 20);
            this.txtPureAccessUsername.TabIndex = 26;
            this.txtPureAccessUsername.Leave += new System.EventHandler(this.txtPureAccessUsername_Leave);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(300, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 27;
            this.label3.Text = "Password";
            // 
            // txtPureAccessPassword
            // 
            this.txtPureAccessPassword.Location = new System.Drawing.Point(370, 36);
            this.txtPureAccessPassword.Name = "txtPureAccessPassword";
            this.txtPureAccessPassword.PasswordChar = '*';
            this.txtPureAccessPassword.Size = new System.Drawing.Size(140, 20);
            this.txtPureAccessPassword.TabIndex = 28;
            this.txtPureAccessPassword.Leave += new System.EventHandler(this.txtPureAccessPassword_Leave);
            // 
            // checkBoxShowPAPass
            // 
            this.checkBoxShowPAPass.AutoSize = true;
            this.checkBoxShowPAPass.Location = new System.Drawing.Point(520, 38);
            this.checkBoxShowPAPass.Name = "checkBoxShowPAPass";
            this.checkBoxShowPAPass.Size = new System.Drawing.Size(60, 17);
            this.checkBoxShowPAPass.TabIndex = 29;
            this.checkBoxShowPAPass.Text = "Show";
            this.checkBoxShowPAPass.UseVisualStyleBackColor = true;
            this.checkBoxShowPAPass.CheckedChanged += new System.EventHandler(this.checkBoxShowPAPass_CheckedChanged);
            // 
            // checkBoxAutoLogin
            // 
            this.checkBoxAutoLogin.AutoSize = true;
            this.checkBoxAutoLogin.Location = new System.Drawing.Point(8, 66);
            this.checkBoxAutoLogin.Name = "checkBoxAutoLogin";
            this.checkBoxAutoLogin.Size = new System.Drawing.Size(120, 17);
            this.checkBoxAutoLogin.TabIndex = 30;
            this.checkBoxAutoLogin.Text = "Websocket on";
            this.checkBoxAutoLogin.UseVisualStyleBackColor = true;
            // 
            // buttonWsStartStop
            // 
            this.buttonWsStartStop.Location = new System.Drawing.Point(130, 62);
            this.buttonWsStartStop.Name = "buttonWsStartStop";
            this.buttonWsStartStop.Size = new System.Drawing.Size(70, 23);
            this.buttonWsStartStop.TabIndex = 31;
            this.buttonWsStartStop.Text = "STOP";
            this.buttonWsStartStop.UseVisualStyleBackColor = true;
            this.buttonWsStartStop.Click += new System.EventHandler(this.buttonWsStartStop_Click);
            // 
            // checkBoxShowReqBaseURL
            // 
            this.checkBoxShowReqBaseURL.AutoSize = true;
            this.checkBoxShowReqBaseURL.Location = new System.Drawing.Point(210, 66);
            this.checkBoxShowReqBaseURL.Name = "checkBoxShowReqBaseURL";
            this.checkBoxShowReqBaseURL.Size = new System.Drawing.Size(130, 17);
            this.checkBoxShowReqBaseURL.TabIndex = 32;
            this.checkBoxShowReqBaseURL.Text = "Show request URL";
            this.checkBoxShowReqBaseURL.UseVisualStyleBackColor = true;
            this.checkBoxShowReqBaseURL.CheckedChanged += new System.EventHandler(this.checkBoxShowReqBaseURL_CheckedChanged);
            // 
            // checkBoxShowPADetail
            // 
            this.checkBoxShowPADetail.AutoSize = true;
            this.checkBoxShowPADetail.Location = new System.Drawing.Point(345, 66);
            this.checkBoxShowPADetail.Name = "checkBoxShowPADetail";
            this.checkBoxShowPADetail.Size = new System.Drawing.Size(100, 17);
            this.checkBoxShowPADetail.TabIndex = 33;
            this.checkBoxShowPADetail.Text = "Show detail";
            this.checkBoxShowPADetail.UseVisualStyleBackColor = true;
            this.checkBoxShowPADetail.CheckedChanged += new System.EventHandler(this.checkBoxShowPADetail_CheckedChanged);
            // 
            // checkBoxWsExtraLog
            // 
            this.checkBoxWsExtraLog.AutoSize = true;
            this.checkBoxWsExtraLog.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxWsExtraLog.Checked = true;
            this.checkBoxWsExtraLog.Location = new System.Drawing.Point(450, 66);
            this.checkBoxWsExtraLog.Name = "checkBoxWsExtraLog";
            this.checkBoxWsExtraLog.Size = new System.Drawing.Size(140, 17);
            this.checkBoxWsExtraLog.TabIndex = 34;
            this.checkBoxWsExtraLog.Text = "Extra websocket log";
            this.checkBoxWsExtraLog.UseVisualStyleBackColor = true;
            this.checkBoxWsExtraLog.CheckedChanged += new System.EventHandler(this.checkBoxWsExtraLog_CheckedChanged);
            // 
            // checkBoxQuickUsersLogin
            // 
            this.checkBoxQuickUsersLogin.AutoSize = true;
            this.checkBoxQuickUsersLogin.Location = new System.Drawing.Point(8, 94);
            this.checkBoxQuickUsersLogin.Name = "checkBoxQuickUsersLogin";
            this.checkBoxQuickUsersLogin.Size = new System.Drawing.Size(130, 17);
            this.checkBoxQuickUsersLogin.TabIndex = 35;
            this.checkBoxQuickUsersLogin.Text = "Quick users login";
            this.checkBoxQuickUsersLogin.UseVisualStyleBackColor = true;
            // 
            // checkBoxOutputSysDate
            // 
            this.checkBoxOutputSysDate.AutoSize = true;
            this.checkBoxOutputSysDate.Location = new System.Drawing.Point(145, 94);
            this.checkBoxOutputSysDate.Name = "checkBoxOutputSysDate";
            this.checkBoxOutputSysDate.Size = new System.Drawing.Size(140, 17);
            this.checkBoxOutputSysDate.TabIndex = 36;
            this.checkBoxOutputSysDate.Text = "Output system date";
            this.checkBoxOutputSysDate.UseVisualStyleBackColor = true;
            this.checkBoxOutputSysDate.CheckedChanged += new System.EventHandler(this.checkBoxOutputSysDate_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(295, 95);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 13);
            this.label4.TabIndex = 37;
            this.label4.Text = "Disregard";
            // 
            // comboBoxDisregardMsg
            // 
            this.comboBoxDisregardMsg.Items.AddRange(new object[] {
            "None",
            "Open status",
            "Connected status",
            "Both"});
            this.comboBoxDisregardMsg.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDisregardMsg.FormattingEnabled = true;
            this.comboBoxDisregardMsg.Location = new System.Drawing.Point(355, 92);
            this.comboBoxDisregardMsg.Name = "comboBoxDisregardMsg";
            this.comboBoxDisregardMsg.Size = new System.Drawing.Size(150, 21);
            this.comboBoxDisregardMsg.TabIndex = 38;
            this.comboBoxDisregardMsg.SelectedIndexChanged += new System.EventHandler(this.comboBoxDisregardMsg_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(515, 95);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(135, 13);
            this.label12.TabIndex = 39;
            this.label12.Text = "Lock seconds after admit";
            // 
            // textBoxLockXSecondsAfterAdmit
            // 
            this.textBoxLockXSecondsAfterAdmit.Location = new System.Drawing.Point(655, 92);
            this.textBoxLockXSecondsAfterAdmit.Name = "textBoxLockXSecondsAfterAdmit";
            this.textBoxLockXSecondsAfterAdmit.Size = new System.Drawing.Size(40, 20);
            this.textBoxLockXSecondsAfterAdmit.TabIndex = 40;
            this.textBoxLockXSecondsAfterAdmit.Leave += new System.EventHandler(this.textBoxLockXSecondsAfterAdmit_Leave);
            // 
            // panel2Input
            // 
            this.panel2Input.Controls.Add(this.label5);
            this.panel2Input.Controls.Add(this.textBoxInputPort);
            this.panel2Input.Controls.Add(this.label8);
            this.panel2Input.Controls.Add(this.textBoxInputUser);
            this.panel2Input.Controls.Add(this.label13);
            this.panel2Input.Controls.Add(this.textBoxInputPass);
            this.panel2Input.Controls.Add(this.checkBoxShowBasicPass);
            this.panel2Input.Controls.Add(this.label6);
            this.panel2Input.Controls.Add(this.textBoxInputImgPath);
            this.panel2Input.Controls.Add(this.buttonSetImgPath);
            this.panel2Input.Controls.Add(this.checkBoxBasicInFaster);
            this.panel2Input.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2Input.Location = new System.Drawing.Point(8, 138);
            this.panel2Input.Name = "panel2Input";
            this.panel2Input.Size = new System.Drawing.Size(876, 68);
            this.panel2Input.TabIndex = 41;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 11);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 13);
            this.label5.TabIndex = 42;
            this.label5.Text = "Input port";
            // 
            // textBoxInputPort
            // 
            this.textBoxInputPort.Location = new System.Drawing.Point(110, 8);
            this.textBoxInputPort.Name = "textBoxInputPort";
            this.textBoxInputPort.Size = new System.Drawing.Size(60, 20);
            this.textBoxInputPort.TabIndex = 43;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(180, 11);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(55, 13);
            this.label8.TabIndex = 44;
            this.label8.Text = "Input user";
            // 
            // textBoxInputUser
            // 
            this.textBoxInputUser.Location = new System.Drawing.Point(245, 8);
            this.textBoxInputUser.Name = "textBoxInputUser";
            this.textBoxInputUser.Size = new System.Drawing.Size(120, 20);
            this.textBoxInputUser.TabIndex = 45;
            this.textBoxInputUser.TextChanged += new System.EventHandler(this.textBoxInputUser_TextChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(375, 11);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(80, 13);
            this.label13.TabIndex = 46;
            this.label13.Text = "Input password";
            // 
            // textBoxInputPass
            // 
            this.textBoxInputPass.Location = new System.Drawing.Point(460, 8);
            this.textBoxInputPass.Name = "textBoxInputPass";
            this.textBoxInputPass.PasswordChar = '*';
            this.textBoxInputPass.Size = new System.Drawing.Size(120, 20);
            this.textBoxInputPass.TabIndex = 47;
            this.textBoxInputPass.TextChanged += new System.EventHandler(this.textBoxInputPass_TextChanged);
            // 
            // checkBoxShowBasicPass
            // 
            this.checkBoxShowBasicPass.AutoSize = true;
            this.checkBoxShowBasicPass.Location = new System.Drawing.Point(590, 10);
            this.checkBoxShowBasicPass.Name = "checkBoxShowBasicPass";
            this.checkBoxShowBasicPass.Size = new System.Drawing.Size(60, 17);
            this.checkBoxShowBasicPass.TabIndex = 48;
            this.checkBoxShowBasicPass.Text = "Show";
            this.checkBoxShowBasicPass.UseVisualStyleBackColor = true;
            this.checkBoxShowBasicPass.CheckedChanged += new System.EventHandler(this.checkBoxShowBasicPass_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 39);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 13);
            this.label6.TabIndex = 49;
            this.label6.Text = "Image folder";
            // 
            // textBoxInputImgPath
            // 
            this.textBoxInputImgPath.Location = new System.Drawing.Point(110, 36);
            this.textBoxInputImgPath.Name = "textBoxInputImgPath";
            this.textBoxInputImgPath.Size = new System.Drawing.Size(400, 20);
            this.textBoxInputImgPath.TabIndex = 50;
            this.textBoxInputImgPath.DoubleClick += new System.EventHandler(this.textBoxInputImgPath_DoubleClick);
            // 
            // buttonSetImgPath
            // 
            this.buttonSetImgPath.Location = new System.Drawing.Point(520, 34);
            this.buttonSetImgPath.Name = "buttonSetImgPath";
            this.buttonSetImgPath.Size = new System.Drawing.Size(40, 23);
            this.buttonSetImgPath.TabIndex = 51;
            this.buttonSetImgPath.Text = "...";
            this.buttonSetImgPath.UseVisualStyleBackColor = true;
            this.buttonSetImgPath.Click += new System.EventHandler(this.buttonSetImgPath_Click);
            // 
            // checkBoxBasicInFaster
            // 
            this.checkBoxBasicInFaster.AutoSize = true;
            this.checkBoxBasicInFaster.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBasicInFaster.Checked = true;
            this.checkBoxBasicInFaster.Location = new System.Drawing.Point(570, 38);
            this.checkBoxBasicInFaster.Name = "checkBoxBasicInFaster";
            this.checkBoxBasicInFaster.Size = new System.Drawing.Size(130, 17);
            this.checkBoxBasicInFaster.TabIndex = 52;
            this.checkBoxBasicInFaster.Text = "Faster basic input";
            this.checkBoxBasicInFaster.UseVisualStyleBackColor = true;
            this.checkBoxBasicInFaster.CheckedChanged += new System.EventHandler(this.checkBoxBasicInFaster_CheckedChanged);
            // 
            // panel3Output
            // 
            this.panel3Output.Controls.Add(this.label9);
            this.panel3Output.Controls.Add(this.textBoxOutputIPAddr);
            this.panel3Output.Controls.Add(this.label10);
            this.panel3Output.Controls.Add(this.textBoxOutputPort);
            this.panel3Output.Controls.Add(this.buttonStartSrvrConnectionOutput);
            this.panel3Output.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3Output.Location = new System.Drawing.Point(8, 212);
            this.panel3Output.Name = "panel3Output";
            this.panel3Output.Size = new System.Drawing.Size(876, 40);
            this.panel3Output.TabIndex = 53;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 11);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 13);
            this.label9.TabIndex = 54;
            this.label9.Text = "Output IP";
            // 
            // textBoxOutputIPAddr
            // 
            this.textBoxOutputIPAddr.Location = new System.Drawing.Point(110, 8);
            this.textBoxOutputIPAddr.Name = "textBoxOutputIPAddr";
            this.textBoxOutputIPAddr.Size = new System.Drawing.Size(120, 20);
            this.textBoxOutputIPAddr.TabIndex = 55;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(240, 11);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(65, 13);
            this.label10.TabIndex = 56;
            this.label10.Text = "Output port";
            // 
            // textBoxOutputPort
            // 
            this.textBoxOutputPort.Location = new System.Drawing.Point(310, 8);
            this.textBoxOutputPort.Name = "textBoxOutputPort";
            this.textBoxOutputPort.Size = new System.Drawing.Size(60, 20);
            this.textBoxOutputPort.TabIndex = 57;
            // 
            // buttonStartSrvrConnectionOutput
            // 
            this.buttonStartSrvrConnectionOutput.Location = new System.Drawing.Point(380, 6);
            this.buttonStartSrvrConnectionOutput.Name = "buttonStartSrvrConnectionOutput";
            this.buttonStartSrvrConnectionOutput.Size = new System.Drawing.Size(100, 23);
            this.buttonStartSrvrConnectionOutput.TabIndex = 58;
            this.buttonStartSrvrConnectionOutput.Text = "Start output";
            this.buttonStartSrvrConnectionOutput.UseVisualStyleBackColor = true;
            this.buttonStartSrvrConnectionOutput.Click += new System.EventHandler(this.buttonStartServerConnectionOutput_Click);
            // 
            // buttonSaveSettings
            // 
            this.buttonSaveSettings.Location = new System.Drawing.Point(8, 260);
            this.buttonSaveSettings.Name = "buttonSaveSettings";
            this.buttonSaveSettings.Size = new System.Drawing.Size(120, 23);
            this.buttonSaveSettings.TabIndex = 59;
            this.buttonSaveSettings.Text = "Save Settings";
            this.buttonSaveSettings.UseVisualStyleBackColor = true;
            this.buttonSaveSettings.Click += new System.EventHandler(this.buttonSaveSettings_Click);
            // 
            // btnGetTenant
            // 
            this.btnGetTenant.Location = new System.Drawing.Point(8, 8);
            this.btnGetTenant.Name = "btnGetTenant";
            this.btnGetTenant.Size = new System.Drawing.Size(100, 23);
            this.btnGetTenant.TabIndex = 60;
            this.btnGetTenant.Text = "Get Tenant";
            this.btnGetTenant.UseVisualStyleBackColor = true;
            this.btnGetTenant.Click += new System.EventHandler(this.btnGetTenant_Click);
            // 
            // buttonPATestGetUser
            // 
            this.buttonPATestGetUser.Location = new System.Drawing.Point(114, 8);
            this.buttonPATestGetUser.Name = "buttonPATestGetUser";
            this.buttonPATestGetUser.Size = new System.Drawing.Size(100, 23);
            this.buttonPATestGetUser.TabIndex = 61;
            this.buttonPATestGetUser.Text = "Get User";
            this.buttonPATestGetUser.UseVisualStyleBackColor = true;
            this.buttonPATestGetUser.Click += new System.EventHandler(this.buttonPATestGetUser_Click);
            // 
            // buttonPATestGetUsers
            // 
            this.buttonPATestGetUsers.Location = new System.Drawing.Point(220, 8);
            this.buttonPATestGetUsers.Name = "buttonPATestGetUsers";
            this.buttonPATestGetUsers.Size = new System.Drawing.Size(100, 23);
            this.buttonPATestGetUsers.TabIndex = 62;
            this.buttonPATestGetUsers.Text = "Get Users";
            this.buttonPATestGetUsers.UseVisualStyleBackColor = true;
            this.buttonPATestGetUsers.Click += new System.EventHandler(this.buttonPATestGetUsers_Click);
            // 
            // buttonTestGetAccesspoint
            // 
            this.buttonTestGetAccesspoint.Location = new System.Drawing.Point(326, 8);
            this.buttonTestGetAccesspoint.Name = "buttonTestGetAccesspoint";
            this.buttonTestGetAccesspoint.Size = new System.Drawing.Size(120, 23);
            this.buttonTestGetAccesspoint.TabIndex = 63;
            this.buttonTestGetAccesspoint.Text = "Get Access Point";
            this.buttonTestGetAccesspoint.UseVisualStyleBackColor = true;
            this.buttonTestGetAccesspoint.Click += new System.EventHandler(this.buttonTestGetAccessPoint_Click);
            // 
            // buttonTestGetAccesspoints
            // 
            this.buttonTestGetAccesspoints.Location = new System.Drawing.Point(452, 8);
            this.buttonTestGetAccesspoints.Name = "buttonTestGetAccesspoints";
            this.buttonTestGetAccesspoints.Size = new System.Drawing.Size(120, 23);
            this.buttonTestGetAccesspoints.TabIndex = 64;
            this.buttonTestGetAccesspoints.Text = "Get Access Points";
            this.buttonTestGetAccesspoints.UseVisualStyleBackColor = true;
            this.buttonTestGetAccesspoints.Click += new System.EventHandler(this.buttonTestGetAccessPoints_Click);
            // 
            // btnClearCache
            // 
            this.btnClearCache.Location = new System.Drawing.Point(578, 8);
            this.btnClearCache.Name = "btnClearCache";
            this.btnClearCache.Size = new System.Drawing.Size(100, 23);
            this.btnClearCache.TabIndex = 65;
            this.btnClearCache.Text = "Clear cache";
            this.btnClearCache.UseVisualStyleBackColor = true;
            this.btnClearCache.Click += new System.EventHandler(this.btnClearCache_Click);
            // 
            // groupBoxAddedPATests
            // 
            this.groupBoxAddedPATests.Controls.Add(this.buttonTestAdmit);
            this.groupBoxAddedPATests.Controls.Add(this.buttonTestUnlock);
            this.groupBoxAddedPATests.Controls.Add(this.buttonTestLockdown);
            this.groupBoxAddedPATests.Controls.Add(this.buttonTestSetnormal);
            this.groupBoxAddedPATests.Location = new System.Drawing.Point(8, 38);
            this.groupBoxAddedPATests.Name = "groupBoxAddedPATests";
            this.groupBoxAddedPATests.Size = new System.Drawing.Size(440, 52);
            this.groupBoxAddedPATests.TabIndex = 66;
            this.groupBoxAddedPATests.Text = "Door commands";
            // 
            // buttonTestAdmit
            // 
            this.buttonTestAdmit.Location = new System.Drawing.Point(8, 19);
            this.buttonTestAdmit.Name = "buttonTestAdmit";
            this.buttonTestAdmit.Size = new System.Drawing.Size(100, 23);
            this.buttonTestAdmit.TabIndex = 67;
            this.buttonTestAdmit.Text = "Admit";
            this.buttonTestAdmit.UseVisualStyleBackColor = true;
            this.buttonTestAdmit.Click += new System.EventHandler(this.buttonTestAdmit_Click);
            // 
            // buttonTestUnlock
            // 
            this.buttonTestUnlock.Location = new System.Drawing.Point(114, 19);
            this.buttonTestUnlock.Name = "buttonTestUnlock";
            this.buttonTestUnlock.Size = new System.Drawing.Size(100, 23);
            this.buttonTestUnlock.TabIndex = 68;
            this.buttonTestUnlock.Text = "Unlock";
            this.buttonTestUnlock.UseVisualStyleBackColor = true;
            this.buttonTestUnlock.Click += new System.EventHandler(this.buttonTestUnlock_Click);
            // 
            // buttonTestLockdown
            // 
            this.buttonTestLockdown.Location = new System.Drawing.Point(220, 19);
            this.buttonTestLockdown.Name = "buttonTestLockdown";
            this.buttonTestLockdown.Size = new System.Drawing.Size(100, 23);
            this.buttonTestLockdown.TabIndex = 69;
            this.buttonTestLockdown.Text = "Lockdown";
            this.buttonTestLockdown.UseVisualStyleBackColor = true;
            this.buttonTestLockdown.Click += new System.EventHandler(this.buttonTestLockdown_Click);
            // 
            // buttonTestSetnormal
            // 
            this.buttonTestSetnormal.Location = new System.Drawing.Point(326, 19);
            this.buttonTestSetnormal.Name = "buttonTestSetnormal";
            this.buttonTestSetnormal.Size = new System.Drawing.Size(100, 23);
            this.buttonTestSetnormal.TabIndex = 70;
            this.buttonTestSetnormal.Text = "Set Normal";
            this.buttonTestSetnormal.UseVisualStyleBackColor = true;
            this.buttonTestSetnormal.Click += new System.EventHandler(this.buttonTestSetNormal_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 98);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(40, 13);
            this.label7.TabIndex = 71;
            this.label7.Text = "Output";
            // 
            // txtPureAccessOutput
            // 
            this.txtPureAccessOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPureAccessOutput.Location = new System.Drawing.Point(8, 116);
            this.txtPureAccessOutput.Multiline = true;
            this.txtPureAccessOutput.Name = "txtPureAccessOutput";
            this.txtPureAccessOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtPureAccessOutput.Size = new System.Drawing.Size(876, 430);
            this.txtPureAccessOutput.TabIndex = 72;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(8, 11);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(35, 13);
            this.label17.TabIndex = 73;
            this.label17.Text = "Alarm";
            // 
            // comboBoxTestAlarmsAlarms
            // 
            this.comboBoxTestAlarmsAlarms.Items.AddRange(new object[] {
            "TAMPER",
            "AUXALARM",
            "REXALARM",
            "AUX",
            "REX",
            "CredentialRejected",
            "CredentialExpired",
            "CredentialOverlimit",
            "ExtendedOpen",
            "UnauthorizedOpen"});
            this.comboBoxTestAlarmsAlarms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTestAlarmsAlarms.FormattingEnabled = true;
            this.comboBoxTestAlarmsAlarms.Location = new System.Drawing.Point(60, 8);
            this.comboBoxTestAlarmsAlarms.Name = "comboBoxTestAlarmsAlarms";
            this.comboBoxTestAlarmsAlarms.Size = new System.Drawing.Size(200, 21);
            this.comboBoxTestAlarmsAlarms.TabIndex = 74;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(8, 39);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(35, 13);
            this.label18.TabIndex = 75;
            this.label18.Text = "Door";
            // 
            // comboBoxTestAlarmsDoors
            // 
            this.comboBoxTestAlarmsDoors.FormattingEnabled = true;
            this.comboBoxTestAlarmsDoors.Location = new System.Drawing.Point(60, 36);
            this.comboBoxTestAlarmsDoors.Name = "comboBoxTestAlarmsDoors";
            this.comboBoxTestAlarmsDoors.Size = new System.Drawing.Size(200, 21);
            this.comboBoxTestAlarmsDoors.TabIndex = 76;
            // 
            // buttonTestAlarmsFillComboBox
            // 
            this.buttonTestAlarmsFillComboBox.Location = new System.Drawing.Point(270, 35);
            this.buttonTestAlarmsFillComboBox.Name = "buttonTestAlarmsFillComboBox";
            this.buttonTestAlarmsFillComboBox.Size = new System.Drawing.Size(100, 23);
            this.buttonTestAlarmsFillComboBox.TabIndex = 77;
            this.buttonTestAlarmsFillComboBox.Text = "Fill doors";
            this.buttonTestAlarmsFillComboBox.UseVisualStyleBackColor = true;
            this.buttonTestAlarmsFillComboBox.Click += new System.EventHandler(this.buttonTestAlarmsFillComboBox_Click);
            // 
            // buttonTestAlarmsSendMsg
            // 
            this.buttonTestAlarmsSendMsg.Location = new System.Drawing.Point(60, 66);
            this.buttonTestAlarmsSendMsg.Name = "buttonTestAlarmsSendMsg";
            this.buttonTestAlarmsSendMsg.Size = new System.Drawing.Size(100, 23);
            this.buttonTestAlarmsSendMsg.TabIndex = 78;
            this.buttonTestAlarmsSendMsg.Text = "Send";
            this.buttonTestAlarmsSendMsg.UseVisualStyleBackColor = true;
            this.buttonTestAlarmsSendMsg.Click += new System.EventHandler(this.buttonTestAlarmsSendMsg_Click);
            // 
            // buttonSendLockDn
            // 
            this.buttonSendLockDn.Location = new System.Drawing.Point(170, 66);
            this.buttonSendLockDn.Name = "buttonSendLockDn";
            this.buttonSendLockDn.Size = new System.Drawing.Size(120, 23);
            this.buttonSendLockDn.TabIndex = 79;
            this.buttonSendLockDn.Text = "Send lockdown";
            this.buttonSendLockDn.UseVisualStyleBackColor = true;
            this.buttonSendLockDn.Click += new System.EventHandler(this.buttonSendLockDn_Click);
            // 
            // buttonTZGrid_Init
            // 
            this.buttonTZGrid_Init.Location = new System.Drawing.Point(8, 8);
            this.buttonTZGrid_Init.Name = "buttonTZGrid_Init";
            this.buttonTZGrid_Init.Size = new System.Drawing.Size(80, 23);
            this.buttonTZGrid_Init.TabIndex = 80;
            this.buttonTZGrid_Init.Text = "Init";
            this.buttonTZGrid_Init.UseVisualStyleBackColor = true;
            this.buttonTZGrid_Init.Click += new System.EventHandler(this.buttonTZGrid_Init_Click);
            // 
            // checkBoxTZGrid_InclWindowsTZInfo
            // 
            this.checkBoxTZGrid_InclWindowsTZInfo.AutoSize = true;
            this.checkBoxTZGrid_InclWindowsTZInfo.Location = new System.Drawing.Point(96, 12);
            this.checkBoxTZGrid_InclWindowsTZInfo.Name = "checkBoxTZGrid_InclWindowsTZInfo";
            this.checkBoxTZGrid_InclWindowsTZInfo.Size = new System.Drawing.Size(150, 17);
            this.checkBoxTZGrid_InclWindowsTZInfo.TabIndex = 81;
            this.checkBoxTZGrid_InclWindowsTZInfo.Text = "incl. Windows TZ info";
            this.checkBoxTZGrid_InclWindowsTZInfo.UseVisualStyleBackColor = true;
            // 
            // buttonTZGrid_AddOffsets
            // 
            this.buttonTZGrid_AddOffsets.Location = new System.Drawing.Point(250, 8);
            this.buttonTZGrid_AddOffsets.Name = "buttonTZGrid_AddOffsets";
            this.buttonTZGrid_AddOffsets.Size = new System.Drawing.Size(100, 23);
            this.buttonTZGrid_AddOffsets.TabIndex = 82;
            this.buttonTZGrid_AddOffsets.Text = "Add offsets";
            this.buttonTZGrid_AddOffsets.UseVisualStyleBackColor = true;
            this.buttonTZGrid_AddOffsets.Click += new System.EventHandler(this.buttonTZGrid_AddOffsets_Click);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(360, 13);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(60, 13);
            this.label20.TabIndex = 83;
            this.label20.Text = "Export file";
            // 
            // textBoxTZGrid_ExportJsonFilename
            // 
            this.textBoxTZGrid_ExportJsonFilename.Location = new System.Drawing.Point(425, 10);
            this.textBoxTZGrid_ExportJsonFilename.Name = "textBoxTZGrid_ExportJsonFilename";
            this.textBoxTZGrid_ExportJsonFilename.Size = new System.Drawing.Size(180, 20);
            this.textBoxTZGrid_ExportJsonFilename.TabIndex = 84;
            // 
            // buttonTZGrid_ExportToJson
            // 
            this.buttonTZGrid_ExportToJson.Location = new System.Drawing.Point(612, 8);
            this.buttonTZGrid_ExportToJson.Name = "buttonTZGrid_ExportToJson";
            this.buttonTZGrid_ExportToJson.Size = new System.Drawing.Size(70, 23);
            this.buttonTZGrid_ExportToJson.TabIndex = 85;
            this.buttonTZGrid_ExportToJson.Text = "Export";
            this.buttonTZGrid_ExportToJson.UseVisualStyleBackColor = true;
            this.buttonTZGrid_ExportToJson.Click += new System.EventHandler(this.buttonTZGrid_ExportToJson_Click);
            // 
            // buttonTZGrid_wJsonExport
            // 
            this.buttonTZGrid_wJsonExport.Location = new System.Drawing.Point(688, 8);
            this.buttonTZGrid_wJsonExport.Name = "buttonTZGrid_wJsonExport";
            this.buttonTZGrid_wJsonExport.Size = new System.Drawing.Size(110, 23);
            this.buttonTZGrid_wJsonExport.TabIndex = 86;
            this.buttonTZGrid_wJsonExport.Text = "Load from export";
            this.buttonTZGrid_wJsonExport.UseVisualStyleBackColor = true;
            this.buttonTZGrid_wJsonExport.Click += new System.EventHandler(this.buttonTZGrid_wJsonExport_Click);
            // 
            // checkBoxTZGrid_DaylightSavings
            // 
            this.checkBoxTZGrid_DaylightSavings.AutoSize = true;
            this.checkBoxTZGrid_DaylightSavings.Location = new System.Drawing.Point(8, 40);
            this.checkBoxTZGrid_DaylightSavings.Name = "checkBoxTZGrid_DaylightSavings";
            this.checkBoxTZGrid_DaylightSavings.Size = new System.Drawing.Size(110, 17);
            this.checkBoxTZGrid_DaylightSavings.TabIndex = 87;
            this.checkBoxTZGrid_DaylightSavings.Text = "Daylight saving";
            this.checkBoxTZGrid_DaylightSavings.UseVisualStyleBackColor = true;
            this.checkBoxTZGrid_DaylightSavings.CheckedChanged += new System.EventHandler(this.checkBoxTZGrid_DaylightSavings_CheckedChanged);
            // 
            // labelTZGrid_status
            // 
            this.labelTZGrid_status.AutoSize = true;
            this.labelTZGrid_status.Location = new System.Drawing.Point(130, 41);
            this.labelTZGrid_status.Name = "labelTZGrid_status";
            this.labelTZGrid_status.Size = new System.Drawing.Size(700, 13);
            this.labelTZGrid_status.TabIndex = 88;
            this.labelTZGrid_status.Text = "";
            // 
            // dataGridViewTimezoneMap
            // 
            this.dataGridViewTimezoneMap.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnIsonId,
            this.ColumnIsonLabel,
            this.ColumnTZoneIdx,
            this.ColumnTZoneLabel,
            this.ColumnMatched,
            this.ColumnIsonOffsetStandardT,
            this.ColumnIsonOffsetSavingsT});
            this.dataGridViewTimezoneMap.AllowUserToAddRows = false;
            this.dataGridViewTimezoneMap.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewTimezoneMap.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTimezoneMap.Location = new System.Drawing.Point(8, 64);
            this.dataGridViewTimezoneMap.Name = "dataGridViewTimezoneMap";
            this.dataGridViewTimezoneMap.Size = new System.Drawing.Size(876, 482);
            this.dataGridViewTimezoneMap.TabIndex = 89;
            // 
            // labelAssemblyVersion
            // 
            this.labelAssemblyVersion.AutoSize = true;
            this.labelAssemblyVersion.Location = new System.Drawing.Point(8, 8);
            this.labelAssemblyVersion.Name = "labelAssemblyVersion";
            this.labelAssemblyVersion.Size = new System.Drawing.Size(400, 13);
            this.labelAssemblyVersion.TabIndex = 90;
            this.labelAssemblyVersion.Text = "Version";
            // 
            // labelAssemblyCopyright
            // 
            this.labelAssemblyCopyright.AutoSize = true;
            this.labelAssemblyCopyright.Location = new System.Drawing.Point(8, 32);
            this.labelAssemblyCopyright.Name = "labelAssemblyCopyright";
            this.labelAssemblyCopyright.Size = new System.Drawing.Size(400, 13);
            this.labelAssemblyCopyright.TabIndex = 91;
            this.labelAssemblyCopyright.Text = "Copyright";
            // 
            // ColumnIsonId
            // 
            this.ColumnIsonId.HeaderText = "Id";
            this.ColumnIsonId.Name = "ColumnIsonId";
            // 
            // ColumnIsonLabel
            // 
            this.ColumnIsonLabel.HeaderText = "Label";
            this.ColumnIsonLabel.Name = "ColumnIsonLabel";
            // 
            // ColumnTZoneIdx
            // 
            this.ColumnTZoneIdx.HeaderText = "TZ index";
            this.ColumnTZoneIdx.Name = "ColumnTZoneIdx";
            // 
            // ColumnTZoneLabel
            // 
            this.ColumnTZoneLabel.HeaderText = "TZ name";
            this.ColumnTZoneLabel.Name = "ColumnTZoneLabel";
            // 
            // ColumnMatched
            // 
            this.ColumnMatched.HeaderText = "TZ offset";
            this.ColumnMatched.Name = "ColumnMatched";
            // 
            // ColumnIsonOffsetStandardT
            // 
            this.ColumnIsonOffsetStandardT.HeaderText = "Offset";
            this.ColumnIsonOffsetStandardT.Name = "ColumnIsonOffsetStandardT";
            // 
            // ColumnIsonOffsetSavingsT
            // 
            this.ColumnIsonOffsetSavingsT.HeaderText = "Offset DST";
            this.ColumnIsonOffsetSavingsT.Name = "ColumnIsonOffsetSavingsT";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelReqThCount,
            this.toolStripStatusLabelWSNotificationsState});
            this.statusStrip1.Location = new System.Drawing.Point(0, 578);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(900, 22);
            this.statusStrip1.TabIndex = 1;
            // 
            // toolStripStatusLabelReqThCount
            // 
            this.toolStripStatusLabelReqThCount.Name = "toolStripStatusLabelReqThCount";
            this.toolStripStatusLabelReqThCount.Text = "Request threads:";
            // 
            // toolStripStatusLabelWSNotificationsState
            // 
            this.toolStripStatusLabelWSNotificationsState.Name = "toolStripStatusLabelWSNotificationsState";
            this.toolStripStatusLabelWSNotificationsState.Text = "Websocket:";
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "FrmMain";
            this.Text = "PANRServ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabPageLog.ResumeLayout(false);
            this.tabPageLog.PerformLayout();
            this.tabPageConfig.ResumeLayout(false);
            this.tabPageConfig.PerformLayout();
            this.tpTestPureAccess.ResumeLayout(false);
            this.tpTestPureAccess.PerformLayout();
            this.tbTestAlarms.ResumeLayout(false);
            this.tbTestAlarms.PerformLayout();
            this.tabPageTimezoneMap.ResumeLayout(false);
            this.tabPageTimezoneMap.PerformLayout();
            this.tabPageAbout.ResumeLayout(false);
            this.tabPageAbout.PerformLayout();
            this.panel1PA.ResumeLayout(false);
            this.panel1PA.PerformLayout();
            this.panel2Input.ResumeLayout(false);
            this.panel2Input.PerformLayout();
            this.panel3Output.ResumeLayout(false);
            this.panel3Output.PerformLayout();
            this.groupBoxAddedPATests.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPurgeLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTimezoneMap)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
