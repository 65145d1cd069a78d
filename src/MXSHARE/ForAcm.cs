using System;

namespace MXSHARE
{
    public class ForAcm
    {
        public const string BrandName = "PANRServ";
        public const string BrandNameMx = "PANRServ";

        /// <summary>
        /// ReadbytBufsiz is 20 * 1000 = 20000.
        /// </summary>
        public const int ReadbytBufsiz = 20 * 1000;
        public const int ReadbytMilsec = 1100;

        public const string MxDoorLocked = "NORMAL";

        /// <summary>
        /// Character code 166, not the ASCII tilde (126).
        /// </summary>
        static public readonly string TildeStr = Convert.ToChar(166).ToString();

        public class ForMxlib
        {
            // for mxlib when the backup mode is done
            public const bool IncludeZk = false;       // do not change to skip zk dll's  (in construction and operational)

            //alarm log type
            public const int LogtsNoStamp = 0x000;
            /// <summary>
            /// The time-stamp styles and the method values below both use 0 to 3. A value alone
            /// does not tell which group it belongs to.
            /// </summary>
            public const int LogtsDateTime = 0x001;
            public const int LogtsTimeOnly = 0x002;    
            public const int LogtsDateOnly = 0x003;

            public const int RmethodMipalarm = 0x000;
            public const int RmethodMipevent = 0x001;
            public const int RmethodMipeventoralarm = 0x002;
            public const int RmethodRaw = 0x003;

            public static string Ernum = "00000";

        }
    }
}
