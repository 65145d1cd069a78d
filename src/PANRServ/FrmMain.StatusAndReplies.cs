/*
 * A WinForms partial that connects the main form to a PureAccess facade and to the text replies
 * sent back over sockets. Test buttons and reply builders share one `_pureAccessFacade`, which is
 * created lazily after `SaveCurrentConfiguration(true)` runs. Test buttons format their results
 * into the output box. Reply builders lock their own lock objects and return angle-bracket,
 * pipe-terminated records, or "<?>|" on any exception. Status messages are moved onto the UI
 * thread, queued entries are drained first, and each line is stamped into a size-capped log box
 * and optionally a log file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MXPBridgeSrvc;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Core;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Newtonsoft.Json;
using PANRServ.PaBasic;
using PANRServ.PaSrvrConn;
using PANRServ.Service.PureAccess;
using MXSHARE;
using PASHARE;

namespace PANRServ
{
    public partial class FrmMain : Form
    {
        #region Public Properties

        /// <summary>
        /// Each property in this region only passes through to one control's Checked, SelectedIndex
        /// or Text. Reading or writing it therefore touches the control directly and must happen on
        /// the UI thread.
        /// </summary>
        public bool CheckBoxAutoLoginChecked
        {
            get { return checkBoxAutoLogin.Checked; }
            set { checkBoxAutoLogin.Checked = value; }
        }

        /// <summary>
        /// `AddToTextBoxLog` reads this index to pick its timestamp format. Any index that matches
        /// none of its cases gets a time-only stamp.
        /// </summary>
        public int ComboBoxLogTStampSelectedIndex
        {
            get { return comboBoxLogTStamp.SelectedIndex; }
            set { comboBoxLogTStamp.SelectedIndex = value; }
        }

        public string TextBoxOutputIpAddrText
        {
            get { return textBoxOutputIPAddr.Text; }
            set { textBoxOutputIPAddr.Text = value; }
        }

        public string TextBoxOutputPortText
        {
            get { return textBoxOutputPort.Text; }
            set { textBoxOutputPort.Text = value; }
        }

        public string TextBoxTzGridExportJsonFilenameText
        {
            get { return textBoxTZGrid_ExportJsonFilename.Text; }
            set { textBoxTZGrid_ExportJsonFilename.Text = value; }
        }

        public string TextBoxSrvcLogDaysText
        {
            get { return textBoxSrvcLogDays.Text; }
            set { textBoxSrvcLogDays.Text = value; }
        }

        public bool CheckBoxLogToFileChecked
        {
            get { return checkBoxLogToFile.Checked; }
            set { checkBoxLogToFile.Checked = value; }
        }

        public string TextBoxInputPortText
        {
            get { return textBoxInputPort.Text; }
            set { textBoxInputPort.Text = value; }
        }

        public string TextBoxInputUserText
        {
            get { return textBoxInputUser.Text; }
            set { textBoxInputUser.Text = value; }
        }

        /// <summary>
        /// This property and `TxtPureAccessPasswordText` return the typed password in plain text,
        /// whatever the box's PasswordChar is.
        /// </summary>
        public string TextBoxInputPassText
        {
            get { return textBoxInputPass.Text; }
            set { textBoxInputPass.Text = value; }
        }

        /// <summary>
        /// `AddToTextBoxLog` appends through this property after it has trimmed the box.
        /// </summary>
        public string TextBoxLogText
        {
            get { return textBoxLog.Text; }
            set { textBoxLog.Text = value; }
        }

        public string TextBoxInputImgPathText
        {
            get { return textBoxInputImgPath.Text; }
            set { textBoxInputImgPath.Text = value; }
        }

        public string TxtPureAccessUsernameText
        {
            get { return txtPureAccessUsername.Text; }
            set { txtPureAccessUsername.Text = value; }
        }

        public string ComboBoxLogMaxBytesText
        {
            get { return comboBoxLogMaxBytes.Text; }
            set { comboBoxLogMaxBytes.Text = value; }
        }

        public string TxtPureAccessPasswordText
        {
            get { return txtPureAccessPassword.Text; }
            set { txtPureAccessPassword.Text = value; }
        }

        public string TextBoxLockXSecondsAfterAdmitText
        {
            get { return textBoxLockXSecondsAfterAdmit.Text; }
            set { textBoxLockXSecondsAfterAdmit.Text = value; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The handler flips the masking according to the box's current PasswordChar, not the
        /// checkbox state. Setting '\0' shows the text plainly and '*' masks it again.
        /// </summary>
        private void checkBoxShowPAPass_CheckedChanged(object sender, EventArgs e)
        {
            if (txtPureAccessPassword.PasswordChar == '*')
            {
                txtPureAccessPassword.PasswordChar = '\0';
            }
            else
            {
                txtPureAccessPassword.PasswordChar = '*';
            }
        }

        private void checkBoxShowBasicPass_CheckedChanged(object sender, EventArgs e)
        {
            if (textBoxInputPass.PasswordChar == '*')
            {
                textBoxInputPass.PasswordChar = '\0';
            }
            else
            {
                textBoxInputPass.PasswordChar = '*';
            }
        }

        #endregion Public Methods

        #region buttonPANR Click

        /// <summary>
        /// Clears the output box, then asks the facade for the tenant. It prints either the
        /// tenant's id and name or a not-found line.
        /// </summary>
        private void btnGetTenant_Click(object sender, EventArgs e)
        {
            WriteTxtOutputThreadSafe(string.Empty);

            try
            {
                // Configuration is saved before the facade is created or used, so a new facade
                // starts from the values currently in the form.
                SaveCurrentConfiguration(true);

                // The facade is created only once and then reused by every test button and reply
                // builder in this partial.
                if (_pureAccessFacade == null)
                    _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                var tenant = _pureAccessFacade.GetTenant(true);

                var outputText = new StringBuilder();

                if (tenant == null)
                {
                    outputText.AppendLine("Tenant was not found");
                }
                else
                {
                    outputText.AppendLine($"Tenant Id: {tenant.Id}");
                    outputText.AppendLine($"Tenant Name: {tenant.Name}");
                }

                WriteTxtOutputThreadSafe(outputText.ToString());
            }
            catch (Exception ex)
            {
                // Failures are logged and shown in the output box, not rethrown, so the click
                // handler never lets an exception escape.
                LogUtil.Error(ex.Message, ex);
                WriteTxtOutputThreadSafe("Get Tenant failed - " + ex.Message);
            }
        }

        /// <summary>
        /// Prompts for a user id, fetches that single user and prints its four name and id fields.
        /// </summary>
        private void buttonPATestGetUser_Click(object sender, EventArgs e)
        {
            WriteTxtOutputThreadSafe(string.Empty);

            // The prompt's default here is null, unlike the access-point prompt, which prefills
            // the last entered string. Both write the shared `StringPromptedFor` field.
            StringPromptedFor = PromptForString.ShowDialog("User id", "id", null);
            long userId;
            // A cancelled prompt or any non-numeric entry returns silently, with no message and no
            // facade call.
            if(!long.TryParse(StringPromptedFor, out userId))return;
            try
            {
                SaveCurrentConfiguration(true);

                if (_pureAccessFacade == null)
                    _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                var user = _pureAccessFacade.GetUser(userId, true);

                var outputText = new StringBuilder();

                if (user == null)
                {
                    outputText.AppendLine("User was not found");
                }
                else
                {
                    outputText.AppendLine($"Id...........: {user.Id}");
                    outputText.AppendLine($"FirstName....: {user.FirstName}");
                    outputText.AppendLine($"LastName.....: {user.LastName}");
                    outputText.AppendLine($"MiddleInitial: {user.MiddleInitial}");
                }

                WriteTxtOutputThreadSafe(outputText.ToString());
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                WriteTxtOutputThreadSafe("Get User failed - " + ex.Message);
            }
        }

        /// <summary>
        /// Prints the user count followed by one block per user. With a large tenant the
        /// StringBuilder can grow large before the single write to the output box.
        /// </summary>
        private void buttonPATestGetUsers_Click(object sender, EventArgs e)
        {
            WriteTxtOutputThreadSafe("Retrieving Users, if this tenant has over a couple thousands users, this could take a few moments..");
 
            try
            {
                SaveCurrentConfiguration(true);

                if (_pureAccessFacade == null)
                    _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                var users = _pureAccessFacade.GetUsers(true);
                var outputText = new StringBuilder();
                outputText.AppendLine($"Users = {users.Count}{Environment.NewLine}");
                for (int i = 0; i < users.Count; i++)
                {
                    outputText.AppendLine($"=== Id ======: {users[i].Id}");
                    outputText.AppendLine($"FirstName....: {users[i].FirstName}");
                    outputText.AppendLine($"LastName.....: {users[i].LastName}");
                    outputText.AppendLine($"MiddleInitial: {users[i].MiddleInitial}");
                }

                WriteTxtOutputThreadSafe(outputText.ToString());
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                WriteTxtOutputThreadSafe("Get Users failed - " + ex.Message);
            }
        }

        private void buttonTestGetAccessPoint_Click(object sender, EventArgs e)
        {
            // The last string entered in any prompt, including a user id, is offered again as the
            // default here.
            StringPromptedFor = PromptForString.ShowDialog("Access point id", "id", StringPromptedFor);
            int accessPointId;
            // The facade is called only when the text parses as an int. Otherwise nothing is
            // shown.
            if (Int32.TryParse(StringPromptedFor, out accessPointId))
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (_pureAccessFacade == null)
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                    var accessPoint = _pureAccessFacade.GetAccessPoint(accessPointId, true);
                    var outputText = new StringBuilder();
                    if (accessPoint != null)
                    {
                        outputText.AppendLine($"Id.........: {accessPoint.Id}");
                        outputText.AppendLine($"Name.......: {accessPoint.Name}");
                        outputText.AppendLine($"OpenStatus.: {accessPoint.OpenStatus}");
                        outputText.AppendLine($"LockStatus.: {accessPoint.LockStatus}");
                        outputText.AppendLine($"DeviceType.: {accessPoint.DeviceType}");
                        outputText.AppendLine($"MacAddress.: {accessPoint.MacAddress}");
                        outputText.AppendLine($"IsConnected: {accessPoint.IsConnected}");
                    }
                    else
                    {
                        outputText.AppendLine("Access points was not found");
                    }

                    WriteTxtOutputThreadSafe(outputText.ToString());
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("Get Access point failed - " + ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Same layout as the single access-point test, repeated for every access point returned,
        /// with the count printed first.
        /// </summary>
        private void buttonTestGetAccessPoints_Click(object sender, EventArgs e)
        {
            WriteTxtOutputThreadSafe("Retrieving Access Points, if this tenant has over a couple thousands access points, this could take a few moments..");
           
            try
            {
                SaveCurrentConfiguration(true);

                if (_pureAccessFacade == null)
                    _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                var accessPoints = _pureAccessFacade.GetAccessPoints(true);
                var outputText = new StringBuilder();
                outputText.AppendLine($"Access Points = {accessPoints.Count}{Environment.NewLine}");
                foreach (var accessPoint in accessPoints)
                {                    
                    outputText.AppendLine($"=== Id ====: {accessPoint.Id}");
                    outputText.AppendLine($"Name.......: {accessPoint.Name}");
                    outputText.AppendLine($"OpenStatus.: {accessPoint.OpenStatus}");
                    outputText.AppendLine($"LockStatus.: {accessPoint.LockStatus}");
                    outputText.AppendLine($"DeviceType.: {accessPoint.DeviceType}");
                    outputText.AppendLine($"MacAddress.: {accessPoint.MacAddress}");
                    outputText.AppendLine($"IsConnected: {accessPoint.IsConnected}");
                }
                 
                WriteTxtOutputThreadSafe(outputText.ToString());
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                WriteTxtOutputThreadSafe("Get Access points failed - " + ex.Message);
            }
        }

        /// <summary>
        /// Finds an access point by exact, case-sensitive name, trying the HTTP cache first and a
        /// full fetch second. It holds `_lockGetAccessPts`, the same lock as `GetAllAccessPoints`,
        /// so the two never fetch access points at once.
        /// </summary>
        private AccessPoint GetAccessPointByName(string accessPointName, Enums.GetAccessPointAction getAccessPointAction)
        {
            lock (_lockGetAccessPts)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (_pureAccessFacade == null)
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                    var cachedAccesspoints = PANRServ.Service.PureAccess.HttpCacheService.Instance.GetAccessPointsFromCache();
                    // The cache may return null, and the `?.` then yields null, which falls
                    // through to the full fetch below.
                    AccessPoint accessPoint = cachedAccesspoints?.FirstOrDefault(ap => ap.Name.Equals(accessPointName));
                    if (accessPoint == null)
                    {
                        accessPoint = _pureAccessFacade
                                             .GetAccessPoints(true)
                                             .FirstOrDefault(a => a.Name.Equals(accessPointName));
                    }

                    // An unknown name is logged and returns null rather than throwing. Callers
                    // must handle a null result.
                    if (accessPoint == null)
                    {
                        LogUtil.Error("Could not find access point with name " + accessPointName);
                        return null;
                    }

                    // For `Admit` only, the point is fetched again by id, so the caller works with
                    // a freshly fetched record rather than the cached or list entry.
                    if (getAccessPointAction == Enums.GetAccessPointAction.Admit)
                        accessPoint = _pureAccessFacade.GetAccessPoint(accessPoint.Id, true);
                    return accessPoint;
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    UpdateStatLine(LogType.Info, "Get Access points failed - " + ex.Message);
                    // Unlike the reply builders, this method rethrows after logging, so the caller
                    // sees the failure.
                    throw;
                }
            }
        }

        #endregion buttonPANR Click

        #region Set.. Add.. Update..
        /// <summary>
        /// labelId 1 writes `toolStripStatusLabelReqThCount` and 2 writes
        /// `toolStripStatusLabelWSNotificationsState`, each as its stored prefix plus a space plus
        /// the given text. Any other id puts an error text into the first label.
        /// </summary>
        public void SetStatus(int labelId, string stringToAppendToLabel)
        {
            switch (labelId)
            {
                case 1:
                    toolStripStatusLabelReqThCount.Text = _toolStripStatusLabelReqThCountLabel + @" " +
                                                          stringToAppendToLabel;
                    break;
                case 2:
                    toolStripStatusLabelWSNotificationsState.Text = _toolStripStatusLabelWsNotificationsStateLabel +
                                                                    @" " + stringToAppendToLabel;
                    break;
                default:
                    toolStripStatusLabelReqThCount.Text = @"ERROR when calling setStatusLabel()";
                    break;
            }
        }

        /// <summary>
        /// Shows one status message and first flushes any messages queued in `UpdtStatLineAy`.
        /// `debug` is compared against the log-control combo box index, where a lower level is
        /// shown more readily.
        /// </summary>
        public void UpdateCurrentStatus(int debug, string msg)
        {
            try
            {
                // Once the app is closing, messages are dropped so nothing touches controls that
                // are being disposed.
                if (AppClosing) return;

                try
                {
                    // When called from a worker thread, the method re-enters itself through the
                    // synchronous Invoke and returns. All the work below then runs on the UI
                    // thread, and the caller waits until it is done.
                    if (InvokeRequired)
                    {
                        Invoke(new MethodInvoker(delegate ()
                        {
                            UpdateCurrentStatus(debug, msg);
                        }));
                        return;
                    }

                    lock (UpdtStatLineAyLock)
                    {
                        // `GetIndexCell` is called until it returns a negative index, so every
                        // queued entry is handled in this one pass. Each entry keeps its own
                        // queued DateTime for the stamp.
                        for (int i = GetIndexCell(); i >= 0; i = GetIndexCell())
                        {
                            int logLevel = UpdtStatLineAy[i].LogLevel;
                            DateTime dateTime = UpdtStatLineAy[i].DateTime;
                            string message = UpdtStatLineAy[i].Message;

                            // For queued entries the message-box level is checked before the level
                            // filter, so such messages always pop up. For the direct `msg` below,
                            // the filter is applied first.
                            if (logLevel == UpdateStatMessagebox)
                            {
                                MessageBox.Show(message, "Attention");
                            }
                            else if (comboBxLogCtrl.SelectedIndex < 0 || logLevel <= comboBxLogCtrl.SelectedIndex)
                            {
                                lock (LockTextBoxLog)
                                {
                                    AddToTextBoxLog(dateTime, message + Environment.NewLine);
                                }
                            }
                        }
                    }

                    if ((comboBxLogCtrl.SelectedIndex < 0) || (debug <= comboBxLogCtrl.SelectedIndex))
                    {
                        if (debug == UpdateStatMessagebox)
                        {
                            MessageBox.Show(msg, "Attention");
                        }
                        else
                        {
                            lock (LockTextBoxLog)
                            {
                                // The direct message is stamped with the current time through the
                                // one-argument overload, not a queued time.
                                this.AddToTextBoxLog(msg);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                }
            }
            catch(Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                EventLog.WriteEntry("PANRService", "UpdateStatus Exception: " + ex.Message);
                EventLog.WriteEntry("PANRService", "UpdateStatus: " + msg);

            }
        }

        /// <summary>
        /// This overload stamps the message with the current local time.
        /// </summary>
        public void AddToTextBoxLog(string message)
        {
            DateTime dateTime = DateTime.Now;
            AddToTextBoxLog(dateTime, message);
        }

        /// <summary>
        /// Appends one stamped line to the log box, trimming old text from the front when the box
        /// nears its byte limit. It also copies the line to the log file when file logging is on.
        /// </summary>
        public void AddToTextBoxLog(DateTime dateTime, string message)
        {
            string timeStamp;
            int timeStampOption = ComboBoxLogTStampSelectedIndex;
            // A leading `ForAcm.TildeStr` character forces no timestamp and is removed. If that
            // character is '~', "~raw" is logged as "raw" with no stamp.
            if(message.Length > 0 && message.Substring(0,1) == ForAcm.TildeStr)
            {
                timeStampOption = ForAcm.ForMxlib.LogtsNoStamp;
                message = message.Substring(1);
            }

            switch (timeStampOption)
            {
                case ForAcm.ForMxlib.LogtsDateTime:
                    // With this option the stamp looks like "03/07/24 14:05:09: ". Without it, the
                    // default case gives only "14:05:09: ".
                    timeStamp = string.Format("{0:MM/dd/yy} {1:HH:mm:ss}: ", dateTime, dateTime);
                    break;
                case ForAcm.ForMxlib.LogtsNoStamp:
                    timeStamp = "";
                    break;
                case ForAcm.ForMxlib.LogtsDateOnly:
                    timeStamp = string.Format("{0:MM/dd/yy}: ", dateTime);
                    break;
                default:
                    timeStamp = string.Format("{0:HH:mm:ss}: ", dateTime);
                    break;
            }

            int textLength = textBoxLog.Text.Length;
            // The trim starts 50 characters before the limit. It removes a quarter of the limit
            // plus the new line's length plus 5. Example: a limit of 10000, 9960 characters in the
            // box, a 10-character stamp and a 20-character message gives 9990 > 9950. The trim
            // removes 2500 + 10 + 20 + 5 = 2535 characters, leaving 7425 before the 30 new ones
            // are added.
            if (textLength + timeStamp.Length + message.Length > (ComboBoxLogMaxBytesInt - 50))
            {
                int xbytes = (int)(ComboBoxLogMaxBytesInt * 0.25) + timeStamp.Length + message.Length + 5;
                // The amount removed is capped at the current length, so `Substring` never goes
                // past the end. A single huge message can empty the box entirely.
                xbytes = Math.Min(xbytes, textLength);
                textBoxLog.Text = textBoxLog.Text.Substring(xbytes);
            }
            TextBoxLogText += (timeStamp + message);

            if (CheckBoxLogToFileChecked)
            {
                lock (_lockTextBoxLogFile)
                {
                    // This runs inside _lockTextBoxLogFile so that two writers never append to the
                    // file at once. The log days come from the Log days box, the base directory
                    // and file name from Program.
                    RemoveOldLogFiles.AppTechLogfile(false, null, (timeStamp + message), "PANRServ", Program.SrvrLogDaysReady, Program.ThisBaseDir, Program.LogFileNameOnly, StringToInt32TrimAtCharIfFound(TextBoxSrvcLogDaysText, ','));
                }
            }
            // Moving the caret to the end and scrolling keeps the newest line visible after each
            // append.
            textBoxLog.Select(TextBoxLogText.Length, 0);
            textBoxLog.ScrollToCaret();
            textBoxLog.Refresh();
        }

        /// <summary>
        /// Sends a multi-part string to the status log. It returns the number of parts after the
        /// split, or 0 if any exception occurs, including a null `outStr`.
        /// </summary>
        public int UpdateStatSplit(int outputLevel, string label, string outStr, char splitChar)
        {
            try
            {
                string[] strings = outStr.Split(splitChar);
                // Only three or more parts get the [start] and [end] banner. For example, "a|b"
                // with '|' gives 2 parts and is logged as the single line "label: a|b".
                if (strings.Length > 2)
                {
                    UpdateStatLine(outputLevel, string.Format("[start] ********** {0} ...", label));
                    for (int i = 0; i < strings.Length; i++)
                    {
                        string str = strings[i];
                        // Only an empty last part is skipped, which is what a trailing separator
                        // produces. For example, "a|b|c|" gives 4 parts; three lines are logged
                        // and 4 is returned.
                        if (i < (strings.Length - 1) || (str.Length > 0))
                            UpdateStatLine(outputLevel,
                                str + (UpdateStatSplitShowSplitChar ? splitChar.ToString() : ""));
                    }
                    UpdateStatLine(outputLevel, string.Format("... [end] ********** {0}", label));
                }
                else
                {
                    UpdateStatLine(outputLevel, $"{label}: {outStr}");
                }

                return strings.Length;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                EventLog.WriteEntry("PANRService", "UpdateStatSplit Exception: " + ex.Message);
                EventLog.WriteEntry("PANRService", $"UpdateStatSplit: ({label}) {outStr}" );
                return 0;
            }
        }
        #endregion Set.. Add.. Update..

        #region Get/Read things
        /// <summary>
        /// Builds the door-status reply for every access point. The reply starts with LOGON and
        /// LOGON ACCEPTED records, then one DOORSTATUS record per point, then "&lt;END
        /// DOORSTATUS&gt;|&lt;ACK&gt;|". `GetAccessPoints(false)` is used here, while the test
        /// buttons pass true.
        /// </summary>
        public string GetAllAccessPoints()
        {
            lock (_lockGetAccessPts)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (_pureAccessFacade == null)
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                    var accessPoints = _pureAccessFacade.GetAccessPoints(false);
                    var outputText = new StringBuilder();
                    DateTime dateTimeNow = DateTime.Now;
                    // The date uses the current culture's short date format. The time format
                    // "H:m:s" has no zero padding, so 09:05:03 is sent as "9:5:3".
                    string strCurentLocalDate = dateTimeNow.ToShortDateString();
                    string strCurentLocalTime = dateTimeNow.ToString("H:m:s");
                    outputText.Append("<" + strCurentLocalDate + "><" + strCurentLocalTime + "><LOGON>|");
                    outputText.Append("<" + strCurentLocalDate + "><" + strCurentLocalTime + "><LOGON ACCEPTED>||");
                    foreach (var accessPoint in accessPoints)
                    {
                        // Open and lock statuses are upper-cased. A lock status of LOCKED is sent
                        // as NORMAL, and every other status passes through unchanged.
                        outputText.Append($"<{strCurentLocalDate}><{strCurentLocalTime}><DOORSTATUS><{accessPoint.Name}><{accessPoint.OpenStatus.ToUpper()}><{LockedToNormal(accessPoint.LockStatus.ToUpper())}><AREA><COMMON>|");
                    }

                    outputText.Append("<END DOORSTATUS>|<ACK>|");
                    return outputText.ToString();
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("Get Access points failed - " + ex.Message);
                }
            }

            // This reply is returned only when the try block threw; the failure is also logged and
            // written to the output box.
            return "<?>|";
        }

        /// <summary>
        /// Builds the reply for a single door. It uses `TcpClientThreadClass.DateAndTime` for the
        /// date prefix and ends with "&lt;END IDFILE&gt;|&lt;ACK&gt;|" followed by one more
        /// "&lt;ACK&gt;|". It locks `_lockGetDoor`, separate from the access-point list lock.
        /// </summary>
        string BuildAccessPointString(AccessPoint accessPoint)
        {
            lock (_lockGetDoor)
            {
                try
                {
                    var sb = new StringBuilder();
                    string dateAndTime = TcpClientThreadClass.DateAndTime(DateTime.Now);
                    sb.Append(dateAndTime + "<LOGON ACCEPTED>||");
                    if (accessPoint != null)
                    {
                        sb.Append($"{dateAndTime}<DOORSTATUS><{accessPoint.Name}><{accessPoint.OpenStatus.ToUpper()}><{LockedToNormal(accessPoint.LockStatus.ToUpper())}><AREA><COMMON>|");
                    }
                    else
                    {
                        // A null access point still produces a DOORSTATUS record, with the literal
                        // text "null" in its name, open and lock fields.
                        sb.Append($"{dateAndTime}<DOORSTATUS><null><null><{LockedToNormal("null")}><AREA><COMMON>|");
                    }

                    sb.Append("<END IDFILE>|<ACK>|");
                    sb.Append("<ACK>|");

                    return sb.ToString();
                }
                catch(Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("Get Access points failed - " + ex.Message);
                }
            }

            return "<?>|";
        }

        /// <summary>
        /// The comparison ignores case, so "locked" also becomes "NORMAL". Any other value is
        /// returned exactly as given, with its case unchanged. A null argument throws.
        /// </summary>
        public static string LockedToNormal(string couldBeLocked)
        {
            if (couldBeLocked.ToUpper().Equals("LOCKED"))
            {
                return "NORMAL";
            }

            return couldBeLocked;
        }

        /// <summary>
        /// Parses the output port and starts the outbound client thread with the IP and port from
        /// the form. It returns false when the port is not an int or starting the thread throws.
        /// </summary>
        public bool StartTcpClient()
        {
            try
            {
                // Only the int format is checked here, so a value such as 70000 passes and any
                // failure with it happens later, inside the thread.
                if (!int.TryParse(TextBoxOutputPortText, out var tcpClientPort))
                {
                    UpdateStatLine(LogType.Info, "NOTE: Invalid OutputPort. App not started.");
                    // An invalid port also clears `PanrServStarted`, so the app is marked as not
                    // started.
                    PanrServStarted = false;
                    return false;
                }

                _wSockTcpClientThread = new Thread(TcpClientThreadFunction);
                // The parameters are assigned before `Start` is called, so they are already in
                // place when `TcpClientThreadFunction` begins running.
                _tcpClientThreadParameters = new TcpClientThreadParameters
                {
                    IpAddress = TextBoxOutputIpAddrText,
                    Port = tcpClientPort
                };
                _wSockTcpClientThread.Start();
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                EventLog.WriteEntry("PANRService", "StartTcpClient Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds the user-list reply: LOGON ACCEPTED, one ALL IDFILE record holding only the user
        /// id for each user, then "&lt;END IDFILE&gt;|&lt;ACK&gt;|". It locks `_lockGetUsers` and
        /// returns "&lt;?&gt;|" on failure.
        /// </summary>
        public string GetAllUsers()
        {
            lock (_lockGetUsers)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (_pureAccessFacade == null)
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                    var users = _pureAccessFacade.GetUsers(false);
                    var outputText = new StringBuilder();
                    DateTime dateTimeNow = DateTime.Now;
                    string strCurentLocalDate = dateTimeNow.ToShortDateString();
                    string strCurentLocalTime = dateTimeNow.ToString("H:m:s");
                    outputText.Append("<" + strCurentLocalDate + "><" + strCurentLocalTime + "><LOGON ACCEPTED>||");
                    foreach (var user in users)
                    {
                        outputText.Append($"<{strCurentLocalDate}><{strCurentLocalTime}><ALL IDFILE><{user.Id}>|");
                    }

                    outputText.Append("<END IDFILE>|<ACK>|");
                    return outputText.ToString();
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("Get Access points failed - " + ex.Message);
                }
            }

            return "<?>|";
        }

        /// <summary>
        /// Builds the quick user reply and saves images for users that have no image file yet. Only
        /// those users appear in the reply; users whose image already exists on disk are left out.
        /// </summary>
        public string GetUsersAndImages()
        {
            lock (_lockGetUsersWithImages)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (_pureAccessFacade == null)
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                    UpdateStatLine(LogType.Pending, $">>> STARTING.doGetUsersWithImgs(): DoQuickUsersLogin = {checkBoxQuickUsersLogin.Checked}");
                    // `DoEvents` lets the form handle pending window messages around the user
                    // fetch, since this method blocks on the facade calls.
                    Application.DoEvents();
                    var usersC = _pureAccessFacade.GetUsers(false);
                    var usersToGetImagesFor = new List<User>();
                    Application.DoEvents();
                    var outputText = new StringBuilder();
                    DateTime dateTimeNow = DateTime.Now;
                    string strCurentLocalDate = dateTimeNow.ToShortDateString();
                    string strCurentLocalTime = dateTimeNow.ToString("H:m:s");
                    outputText.Append("<" + strCurentLocalDate + "><" + strCurentLocalTime + "><LOGON ACCEPTED>||");
                    foreach (var user in usersC)
                    {
                        var imgFilename = $"{user.Id}.jpg";
                        // The presence test is an exact file name of "<id>.jpg" in
                        // `ThBasicInput.InputImgPath`. For example, with users 7 and 9 and "7.jpg"
                        // on disk, only user 9 is requested and listed.
                        if (!File.Exists(Path.Combine(ThBasicInput.InputImgPath, imgFilename)))
                        {
                            usersToGetImagesFor.Add(user);
                        }
                    }

                    var userImages = _pureAccessFacade.GetUsersAndImages(usersToGetImagesFor.Select(user => user.Id).ToList(), false);
                    // Returned entries are filtered back to the requested ids, so anything else
                    // the facade returns is ignored.
                    foreach (var ui in userImages.Where(u => usersToGetImagesFor.Any(user => user.Id == u.Id)))
                    {
                        // The file name that `SaveUserImage` returns becomes the last field of the
                        // record. The quick-login checkbox state is passed on to it.
                        var filename = SaveUserImage(ui, checkBoxQuickUsersLogin.Checked);
                        // A missing name is sent as an empty field.
                        outputText.Append($"<{strCurentLocalDate}><{strCurentLocalTime}><{ForPanrServ.QuickReqUsersTag}><{ui.LastName?.Trim()}><{ui.FirstName?.Trim()}><><{ui.Id}><{filename}>|");
                    }

                    outputText.Append($"<END {ForPanrServ.QuickReqUsersTag}>|<ACK>|");
                    return outputText.ToString();
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("Get Access points failed - " + ex.Message);
                }
            }

            return "<?>|";
        }

        /// <summary>
        /// Returns the IDFILE reply for one user. It looks in the HTTP cache first and falls back
        /// to a full `GetUsers(true)` fetch. It locks `_lockGetUser`, and `xNoLoginNeeded` is not
        /// read in this method.
        /// </summary>
        public string GetUserByUserId(long userId, bool xNoLoginNeeded)
        {
            lock (_lockGetUser)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (_pureAccessFacade == null)
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();

                    var cachedUsers = PANRServ.Service.PureAccess.HttpCacheService.Instance.GetUsersFromCache();
                    var user = cachedUsers?.FirstOrDefault(u => u.Id == userId);
                    if (user == null)
                    {
                        user = _pureAccessFacade.GetUsers(true).FirstOrDefault(u => u.Id == userId);
                    }

                    // An unknown id returns a bare "<?>|" with no LOGON ACCEPTED record.
                    if(user == null)
                    {
                        return "<?>|";
                    }

                    // Missing names are replaced on the user object itself. The record then always
                    // carries last, first and middle-initial values, such as "User", "Internal"
                    // and "X".
                    if (user.LastName == null) user.LastName = "User";
                    if (user.FirstName == null) user.FirstName = "Internal";
                    if (user.MiddleInitial == null) user.MiddleInitial = "X"; 

                    var outputText = new StringBuilder();
                    DateTime dateTimeNow = DateTime.Now;
                    string strCurentLocalDate = dateTimeNow.ToShortDateString();
                    string strCurentLocalTime = dateTimeNow.ToString("H:m:s");
                    outputText.Append("<" + strCurentLocalDate + "><" + strCurentLocalTime + "><LOGON ACCEPTED>||");
                    // Record layout: last name, first name and middle initial (all trimmed), user
                    // id, a literal "?" field, then a run of empty fields before the closing pipe.
                    outputText.Append($"<{strCurentLocalDate}><{strCurentLocalTime}><IDFILE><{user.LastName.Trim()}><{user.FirstName.Trim()}><{(user.MiddleInitial != null ? user.MiddleInitial.Trim() : "")}><{user.Id}><?><><><><><><><><><><><><><><><><><><><><><>|");
                    outputText.Append("<END IDFILE>|<ACK>|");
                    return outputText.ToString();
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("Get Access points failed - " + ex.Message);
                }
            }

            return "<?>|";
        }
        #endregion Get/Read things
    }
}
