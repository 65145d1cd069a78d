/*
 * Shared string constants: request tags sent to a brand server, plus the event and alarm names
 * used for door activity.
 */
namespace PASHARE
{
    class ForPanrServ
    {
        /// <summary>
        ///  request XP-BRIDGE  or other brand server to send users with images...
        /// </summary>
        public static string QuickReqUsersTag = @"ALL USERWITHIMAGE";

        /// <summary>
        ///  quick login allowed / quick user require login...
        /// </summary>
        public static string ReqReqUsersNoLoginNeeded = @"NoLoginNeeded";

        /// <summary>
        /// These are the literal texts null and empty, not a null reference or an empty string.
        /// </summary>
        public const string PaEvntNull = "null";
        public const string PaEvntEmpty = "empty";

        public const string PaEvntNormalreset = @"NORMAL RESET";

        public const string PaEvntLockdown = "LOCKDOWN";
        public const string PaEvntUnlocked = "UNLOCKED";

        public const string PaEvntAdmit = "ADMIT";
        /// <summary>
        /// All three decline reasons share the value REJECT, so comparing a received name against
        /// them cannot tell the reasons apart.
        /// </summary>
        public const string PaEvntDeclinenobadge = "REJECT";
        public const string PaEvntDeclinenotimezone = "REJECT";
        public const string PaEvntDeclinelockdown = "REJECT";

        public const string PaOnalarmUnauthorizedopen = @"UNAUTHORIZED OPEN";
        public const string PaOnalarmExtendedopen = @"EXTENDED OPEN";

        public const string PaOnalarmTamper = @"TAMPER";
        public const string PaOnalarmAuxalarm = @"AUXALARM";
        public const string PaOnalarmRexalarm = @"REXALARM";

        public const string PaOnalarmAux = @"AUX";
        public const string PaOnalarmRex = @"REX";

        public const string PaOnalarmCredentialrejected = @"CREDENTIAL REJECTED";
        public const string PaOnalarmCredentialexpired = @"CREDENTIAL EXPIRED";
        public const string PaOnalarmCredentialoverlimit = @"CREDENTIAL OVERLIMIT";
    }
}
