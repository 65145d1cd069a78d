/*
 * Holds local settings as plain string properties: account and URL values, input and output
 * endpoints, logging options, tenant and user ids, a time-zone file, and window position and size.
 */
namespace Melravia.PureAccess.ADPod.Entity
{
    public class LocalConfigEntity
    {
        /// <summary>
        /// Numeric and flag-like settings are strings too, so each reader must parse them and
        /// decide what an empty or null value means.
        /// </summary>
        public string LogMaxBytes { get; set; }
     
        public string  PaUsername { get; set; }
        public string  PaPassword { get; set; }  
        public string  LockXSecondsAfterAdmit { get; set; }  
        public string  UrlStripPort { get; set; }  
        public string  BasicInFasterBool { get; set; } 


        public string  PaUrl { get; set; }

        public string  InputPort { get; set; }

        public string  InputUser { get; set; }

        public string  InputPass { get; set; } 

        public string  InputImgPath { get; set; }

        public string  OutputIp { get; set; } 

        public string  OutputPort { get; set; } 
        public string  SrvcLogDays { get; set; } 

        public string  LogToFile { get; set; } 
        public string  LogLevel { get; set; } 
        public string  LogTStamp { get; set; } 
        public string  TenantId { get; set; } 

        public string  TimezoneFile { get; set; }

        public string  UserId { get; set; } 


        public string  AppWidth { get; set; }
        public string  AppHeight { get; set; }
        public string  AppX { get; set; }
        public string  AppY { get; set; }


    }
}
