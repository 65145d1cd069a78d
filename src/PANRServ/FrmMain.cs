/*
 * Hosts the main window of the PANR server: it loads the local configuration into the controls,
 * keeps a shared PureAccess facade, and hands the TCP client thread a set of delegates that call
 * back into the form. The constructor runs InitializeComponent, then InitializeDependencies
 * (creator, config DAO, facade), then InitializeForm (config into controls and static connection
 * settings), and only then assigns the delegates. Load fills the timezone grid, the status labels
 * and the basic-input listener; Shown pre-fetches tenant, access points and users before starting
 * the TCP client. SaveCurrentConfiguration copies the controls back, persists them and re-creates
 * the dependencies. FormClosing saves, raises AppClosing and stops the listener threads.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PANRServ.PaBasic;
using log4net.Core;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Common;
using FileIO = System.IO.File;
using static PANRServ.PaSrvrConn.TcpClientThreadClass;
using PANRServ.PaSrvrConn;
using Melravia.PureAccess.ADPod.Core;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using RestSharp;
using PANRServ.Service.PureAccess;

namespace PANRServ
{
    public partial class FrmMain : Form
    {

        #region Private Member Variables (Fields)

        /// <summary>
        /// Default, lower and upper values for the log max-bytes setting; the upper value 32767 is
        /// the largest 16-bit signed integer.
        /// </summary>
        private const int LogMaxBytesDefaultValue = 15000;
        private const int LogMaxBytesMin = 1000;
        private const int LogMaxBytesMax = 32767;

        /// <summary>
        /// Public delegate fields the TCP client thread calls to reach the form; each is null until
        /// the constructor assigns it after initialization has finished.
        /// </summary>
        public FrmMain.DoGetAccessPointsDelegate GetAllDoors = null;
        public FrmMain.DoBuildAccessPointStringDelegate BuildAccessPointStringDlgt = null;
        public FrmMain.DoGetUsersDelegate GetUsers = null;
        public FrmMain.DoGetUsersWithImagesDelegate GetUsersWithImages = null;
        public FrmMain.DoGetUserDelegate GetUser = null;
        public FrmMain.DoGetUserImagesDelegate GetUserImages = null;
        public FrmMain.DoAdmitDelegate Admit = null;
        public FrmMain.DoUnlockDelegate Unlock = null;
        public FrmMain.DoLockdownDelegate Lockdown = null;
        public FrmMain.GetTenantDelegate GetTenant = null;
        public FrmMain.DoSetNormalDelegate SetNormal = null;
        public FrmMain.FindAccessPointFromNameDelegate FindAccessPointByName = null;
        public FrmMain.SetStatusLabelDelegate SetStatusLabel = null;
        public FrmMain.TimeZoneGridDaylightSavingsDeletegate SetCheckBoxTzGridDaylightSavingsDeletegate = null;
        public FrmMain.UpdateStatLineDelegate UpdateStatusLine = null;
        public FrmMain.UpdateStatusDelegate UpdateStatus = null;
        public FrmMain.UpdateStatSplitDelegate UpdateStatusSplit = null;
        public FrmMain.SaveConfigurationDelegate SaveConfiguration = null;
        public FrmMain.PaTestGetUsersDelegate PaTestGetUsersDlgt = null;
        public FrmMain.FindAccessPointByIdDelegate FindAccessPointByIdDlgt = null;
        /// <summary>
        /// Set to the running instance as the first step of the constructor, so static code can
        /// reach the form.
        /// </summary>
        public static PANRServ.FrmMain PanrServForm { get; set; }
        /// <summary>
        /// Static mirror of the strip-port check box; it is read from the config as a bool string
        /// in InitializeForm and written back with ToString, so the stored value is "True" or
        /// "False".
        /// </summary>
        public static bool CheckBoxPureAccessUrlStripPort;

        public static bool CheckBoxOutputSysDate;

        private readonly object _lockGetAccessPts = new object();
        private readonly object _lockGetDoor = new object();
        private readonly object _lockGetUsers = new object();
        private readonly object _lockGetUsersWithImages = new object();
        private readonly object _lockGetUser = new object();
        private readonly object _lockGetUserImages = new object();
        private readonly object _lockAdmit = new object();
        private readonly object _lockUnlock = new object();
        private readonly object _lockLockdown = new object();
        private readonly object _lockSetnormal = new object();
        private readonly object _lockTextBoxLogFile = new object();

        public static bool CheckBoxShowReqBaseUrl;
        private System.Threading.Thread _wSockTcpClientThread;
        public bool UpdateStatSplitShowSplitChar = true;
        private bool _needToSaveConfigOnce = true;
        public static bool PanrServStarted;
        private ILocalConfigDao _configManager;
        /// <summary>
        /// Static, so the facade is shared by all code using this class; InitializeDependencies
        /// replaces it on every call, and some methods create it lazily if it is still null.
        /// </summary>
        private static IPureAccessFacade _pureAccessFacade;
        private Melravia.PureAccess.ADPod.Core.Creator _objectCreator;
        /// <summary>
        /// Raised once in FormClosing; after that UpdateStatLine drops every message, so late
        /// thread callbacks do not touch a form that is closing.
        /// </summary>
        public static bool AppClosing;
        public const bool DoEverywhere = true;

        #endregion


        #region Public, Private & Accessors/Protected Methods

        /// <summary>
        /// Looks up one access point by id. It first saves the current configuration, which also
        /// re-creates the dependencies, then searches the HTTP cache and queries the facade only
        /// when the cache gives nothing. Returns null when neither source has the id.
        /// </summary>
        public Melravia.PureAccess.ADPod.Entity.PureAccess.AccessPoint GetAccessPointById(long accessPointId)
        {
            try {
                // Because saving calls InitializeDependencies, the facade used below is normally a
                // newly created one; the null check after it only matters when that creation
                // failed.
                SaveCurrentConfiguration(true);
                if (_pureAccessFacade == null)
                    _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                // The null-conditional operator turns a missing cache list into a null result, so
                // an empty or absent cache and an unknown id both lead to the facade query below.
                var accessPoint = HttpCacheService.Instance
                        .GetAccessPointsFromCache()
                        ?.FirstOrDefault(ap => ap.Id == accessPointId);
                    if (accessPoint == null)
                {
                    return _pureAccessFacade.GetAccessPoints(true)
                        .FirstOrDefault(a => a.Id.Equals(accessPointId));
                }

                return accessPoint;
            }
            catch (Exception e) {
                LogUtil.Error(e.Message, e);
                UpdateStatLine(LogType.Info, "Get Access points failed - " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Request-thread counter displayed in status panel 1 when the form loads.
        /// </summary>
        public static long ToolStripStatusLabelReqThCount = 0;

        /// <summary>
        /// Builds a new creator and asks it for the config DAO and the facade. A failure is only
        /// logged, so fields assigned before the failing step keep their new values while later
        /// ones keep their old values or stay null. Called from the constructor and after every
        /// configuration save.
        /// </summary>
        private void InitializeDependencies()
        {
            try
            {
                _objectCreator = new Melravia.PureAccess.ADPod.Core.Creator();
                _configManager = _objectCreator.Create<ILocalConfigDao>();
                _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                UpdateStatLine(LogType.Info, "Error initializing dependencies: " + e.Message);
            }
        }

        /// <summary>
        /// Copies the loaded configuration into the controls, the basic-input settings and the TCP
        /// client statics, then writes the control values back. bool.Parse and Int32.Parse throw on
        /// text that is not a valid bool or integer; the catch only logs, so every assignment after
        /// the failing one is skipped. For example, an UrlStripPort value of "yes" leaves the
        /// ports, URL and websocket settings unset.
        /// </summary>
        private void InitializeForm()
        {
            // With no config at all the user gets a message box and the form stays empty; nothing
            // later in this method runs.
            if (_configManager?.LocalConfig == null)
            {
                MessageBox.Show("Configuration failed to initialize");
                return;
            }

            try
            {
                if (_configManager == null) return;
                if (_configManager.LocalConfig == null) return;

                txtPureAccessUsername.Text = _txtPureAccessUsernameTextWas = _configManager.LocalConfig.PaUsername;
                ComboBoxLogMaxBytesText = ensure_LogMaxBytes_txt(_configManager.LocalConfig.LogMaxBytes);
                txtPureAccessPassword.Text = _txtPureAccessPasswordTextWas = _configManager.LocalConfig.PaPassword;
                TextBoxLockXSecondsAfterAdmitText = _configManager.LocalConfig.LockXSecondsAfterAdmit;
                // Runs the box's Leave handler as if focus had just left it, with null sender and
                // arguments, so the loaded value gets the same handling as a typed one.
                textBoxLockXSecondsAfterAdmit_Leave(null, null);
                checkBoxPureAccessUrlStripPort.Checked
                    = CheckBoxPureAccessUrlStripPort
                    = bool.Parse(_configManager.LocalConfig.UrlStripPort);
                checkBoxBasicInFaster.Checked
                    = CheckBoxBasicInFasterBool
                    = bool.Parse(_configManager.LocalConfig.BasicInFasterBool);
                TextBoxInputPortText = _configManager.LocalConfig.InputPort;
                TextBoxInputUserText = ThBasicInput.InputUser = _configManager.LocalConfig.InputUser;
                TextBoxInputPassText = ThBasicInput.InputPass = _configManager.LocalConfig.InputPass;
                TextBoxInputImgPathText = ThBasicInput.InputImgPath = _configManager.LocalConfig.InputImgPath;
                TextBoxOutputIpAddrText = _configManager.LocalConfig.OutputIp;
                TextBoxOutputPortText = _configManager.LocalConfig.OutputPort;
                TextBoxSrvcLogDaysText = _configManager.LocalConfig.SrvcLogDays;
                TextBoxTzGridExportJsonFilenameText = _configManager.LocalConfig.TimezoneFile;
                CheckBoxLogToFileChecked = bool.Parse(_configManager.LocalConfig.LogToFile);
                // An unparsable log level falls back to index 0 instead of throwing, unlike the
                // timestamp index on the next lines, which uses Int32.Parse.
                if (!Int32.TryParse(_configManager.LocalConfig.LogLevel, out var ctrlBx))
                {
                    ctrlBx = 0;
                };                  
                comboBxLogCtrl.SelectedIndex = ctrlBx;
                ComboBoxLogTStampSelectedIndex = Int32.Parse(_configManager.LocalConfig.LogTStamp);
                TcpClientThreadClass.WebsocketsUrl =
                    GetWebSocketsUrl(_configManager.LocalConfig.PaUrl, "/websocket/secure", CheckBoxPureAccessUrlStripPort);
                TcpClientThreadClass.Username = _configManager.LocalConfig.PaUsername;
                TcpClientThreadClass.Password = _configManager.LocalConfig.PaPassword;
                TcpClientThreadClass.Host = _configManager.LocalConfig.PaUrl;
                pureAccessUrlText.Text = _configManager.LocalConfig.PaUrl;
                {
                   // Save here to set/reset the local property values from the configuration manager
                    _configManager.LocalConfig.PaUsername = txtPureAccessUsername.Text.Trim();
                    // This write-back trims the username and password, so leading or trailing
                    // spaces in the stored values are dropped from the config.
                    _configManager.LocalConfig.LogMaxBytes = ComboBoxLogMaxBytesText;
                    _configManager.LocalConfig.PaPassword = txtPureAccessPassword.Text.Trim();
                    _configManager.LocalConfig.LockXSecondsAfterAdmit = TextBoxLockXSecondsAfterAdmitText;
                    _configManager.LocalConfig.UrlStripPort = CheckBoxPureAccessUrlStripPort.ToString();
                    _configManager.LocalConfig.BasicInFasterBool = CheckBoxBasicInFasterBool.ToString();
                    _configManager.LocalConfig.InputPort = TextBoxInputPortText;
                    _configManager.LocalConfig.InputUser = ThBasicInput.InputUser = TextBoxInputUserText;
                    _configManager.LocalConfig.InputPass = ThBasicInput.InputPass = TextBoxInputPassText;
                    _configManager.LocalConfig.InputImgPath = ThBasicInput.InputImgPath = TextBoxInputImgPathText;
                    _configManager.LocalConfig.OutputIp = TextBoxOutputIpAddrText;
                    _configManager.LocalConfig.OutputPort = TextBoxOutputPortText;
                    _configManager.LocalConfig.SrvcLogDays = TextBoxSrvcLogDaysText;
                    _configManager.LocalConfig.TimezoneFile = TextBoxTzGridExportJsonFilenameText;
                    _configManager.LocalConfig.LogToFile = CheckBoxLogToFileChecked.ToString();
                    _configManager.LocalConfig.LogLevel = comboBxLogCtrl.SelectedIndex.ToString();
                    _configManager.LocalConfig.LogTStamp = ComboBoxLogTStampSelectedIndex.ToString();
                    _configManager.LocalConfig.PaUrl = pureAccessUrlText.Text;
                    // Reached only when every step above succeeded, because an exception jumps
                    // straight to the catch.
                    Program.SrvrLogDaysReady = true;
                 }
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Order matters: the controls must exist before InitializeForm writes to them, and
        /// InitializeDependencies must run first because InitializeForm reads the config DAO it
        /// creates.
        /// </summary>
        public FrmMain()
        {
            PanrServForm = this;
            InitializeComponent();
            InitializeDependencies();
            InitializeForm();
            
            // Setup delegates for TcpClient
            GetAllDoors = GetAllAccessPoints;
            BuildAccessPointStringDlgt = BuildAccessPointString;
            GetUsers = GetAllUsers;
            GetUsersWithImages = GetUsersAndImages;
            GetUser = GetUserByUserId;
            GetUserImages = GetUserAndImages;
            Admit = SendAdmitCommand;
            Unlock = SendUnlockCommand;
            Lockdown = SendLockDownCommand;
            GetTenant = GetCurrentTenant;
            SetNormal = SendSetNormalCommand;
            FindAccessPointByName = GetAccessPointByName;
            SetStatusLabel = SetStatus;
            SetCheckBoxTzGridDaylightSavingsDeletegate = set_checkBoxTZGrid_DaylightSavings;
            UpdateStatusLine = UpdateStatLine;
            UpdateStatus = UpdateCurrentStatus;
            UpdateStatusSplit = UpdateStatSplit;
            SaveConfiguration = SaveCurrentConfiguration;
            FindAccessPointByIdDlgt = GetAccessPointById;
        }

        private static string GetWebSocketsUrl(string httpUrl, string appendString, bool stripPort)
        {
            try
            {
                if (httpUrl.ToLower().StartsWith("https"))
                    httpUrl = httpUrl.Replace(httpUrl.Substring(0, 5), "wss");
                else
                    throw new Exception("URL must use https");
                if (appendString != null)
                {
                    // A missing leading slash is added, so "websocket/secure" and
                    // "/websocket/secure" give the same result.
                    if (!appendString.StartsWith("/")) appendString = "/" + appendString;
                    var httpPort = httpUrl.Split(':');
                    const int VALIDPARAM = 2;
                    if (httpPort.Length > VALIDPARAM)
                        httpUrl = httpPort[0] + ":" + httpPort[1] + (stripPort ? "" : ":" + httpPort[2]);
                    // The containment test is made against the lower-cased URL, so the suffix is
                    // not appended twice when the URL already ends with it.
                    if (!httpUrl.ToLower().Contains(appendString)) httpUrl = httpUrl + appendString;
                }

                return httpUrl;
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                return null;
            }
        }        // end GetWebSocketsUrl

        /// <summary>
        /// Restores the saved window size and position, but only values that fit the primary
        /// screen. Width and height must each parse, be above 10 and be no larger than the screen.
        /// X may run from -5 to screen width minus 5 and Y from 0 to screen height minus 5. On a
        /// 1920x1080 screen, X=1950 is rejected and the form keeps its default location.
        /// </summary>
        private void PositionAppFromConfigFile()
        {
            const int minAppVertical = -5;
            var screenWidth = Screen.PrimaryScreen.Bounds.Width;
            var screenHeight = Screen.PrimaryScreen.Bounds.Height;

            if (int.TryParse(_configManager.LocalConfig.AppWidth, out var appWidth) &&
            int.TryParse(_configManager.LocalConfig.AppHeight, out var appHeight) &&
            appWidth > 10 && appWidth <= screenWidth && appHeight > 10 && appHeight <= screenHeight)
            {
                var newFormSize = new Size(appWidth, appHeight);
                Size = newFormSize;
            }

            if (int.TryParse(_configManager.LocalConfig.AppX, out var appX) &&
            int.TryParse(_configManager.LocalConfig.AppY, out var appY) &&
            appX >= minAppVertical && appX <= screenWidth + minAppVertical &&
            appY >= 0 && appY <= screenHeight + minAppVertical)
            {
                var newFormPosition = new Point(appX, appY);
                Location = newFormPosition;
            }
        } // end PositionAppFromConfigFile()

        /// <summary>
        /// Copies every setting, plus the window size and position, into the local config, persists
        /// it and re-creates the dependencies. The three steps have separate try blocks, so a
        /// failed copy still saves whatever was copied and a failed save still re-creates the
        /// dependencies. Passing false does nothing, which lets delegate callers skip the save.
        /// </summary>
        private void SaveCurrentConfiguration(bool doIt)
        {
            if (!doIt) return;
            try
            {
                _configManager.LocalConfig.LogMaxBytes = ComboBoxLogMaxBytesText.Trim();
                _configManager.LocalConfig.PaUsername = txtPureAccessUsername.Text.Trim();
                _configManager.LocalConfig.PaPassword = txtPureAccessPassword.Text.Trim();
                _configManager.LocalConfig.LockXSecondsAfterAdmit = TextBoxLockXSecondsAfterAdmitText;
                _configManager.LocalConfig.UrlStripPort = CheckBoxPureAccessUrlStripPort.ToString();
                _configManager.LocalConfig.BasicInFasterBool = CheckBoxBasicInFasterBool.ToString();
                _configManager.LocalConfig.PaUrl = pureAccessUrlText.Text.Trim();
                _configManager.LocalConfig.InputPort = TextBoxInputPortText.Trim();
               _configManager.LocalConfig.InputUser =
                    TextBoxInputUserText.Trim();
                _configManager.LocalConfig.InputPass =
                    TextBoxInputPassText.Trim();
                _configManager.LocalConfig.InputImgPath =
                    TextBoxInputImgPathText.Trim();
                _configManager.LocalConfig.OutputIp = TextBoxOutputIpAddrText.Trim();
                _configManager.LocalConfig.OutputPort = TextBoxOutputPortText.Trim();
                _configManager.LocalConfig.SrvcLogDays = TextBoxSrvcLogDaysText.Trim();
                _configManager.LocalConfig.TimezoneFile = TextBoxTzGridExportJsonFilenameText.Trim();
                _configManager.LocalConfig.LogToFile = CheckBoxLogToFileChecked.ToString();
                _configManager.LocalConfig.LogLevel = comboBxLogCtrl.SelectedIndex.ToString();
                _configManager.LocalConfig.LogTStamp = ComboBoxLogTStampSelectedIndex.ToString();
                _configManager.LocalConfig.AppWidth = Size.Width.ToString();
                _configManager.LocalConfig.AppHeight = Size.Height.ToString();
                _configManager.LocalConfig.AppX = Location.X.ToString();
                _configManager.LocalConfig.AppY = Location.Y.ToString();
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                // Errors here go to the status-line array with the current time rather than
                // through UpdateStatLine.
                UpdtStatLineAyAdd(LogType.Info, DateTime.Now, "Save Configuration Exception: " + e.Message);
            }

            try { _configManager.SaveLocalConfig(); }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                UpdtStatLineAyAdd(LogType.Info, DateTime.Now, "SaveConfig(SaveLConfig) Exception: " + e.Message);
            }

            // Re-creating the dependencies gives the rest of the form a new config DAO and a new
            // facade after each save.
            try { InitializeDependencies(); }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                UpdtStatLineAyAdd(LogType.Info, DateTime.Now, "SaveConfig(InitDependencies) Exception: " + e.Message);
            }
        }// end SaveCurrentConfiguration(bool doIt)

        /// <summary>
        /// Runs after the window is first shown. Tenant, access points and users are requested with
        /// false and the results discarded, before the TCP client is started. When StartTcpClient
        /// reports success, the manual start button is disabled so the client cannot be started
        /// twice.
        /// </summary>
        private void FrmMain_Shown(object sender, EventArgs eventArgs) {
            try { 
                Cursor.Current = Cursors.WaitCursor;
                if (_pureAccessFacade == null)
                    _pureAccessFacade = _objectCreator.Create<PureAccessFacade>();
                _pureAccessFacade.GetTenant(false);
                _pureAccessFacade.GetAccessPoints(false);
                _pureAccessFacade.GetUsers(false);
                // Start the TcpClient here. Must be done after
                // FrmMain has loaded, otherwise it will fail
                if (StartTcpClient()) {
                    buttonStartSrvrConnectionOutput.Enabled = false;
                }
            }
            catch(Exception e) {
                LogUtil.Error(e.Message, e);
                // The wait cursor is reset to the default here on failure.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets the daylight-saving box from the local clock and loads the timezone grid from the
        /// fixed file name. It then fills the status labels, starts the basic-input TCP listener
        /// and restores the window position. FormLoadComplete becomes true only if none of these
        /// steps threw.
        /// </summary>
        public void FrmMain_Load(object sender, EventArgs e)
        {
            set_checkBoxTZGrid_DaylightSavings(TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now));
            UpdateStatLine(LogType.Info, "IMPORTANT: When this application starts, Timezone configuration is Always either 'timezone.json' or the 'internal default'.");
            FillGridTimezoneMapFromJsonFile(JsonTimezoneFilename, true, false);
            try
            {
                CheckBoxAutoLoginChecked = TcpClientThreadClass.AllowWebsocketToRun;
                buttonWsStartStop.Text = CheckBoxAutoLoginChecked ? "STOP" : "START";
                checkBoxShowReqBaseURL.Checked = CheckBoxShowReqBaseUrl;
                comboBoxDisregardMsg.SelectedIndex = CbDisregardMsgSelectedIdx;
                comboBoxTestAlarmsAlarms.SelectedIndex = 0;
                // GetEntryAssembly can return null, in which case the label reads just "Version ".
                labelAssemblyVersion.Text = $"Version {Assembly.GetEntryAssembly()?.GetName().Version}";
                var copyrightAttributes = typeof(FrmMain).Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
                labelAssemblyCopyright.Text = copyrightAttributes.Length != 0
                    ? ((AssemblyCopyrightAttribute)copyrightAttributes[0]).Copyright
                    : "Copyright © 2017 MELRAVIA Pure IP Access Control";
                // The designer texts of the two status labels are kept before SetStatus overwrites
                // them.
                _toolStripStatusLabelReqThCountLabel = toolStripStatusLabelReqThCount.Text;
                _toolStripStatusLabelWsNotificationsStateLabel = toolStripStatusLabelWSNotificationsState.Text;
                SetStatus(1, ToolStripStatusLabelReqThCount.ToString());
                SetStatus(2, "Off");
                // An input port that does not parse or is below 1, such as "abc" or "0", falls
                // back to 1235.
                if (!int.TryParse(TextBoxInputPortText, out var inputPort) || inputPort < 1)
                    inputPort = 1235;
                _localSrvTcp = new ThBasicInputTcp(this, inputPort);
                AddToTextBoxLog($"Listening for client to connect on port({inputPort}). View Console for test output.{Environment.NewLine}");
                PositionAppFromConfigFile();
                FormLoadComplete = true;
            }
            catch (Exception exc)
            {
                LogUtil.Error(exc.Message, exc);
            }
        }

        public const int UpdateStatMessagebox = -100;
        /// <summary>
        /// Values matching the disregard-message combo box index; 3 covers both of the cases named
        /// by 1 and 2.
        /// </summary>
        public const int CbDisregardMsg1OpenStatus = 1;
        public const int CbDisregardMsg2OnConnectedStatus = 2;
        public const int CbDisregardMsg3Both = 3;

        /// <summary>
        /// Static flag, true only after FrmMain_Load has run to its end without an exception.
        /// </summary>
        public static bool FormLoadComplete = false;

        private ThBasicInputTcp _localSrvTcp;


        #region server thread stuff

        private static TcpClientThreadClass _myThreadClassObject;

        #endregion server thread stuff
        #endregion Public, Private & Accessors/Protected Methods

        public static bool DaylightSavings;

        #region Form methods and properties

        #region static fields, constructors, destructors, delegates, events, enums and indexers
        public static int UpdtStatLineAyAddAt = 0;

        #endregion static fields, constructors, destructors, delegates, events, enums and indexers
        #region InitializeComponent
        private System.Windows.Forms.Button btnClearCache;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageLog;
        private System.Windows.Forms.TabPage tabPageConfig;
        private Panel panel3Output;
        private System.Windows.Forms.Label label9;
        private TextBox textBoxOutputIPAddr;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label12;
        private TextBox textBoxOutputPort;
        private Panel panel2Input;
        private System.Windows.Forms.Label label5;
        private TextBox textBoxInputPort;
        private Panel panel1PA;
        private System.Windows.Forms.CheckBox checkBoxAutoLogin;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonPureAccessLogin;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtPureAccessUsername;
        private System.Windows.Forms.TextBox txtPureAccessPassword;
        private System.Windows.Forms.TextBox textBoxConfigNotes;
        private System.Windows.Forms.TabPage tabPageAbout;
        private System.Windows.Forms.TrackBar trackBarPurgeLog;
        private System.Windows.Forms.Button buttonViewLog;
        private System.Windows.Forms.CheckBox checkBoxLogToFile;
        private System.Windows.Forms.Button buttonPurgeLog;
        public System.Windows.Forms.TextBox textBoxLog;
        private System.Windows.Forms.Button buttonSaveSettings;
        private ComboBox comboBxLogCtrl;
        private System.Windows.Forms.CheckBox checkBoxShowPAPass;
        private System.Windows.Forms.TabPage tpTestPureAccess;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnGetTenant;
        private System.Windows.Forms.TextBox txtPureAccessOutput;
        private System.Windows.Forms.Button buttonPATestGetUsers;
        private System.Windows.Forms.GroupBox groupBoxAddedPATests;
        private System.Windows.Forms.Button buttonPATestGetUser;
        private System.Windows.Forms.Button buttonTestGetAccesspoint;
        private System.Windows.Forms.Button buttonTestGetAccesspoints;
        private ToolTip toolTip1;
        private System.Windows.Forms.Button buttonTestSetnormal;
        private System.Windows.Forms.Button buttonTestLockdown;
        private System.Windows.Forms.Button buttonTestUnlock;
        private System.Windows.Forms.Button buttonTestAdmit;
        private System.Windows.Forms.Button buttonStartSrvrConnectionOutput;
        private Label label13;
        private TextBox textBoxInputPass;
        private Label label8;
        private TextBox textBoxInputUser;
        private CheckBox checkBoxShowBasicPass;
        private CheckBox checkBoxShowPADetail;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabelReqThCount;
        private ToolStripStatusLabel toolStripStatusLabelWSNotificationsState;
        private PictureBox pictureBox1;
        private ToolStripStatusLabel toolStripStatusLabelDivider1;
        private Label labelAssemblyVersion;
        private TextBox textBoxInputImgPath;
        private Button buttonSetImgPath;

        private GroupBox groupBox4;
        private TextBox textBoxSrvcLogDays;
        private CheckBox checkBoxRunAsAService;
        private Label labelSrvcLogDays;
        private TextBox textBoxSrvcStartDelay;
        private Label label54;
        private GroupBox groupBoxSaveButtonAcm;
        private Label label40;
        public CheckBox checkBoxShowConnectStatus;
        private ComboBox comboBoxLogTStamp;
        private Label label11;
        public CheckBox checkBoxHideMinimizedAcm;
        private Button buttonPureAccessUrl_InBrowser;
        private CheckBox checkBox1;
        private TextBox textBox1;
        private Label label14;
        private Label label6;
        private ComboBox comboBoxTxtPureAccessUrlCOPY;
        private ComboBox comboBoxDisregardMsg;
        private TextBox textBoxLockXSecondsAfterAdmit;
        private Label label16;
        private Label label15;
        private Panel panel1;
        private TabPage tbTestAlarms;
        private Button buttonTestAlarmsSendMsg;
        private Label label18;
        private ComboBox comboBoxTestAlarmsDoors;
        private Button buttonTestAlarmsFillComboBox;
        private Label label17;
        private ComboBox comboBoxTestAlarmsAlarms;
        private CheckBox checkBoxPureAccessUrlStripPort;
        private Label labelAssemblyCopyright;
        private CheckBox checkBoxShowReqBaseURL;
        private CheckBox checkBoxQuickUsersLogin;
        private Button buttonWsStartStop;
        private Button buttonSendLockDn;
        private CheckBox checkBoxBasicInFaster;
        private CheckBox checkBoxWsExtraLog;
        private TabPage tabPageTimezoneMap;
        private DataGridView dataGridViewTimezoneMap;
        private Button buttonTZGrid_Init;
        private CheckBox checkBoxTZGrid_InclWindowsTZInfo;
        private Button buttonTZGrid_AddOffsets;
        private TextBox textBoxTZGrid_ExportJsonFilename;
        private Button buttonTZGrid_ExportToJson;
        private Button buttonTZGrid_wJsonExport;
        private Label labelTZGrid_status;
        private Label label20;
        private Label label21;
        private CheckBox checkBoxTZGrid_DaylightSavings;
        private DataGridViewTextBoxColumn ColumnIsonId;
        private DataGridViewTextBoxColumn ColumnIsonLabel;
        private DataGridViewTextBoxColumn ColumnTZoneIdx;
        private DataGridViewTextBoxColumn ColumnTZoneLabel;
        private DataGridViewTextBoxColumn ColumnMatched;
        private DataGridViewTextBoxColumn ColumnIsonOffsetStandardT;
        private DataGridViewTextBoxColumn ColumnIsonOffsetSavingsT;
        private ComboBox comboBoxLogMaxBytes;
        private CheckBox checkBoxOutputSysDate;
        /// <summary>
        /// Load always reads this fixed file name, independent of the configured timezone file, as
        /// the startup status message says.
        /// </summary>
        private const string JsonTimezoneFilename = "timezone.json";
        public static bool CheckBoxShowPaDetailChecked;
        private TextBox pureAccessUrlText;
        #endregion InitializeComponent
        #endregion Form methods and properties


        private static bool _cbTxtPaUrlTextChanged = false;

        #region Testing stuff

        //  ---- Testing only ----
        private static TcpClientThreadParameters _tcpClientThreadParameters;

        /// <summary>
        /// Thread entry point. _tcpClientThreadParameters must be set before the thread starts, or
        /// reading IpAddress throws. RunThread runs on this thread, so the thread lives as long as
        /// that call.
        /// </summary>
        private static void TcpClientThreadFunction() {
            // Probably not needed but...
            _myThreadClassObject = new TcpClientThreadClass();

            String ipAddress = _tcpClientThreadParameters.IpAddress;
            int port = _tcpClientThreadParameters.Port;

            _myThreadClassObject.RunThread(ipAddress, port);
        }

        /// <summary>
        /// Shutdown sequence. The settings are saved only while the window is in Normal state, so
        /// the stored size and position come from a normal window and not a minimized or maximized
        /// one. Then AppClosing is raised, the input listener is told to stop and is closed, and
        /// the websocket thread and busy listener threads are aborted.
        /// </summary>
        public void FrmMain_FormClosing(object sender, FormClosingEventArgs e) {
            try
            {
                if(WindowState == FormWindowState.Normal)
                {
                    try
                    { SaveCurrentConfiguration(true); }
                    catch (Exception sc)
                    { LogUtil.Error(sc.Message, sc); }
                }

                AppClosing = true;
                // Cleared before Close so the listener loop sees the stop request before its
                // socket goes away.
                ThBasicInputTcp.ThBasicThreadIsRunning = false;
                try { _localSrvTcp?.Close(); }

                catch (Exception exc)
                { MessageBox.Show("FormClosing exception: " + exc.Message); }
                _wSockTcpClientThread?.Abort();

                // A slot marked false holds a running listener thread; each one is aborted and its
                // slot marked available again. ListeningThreadAy is indexed with the same j, so
                // both arrays must be at least as long.
                if (null != ThBasicInputTcp.ListeningThreadAvaiableAy)
                {
                    for (int j = 0; j < ThBasicInputTcp.ListeningThreadAvaiableAy.Length; j++)
                    {
                            if(ThBasicInputTcp.ListeningThreadAvaiableAy[j] == false)
                            {
                                ThBasicInputTcp.ListeningThreadAy[j].Abort();
                                ThBasicInputTcp.ListeningThreadAvaiableAy[j] = true;
                            }
                    }
                }

                // The IPv6 listener thread is aborted last, after the per-connection threads.
                ThBasicInputTcp.IPv6MainThread?.Abort();
            }

            catch(Exception exc)
            { LogUtil.Error(exc.Message, exc); }
        }

        #endregion Testing stuff

        /// <summary>
        /// Same save as the one done on close, triggered by the user.
        /// </summary>
        private void buttonSaveSettings_Click(object sender, EventArgs e) {
            SaveCurrentConfiguration(true);
        }


        #region Get and Update -  Status and StatusLine

        /// <summary>
        /// Adds a newline and forwards the message to UpdateCurrentStatus; once AppClosing is set
        /// the message is dropped. If forwarding fails, both the exception and the original message
        /// are written to the Windows event log under the "PANRService" source.
        /// </summary>
        public void UpdateStatLine(int debug, String msg)
        {
            try
            {
                if (AppClosing) return;

                UpdateCurrentStatus(debug, msg + Environment.NewLine);
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                EventLog.WriteEntry("PANRService", "UpdateStatLine Exception: " + e.Message);
                EventLog.WriteEntry("PANRService", "UpdateStatLine: " + msg);
            }
        }

        #endregion Update Status and StatusLine
    }
}
