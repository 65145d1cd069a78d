/*
 * Holds the static state shared by the main form's partial class: option flags, a 50-slot buffer
 * of status-line entries with its last-read index and lock, remembered label and credential text,
 * log and message-suppression settings, and the delegate types whose signatures cover door
 * actions, user and access-point lookups, status updates and configuration saving. The fields are
 * static, so every form instance and thread reads the same values, and the buffer is meant to be
 * touched only under its lock.
 */
using System;
using System.ComponentModel; // defines Class BindingList. This makes lists bindable
using System.Media;
using System.Net.Sockets;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using RestSharp; // Source: https://github.com/restsharp/RestSharp most recent tags are versions

namespace PANRServ {
    public partial class FrmMain : Form {

        public static bool ComboBoxWsUserNeeded = true; // The websocket user will only be examined when this is true

        public static bool CheckBoxBasicInFasterBool = true;

        /// <summary>
        /// Readonly, so every caller that locks on it synchronizes on the same instance.
        /// </summary>
        private static readonly object LockTextBoxLog = new object();

        /// <summary>
        /// One status-line entry: its level, when it was made and its text.
        /// </summary>
        public struct UpdateStatLineStruct {
            public int LogLevel;
            public DateTime DateTime;
            public string Message;
        }
        /// <summary>
        /// Fixed at 50 entries; the static index below is derived from this length, so resizing
        /// here moves it too.
        /// </summary>
        public static UpdateStatLineStruct[] UpdtStatLineAy = new UpdateStatLineStruct[50];
        /// <summary>
        /// With 50 slots this starts at 49, so a reader stepping forward with wrap-around reads
        /// slot 0 first.
        /// </summary>
        public static int UpdtStatLineAyLastReadAt = UpdtStatLineAy.Length - 1; // array index before [0]
        /// <summary>
        /// Guards both the buffer and its last-read index, which must change together.
        /// </summary>
        public static object UpdtStatLineAyLock = new object();

        private static string _toolStripStatusLabelReqThCountLabel = "";
        private static string _toolStripStatusLabelWsNotificationsStateLabel = "";

        /// <summary>
        /// Last seen credential text, starting empty so any first entry counts as a change.
        /// </summary>
        private static string _txtPureAccessUsernameTextWas = "";
        private static string _txtPureAccessPasswordTextWas = "";

        public static int ComboBoxLogMaxBytesInt = LogMaxBytesDefaultValue;

        public static string StringPromptedFor = "";
        /// <summary>
        /// Starts from the CbDisregardMsg3Both constant.
        /// </summary>
        public static int CbDisregardMsgSelectedIdx = CbDisregardMsg3Both;
        // These prevent the spamming of NR notifications
        public static int TbLockXSecondsAfterAdmit = 3; // How long do we ignore NR messages after an admit?
        /// <summary>
        /// Defaults to OK until a credentials prompt sets it.
        /// </summary>
        private static DialogResult _changedCredentialsDialogResult = DialogResult.OK;

        public static bool ExtraLogChecked = true;

        /// <summary>
        /// Most of these signatures take a door, user or access-point id and return a string
        /// result.
        /// </summary>
        public delegate string DoAdmitDelegate(long doorId);
        public delegate string DoBuildAccessPointStringDelegate(AccessPoint accessPoint);
        public delegate string DoGetAccessPointsDelegate();
        public delegate string DoGetUserDelegate(long userId, bool xNoLoginNeeded);
        public delegate string DoGetUserImagesDelegate(long userId);
        public delegate string DoGetUsersDelegate();
        public delegate string DoGetUsersWithImagesDelegate();
        public delegate string DoLockdownDelegate(long doorId);
        public delegate string DoSetNormalDelegate(long doorId);
        public delegate string DoUnlockDelegate(long doorId);
        public delegate AccessPoint FindAccessPointByIdDelegate(long accessPointId);
        public delegate AccessPoint FindAccessPointFromNameDelegate(string doorName, Enums.GetAccessPointAction getAccessPointAction);
        public delegate string GetTenantDelegate();
        public delegate void PaTestGetUsersDelegate();
        public delegate void SaveConfigurationDelegate(bool doIt);
        public delegate void SetStatusLabelDelegate(int labelIndex, string stringToAppendToLabel);

        /// <summary>
        /// Bundles address and port so both travel as one value.
        /// </summary>
        private struct TcpClientThreadParameters {
            public string IpAddress;
            public int Port;
        }

        public delegate void TimeZoneGridDaylightSavingsDeletegate(bool isDaylightSavings);
        public delegate void UpdateStatLineDelegate(int debug, string msg);
        public delegate int UpdateStatSplitDelegate(int outputLevel, string label, string outStr, char splitChar);
        public delegate void UpdateStatusDelegate(int dbug, string msg);
    } // End Public Partial Class FrmMain : Form
} // End Namespace PANRServ
