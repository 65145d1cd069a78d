/*
 * Handles the main form's configuration and alarm-test controls. Most handlers copy a control's
 * value into a form property or a static field of ThBasicInput or TcpClientThreadClass. The Pure
 * Access URL becomes a websocket URL only when the box is left after an edit made once form load
 * has finished; _cbTxtPaUrlTextChanged carries that edit from TextChanged to Leave. The alarm test
 * buttons build "<time><EVENT><door>|" strings in TcpClientThreadClass.MessageForOutputPort, and
 * REX events also queue a delayed NORMAL RESET message. The timezone grid is filled from a JSON
 * file in the program's base directory, or from a built-in default, and the parsed object is also
 * stored in TcpClientThreadClass.TimeZoneCache.
 */
using System;
using System.Windows.Forms;
using log4net;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using PANRServ.PaBasic;
using PANRServ.PaSrvrConn;
using PANRServ.Service.PureAccess;
using MXPBridgeSrvc;
using System.Timers;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Unity;
using Newtonsoft.Json;
using Polly;

namespace PANRServ
{
    public partial class FrmMain : System.Windows.Forms.Form
    {
        private void buttonStartServerConnectionOutput_Click(object sender, EventArgs e)
        {
            // Uses the same start path as the START branch of buttonWsStartStop_Click, but it
            // neither sets AllowWebsocketToRun nor changes that button's text.
            StartTcpClient();
        }

        private void textBoxInputUser_TextChanged(object sender, EventArgs e)
        {
            ThBasicInput.InputUser = TextBoxInputUserText;
        }

        private void textBoxInputPass_TextChanged(object sender, EventArgs e)
        {
            ThBasicInput.InputPass = TextBoxInputPassText;
        }

        private void checkBoxShowPADetail_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxShowPaDetailChecked = checkBoxShowPADetail.Checked;
        }

        private void buttonSetImgPath_Click(object sender, EventArgs e)
        {
            //reset the img dir to be the folder browsed to by user
            var fbd = new FolderBrowserDialog
            {
                Description = "Please select holding directory for User Images. (NOTE: New images will not be requested from Pure Access for user images that already exist in this directory.)",
                ShowNewFolderButton = true,
                SelectedPath = ThBasicInput.InputImgPath = TextBoxInputImgPathText
            };
            // The initializer's chained assignment has already copied the text box path into
            // ThBasicInput.InputImgPath, so that value is set even if the dialog is cancelled. On
            // OK, both the text box and ThBasicInput take the chosen folder.
            if (fbd.ShowDialog(this) == DialogResult.OK)
            {
                TextBoxInputImgPathText = ThBasicInput.InputImgPath = fbd.SelectedPath;
            }
        }

        private void buttonPurgeLog_Click(object sender, EventArgs e)
        {
            var lockPurgeLog = new object();
            lock (lockPurgeLog)
            {
                // p is the slider position as a fraction of its maximum. The float cast avoids
                // integer division, which would give 0 for every position below the maximum.
                var p = ((float)trackBarPurgeLog.Value / trackBarPurgeLog.Maximum);
                // Example: a 10,000-character log with the slider at 3 of 10 gives p = 0.3 and idx
                // = 3000, so the oldest 3000 characters are dropped and the newest 7000 kept; at
                // the maximum the whole text is removed.
                var idx = (int)Math.Round((TextBoxLogText.Length * p), 0);
                TextBoxLogText = TextBoxLogText.Substring(idx);
            }
            // Lets the form process pending messages so the shortened text is in place before the
            // caret is moved.
            Application.DoEvents();
            lock (lockPurgeLog)
            {
                // Putting the caret at the end of the text and scrolling to it keeps the newest
                // log entries in view.
                textBoxLog.Select(TextBoxLogText.Length, 0);
                textBoxLog.ScrollToCaret();
                textBoxLog.Refresh();
            }
        }

        private void checkBoxLogToFile_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxLogToFileChecked = checkBoxLogToFile.Checked;
        }

        private void buttonViewLog_Click(object sender, EventArgs e)
        {
            lock (_lockTextBoxLogFile)
            {
                // Falls back to the program's base directory when no log directory is set. A
                // trailing backslash is added so the file name can be appended directly.
                var dir = SharedFiles.Tools.LogFileDir ?? Program.ThisBaseDir;
                if (dir.Substring(dir.Length - 1) != "\\")
                {
                    dir += "\\";
                }
                // The file opened is the configured log file name with a time stamp added by
                // AddTimeStampToFileName, not the bare name.
                var fileName = RemoveOldLogFiles.AddTimeStampToFileName(Program.LogFileNameOnly);
                if (dir == null || fileName == null)
                {
                    MessageBox.Show("Error: Logfilename is null.");
                }
                else if (!File.Exists(dir + fileName))
                {
                    MessageBox.Show("Error: Logfilename '" + dir + fileName + "' Does NOT Exist.");
                }
                else
                {
                    SharedFiles.Tools.Notepad(dir + fileName);
                }
            }
        }

        private void textBoxInputImgPath_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // The trimmed path is used for the existence check and for creation, so a missing
                // folder is created before it is opened.
                if (!Directory.Exists(textBoxInputImgPath.Text.Trim()))
                {
                    Directory.CreateDirectory(textBoxInputImgPath.Text.Trim());
                }
                System.Diagnostics.Process.Start(textBoxInputImgPath.Text);
            }
            catch (Exception ae)
            {
                // Failures are logged and shown in a message box, not rethrown.
                LogUtil.Error(ae.Message, ae);
                MessageBox.Show(ae.Message, "Exception Displaying Directory");
            }
        }

        private void buttonPureAccessUrl_InBrowser_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(pureAccessUrlText.Text);
            }
            catch (Exception ae)
            {
                //launch browser failed, check if we should add https
                LogUtil.Error(ae.Message, ae);
                try
                {
                    System.Diagnostics.Process.Start("https://" + pureAccessUrlText.Text);
                }
                catch (Exception be)
                {
                    LogUtil.Error(be.Message, be);
                    MessageBox.Show("Launch browser exception: " + ae.Message,
                    "Error Opening Portal", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void pureAccessUrlText_TextChanged(object sender, EventArgs e)
        {
            // Text changes count as edits only once FormLoadComplete is true. The flag then waits
            // for the Leave handler, which rebuilds the websocket URL.
            if (!_cbTxtPaUrlTextChanged && FormLoadComplete)
            {
                //show_config Load leaves most textboxes as "modified" so must wait
                //give show_config Load chance to set strings before reacting to txt chgs
                _cbTxtPaUrlTextChanged = true;
            }

            if (!FormLoadComplete)
            {
                // Leave also checks FormLoadComplete, so this call returns without changing
                // anything while the form is still loading.
                pureAccessUrlText_Leave(null, null);
            }
        }

        private void pureAccessUrlText_Leave(object sender, EventArgs e)
        {
            if (_cbTxtPaUrlTextChanged && FormLoadComplete)
            {
                _cbTxtPaUrlTextChanged = false;
                // A blank URL leaves the existing WebsocketsUrl unchanged, but the flag is still
                // cleared.
                if (pureAccessUrlText.Text.Trim().Length > 0)
                {
                    // Built from the typed URL, the /websocket/secure path and the strip-port
                    // checkbox setting.
                    PaSrvrConn.TcpClientThreadClass.WebsocketsUrl =
                        GetWebSocketsUrl(pureAccessUrlText.Text, "/websocket/secure", CheckBoxPureAccessUrlStripPort);
                }
                _cbTxtPaUrlTextChanged = false;
            }
        }

        private void comboBoxDisregardMsg_SelectedIndexChanged(object sender, EventArgs e)
        {
            CbDisregardMsgSelectedIdx = comboBoxDisregardMsg.SelectedIndex;
        }

        private void textBoxLockXSecondsAfterAdmit_Leave(object sender, EventArgs e)
        {
            try
            {
                // int.Parse throws on empty or non-numeric text. The exception is only logged, so
                // the text box and TbLockXSecondsAfterAdmit keep their previous values.
                var seconds = int.Parse(textBoxLockXSecondsAfterAdmit.Text);
                // Since seconds is an int, the ranges are: negatives become 0, 0 stays 0, 1
                // becomes 2, 2 to 120 are kept, and above 120 becomes 120. For example, 1 gives 2,
                // 45 gives 45 and 300 gives 120.
                if (seconds < 0) TbLockXSecondsAfterAdmit = 0;
                else if (seconds < 1) TbLockXSecondsAfterAdmit = seconds; // will be neither useful nor harmfull
                else if (seconds < 2) TbLockXSecondsAfterAdmit = 2;  // set to minimum of 2
                else if (seconds > 120) TbLockXSecondsAfterAdmit = 120; // set to maximum of 120
                else TbLockXSecondsAfterAdmit = seconds;

                // Writes the clamped value back so the box shows the value actually in use.
                textBoxLockXSecondsAfterAdmit.Text = TbLockXSecondsAfterAdmit.ToString();
            }
            catch (Exception ae)
            {
                LogUtil.Error(ae.Message, ae);
            }
        }

        private void buttonTestAlarmsFillComboBox_Click(object sender, EventArgs e)
        {
            FillTestAlarmsAccessPoints();
        }

        private void FillTestAlarmsAccessPoints()
        {
            try
            {
                // The configuration is saved before each fetch. The facade is created on first use
                // and then reused through _pureAccessFacade.
                SaveCurrentConfiguration(true);
                if (_pureAccessFacade == null)
                {
                    _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                }

                List<AccessPoint> accessPoints = _pureAccessFacade.GetAccessPoints(false);
                // An empty list leaves the previous combo box entries in place. Otherwise the box
                // is refilled with access point names in the order returned, and the first name is
                // selected.
                if (accessPoints.Count > 0)
                {
                    comboBoxTestAlarmsDoors.Items.Clear();
                    foreach (var accessPoint in accessPoints)
                    {
                        string name = accessPoint.Name;
                        comboBoxTestAlarmsDoors.Items.Add(name);
                    }
                    comboBoxTestAlarmsDoors.SelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                // Failures go to the status line, not a dialog.
                UpdateStatLine(LogType.Info, "fillTestAlarmsAccess points() failed - " + e.Message);
            }
        }

        private void buttonTestAlarmsSendMsg_Click(object sender, EventArgs e)
        {
            // The cached user id appears only in the delayed NORMAL RESET messages, not in the
            // immediate alarm message.
            var userId = HttpCacheService.Instance.GetUserIdFromCache();
            // Upper-cased so the labels match regardless of the combo text's case. Text that
            // matches no case passes through unchanged, so an item already written with spaces,
            // such as "Credential Rejected", gives the same output as its spaceless label.
            var statusPromptItemText = comboBoxTestAlarmsAlarms.Text.ToUpper();
            switch (statusPromptItemText)
            {
                //"TAMPER", "AUXALARM","REXALARM", "AUX", "REX", "Credential Rejected", "Credential Expired", "Credential Overlimit", "Extended Open", "Unauthorized Open"
                case "TAMPER":
                    statusPromptItemText = "TAMPER";
                    break;
                case "AUXALARM":
                    statusPromptItemText = "AUXALARM";
                    break;
                case "REXALARM":
                    statusPromptItemText = "REXALARM";
                    // For a REX alarm with a nonzero lock delay, a NORMAL RESET for the same door
                    // and user is scheduled TbLockXSecondsAfterAdmit seconds ahead. With 10
                    // seconds at 14:00:00, it is due at 14:00:10.
                    if (TbLockXSecondsAfterAdmit > 0)
                    {
                        DateTime now = DateTime.Now;
                        var sendNormalAtTime = now.AddSeconds(TbLockXSecondsAfterAdmit);
                        // Gives DateAndTime(due time) followed by <NORMAL RESET><door><user>|; for
                        // example, door DOOR ONE and user 42 end in <NORMAL RESET><DOOR ONE><42>|.
                        string msg = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}|",
                            TcpClientThreadClass.DateAndTime(sendNormalAtTime),
                            "<",
                            "NORMAL RESET".ToUpper(),
                            "><",
                            comboBoxTestAlarmsDoors.Text,
                            "><",
                            userId,
                            ">");

                        // Queued with its due time in MessageToSendAtList instead of being put in
                        // MessageForOutputPort with the immediate message.
                        TcpClientThreadClass.MessageToSendAtList.Add(new MessageToSendAt(sendNormalAtTime, msg));
                    }
                    break;
                case "AUX":
                    statusPromptItemText = "AUX";
                    break;
                case "REX":
                    statusPromptItemText = "REX";
                    // Same delayed NORMAL RESET as the REXALARM case.
                    if (TbLockXSecondsAfterAdmit > 0)
                    {
                        DateTime now = DateTime.Now;
                        var sendNormalAtTime = now.AddSeconds(TbLockXSecondsAfterAdmit);
                        string msg = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}|",
                            TcpClientThreadClass.DateAndTime(sendNormalAtTime),
                            "<",
                            "NORMAL RESET".ToUpper(),
                            "><",
                            comboBoxTestAlarmsDoors.Text,
                            "><",
                            userId,
                            ">");

                        TcpClientThreadClass.MessageToSendAtList.Add(new MessageToSendAt(sendNormalAtTime, msg));
                    }
                    break;
                case "CREDENTIALREJECTED":
                    statusPromptItemText = "CREDENTIAL REJECTED";
                    break;
                case "CREDENTIALEXPIRED":
                    statusPromptItemText = "CREDENTIAL EXPIRED";
                    break;
                case "CREDENTIALOVERLIMIT":
                    statusPromptItemText = "CREDENTIAL OVERLIMIT";
                    break;
                case "EXTENDEDOPEN":
                    statusPromptItemText = "EXTENDED OPEN";
                    break;
                case "UNAUTHORIZEDOPEN":
                    statusPromptItemText = "UNAUTHORIZED OPEN";
                    break;
            }
            // Every choice ends here. The current time, the event name and the door form one
            // message, such as ...<TAMPER><DOOR ONE>|, with no user id. Assigning overwrites
            // whatever value the field held.
            PaSrvrConn.TcpClientThreadClass.MessageForOutputPort = TcpClientThreadClass.DateAndTime(DateTime.Now) + "<" + statusPromptItemText.ToUpper() + "><" + comboBoxTestAlarmsDoors.Text + ">|";
        }

        private void checkBoxPureAccessUrlStripPort_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxPureAccessUrlStripPort = checkBoxPureAccessUrlStripPort.Checked;
        }

        private void checkBoxOutputSysDate_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxOutputSysDate = checkBoxOutputSysDate.Checked;
        }

        private void checkBoxShowReqBaseURL_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxShowReqBaseUrl = checkBoxShowReqBaseURL.Checked;
        }

        private void buttonWsStartStop_Click(object sender, EventArgs e)
        {
            // The button's own text holds the state. START starts the TCP client and allows the
            // websocket; STOP only clears AllowWebsocketToRun and flips the text.
            if (buttonWsStartStop.Text.ToUpper() == "START")
            {
                StartTcpClient();
                PaSrvrConn.TcpClientThreadClass.AllowWebsocketToRun = true;
                buttonWsStartStop.Text = "STOP";
            }
            else
            {
                PaSrvrConn.TcpClientThreadClass.AllowWebsocketToRun = false;
                buttonWsStartStop.Text = "START";
            }
        }

        private void txtPureAccessUsername_Leave(object sender, EventArgs e)
        {
            // Warns only when the username differs from _txtPureAccessUsernameTextWas and the last
            // answer stored was OK. Answering Cancel stores Cancel in the shared
            // _changedCredentialsDialogResult, which silences this warning and the password
            // warning while that value stays Cancel.
            if ((_txtPureAccessUsernameTextWas != txtPureAccessUsername.Text) &&
                (_changedCredentialsDialogResult == DialogResult.OK))
            {
                _changedCredentialsDialogResult = MessageBox.Show(
                    "You changed the login credentials..." + Environment.NewLine +
                    "(1) Click 'Save Settings' button, then" + Environment.NewLine +
                    "(2) Please restart this application" + Environment.NewLine +
                    "'" + TxtPureAccessUsernameText + "' != '" + _txtPureAccessUsernameTextWas + "'",
                    "Changed Credentials", MessageBoxButtons.OKCancel);
            }
        }

        private void txtPureAccessPassword_Leave(object sender, EventArgs e)
        {
            // Password counterpart of the username check. It shares the same dialog result, and
            // its message shows neither password value.
            if ((_txtPureAccessPasswordTextWas != txtPureAccessPassword.Text) &&
                (_changedCredentialsDialogResult == DialogResult.OK))
            {
                _changedCredentialsDialogResult =
                    MessageBox.Show("You changed the login credentials..." + Environment.NewLine +
                    "(1) Click 'Save Settings' button, then" + Environment.NewLine +
                    "(2) Please restart this application",
                    "Changed Credentials", MessageBoxButtons.OKCancel);
            }
        }

        private void buttonSendLockDn_Click(object sender, EventArgs e)
        {
            var userId = HttpCacheService.Instance.GetUserIdFromCache();
            // Blank door text falls back to DOOR ONE. The message has the NORMAL RESET layout,
            // such as ...<LOCKDOWN><DOOR ONE><42>|, and is set for output at once.
            string doorName = comboBoxTestAlarmsDoors.Text.Trim();
            if (doorName.Length < 1) doorName = "DOOR ONE";
            PaSrvrConn.TcpClientThreadClass.MessageForOutputPort =
                string.Format("{0}{1}{2}{3}{4}{5}{6}{7}|",
                TcpClientThreadClass.DateAndTime(DateTime.Now),
                "<",
                "LOCKDOWN".ToUpper(),
                "><",
                doorName,
                "><",
                userId,
                ">");
        }

        private void checkBoxBasicInFaster_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxBasicInFasterBool = checkBoxBasicInFaster.Checked;
        }

        /// <summary>
        /// When promptBeforeClear is true, the user is asked twice. A non-empty grid is cleared
        /// only on OK, and Cancel returns with the rows kept; answering No to continuing returns
        /// with the grid empty. When it is false, the grid is cleared without asking.
        /// </summary>
        private void FillGridTimezoneMapFromJsonFile(string timezoneJsonFilename, bool ifTzJsonNotExistUseDefault, bool promptBeforeClear)
        {
            // Built-in JSON, used only when the file is missing and ifTzJsonNotExistUseDefault is
            // true.
            string useDefaultTzConfig = Properties.Resources.TimezoneJsonDefault;
            bool isConfigDefault = false; // meaning default was used because file not found.
            try
            {
                if (!promptBeforeClear)
                {
                    dataGridViewTimezoneMap.Rows.Clear();
                }
                else // prompt before clear and fill
                {
                    if (dataGridViewTimezoneMap.Rows.Count > 0)
                    {
                        if (MessageBox.Show("CAUTION!" + Environment.NewLine + "Delete all rows and start fresh?",
                                "TimezoneMap Contains Rows", MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning) == DialogResult.OK)
                        {
                            dataGridViewTimezoneMap.Rows.Clear();
                        }
                        else
                        {
                            return;
                        }
                    }

                    Application.DoEvents();
                    if (MessageBox.Show("Continue filling grid from " + timezoneJsonFilename.Trim() + "? ",
                            "(See that grid is now empty)", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return;
                    }
                }

                // The file name is looked up in the program's base directory, with a backslash
                // inserted between the directory and the trimmed name when needed.
                string filePath = Program.ThisBaseDir;
                //to be safe, must append end backslash at end of directory
                if (!filePath.EndsWith("\\"))
                {
                    filePath += "\\";
                }
                //now the Json directory path is sorted out, concatenate Json name name
                filePath += timezoneJsonFilename.Trim();

                string json;
                if (File.Exists(filePath))
                {
                    json = File.ReadAllText(filePath);
                }
                else
                {
                    if (ifTzJsonNotExistUseDefault)
                    {
                        json = useDefaultTzConfig;
                        isConfigDefault = true;
                    }
                    else
                    {
                        // With the file missing and defaults not allowed, the method returns with
                        // the grid already cleared and parses nothing.
                        labelTZGrid_status.Text = timezoneJsonFilename + @" does not exist: Default timezone config will be used.";
                        UpdateStatLine(LogType.Info, timezoneJsonFilename + @" does not exist: Default timezone config will be used.");
                        return;
                    }
                }
                // The cache is replaced before the grid is filled, even if Result turns out null.
                // Malformed JSON throws into the catch block and leaves the cache as it was.
                TcpClientThreadClass.TimeZoneCache = JsonConvert.DeserializeObject<Timezone>(json);
                var timezones = TcpClientThreadClass.TimeZoneCache?.Result;

                if (timezones != null)
                {
                    foreach (Timezone.Timezone_line tzLine in timezones)
                    {
                        // Missing fields become empty strings. Each row holds the id, the label,
                        // three empty columns, the hour difference and a fixed 48.
                        string id = tzLine.id ?? "";
                        string label = tzLine.label ?? "";
                        string greenwichHourDiff = tzLine.greenwichHourDiff ?? "";
                        object[] row = new object[] { id, label, "", "", "", greenwichHourDiff, "48" };
                        dataGridViewTimezoneMap.Rows.Add(row);
                    }
                    // The success status is set only when Result is not null; a null Result adds
                    // no rows and no status message.
                    string statusLbStr = isConfigDefault ? (timezoneJsonFilename + @"(Not Found), Defaults used instead.") : (timezoneJsonFilename);
                    labelTZGrid_status.Text = statusLbStr + @" config load: SUCCESSFUL";
                    UpdateStatLine(LogType.Info, statusLbStr + @" config load: SUCCESSFUL");
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                labelTZGrid_status.Text = @"Read " + timezoneJsonFilename + " Exception: " + e.Message;
                UpdateStatLine(LogType.Info, @"Read " + timezoneJsonFilename + " Exception: " + e.Message);
            }
        }

        public void set_checkBoxTZGrid_DaylightSavings(bool isTzGridDaylightSavings)
        {
            // Sets the property and the checkbox together so the two agree.
            DaylightSavings = isTzGridDaylightSavings;
            checkBoxTZGrid_DaylightSavings.Checked = isTzGridDaylightSavings;
        }

        private void checkBoxWsExtraLog_CheckedChanged(object sender, EventArgs e)
        {
            ExtraLogChecked = checkBoxWsExtraLog.Checked;
        }
    }
}
