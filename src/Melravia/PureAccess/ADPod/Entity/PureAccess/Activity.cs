/*
 * Record of one activity at an access point: the credential used and whether it was valid, lock
 * toggles, the user and tenant ids, result and event-type strings, and a time-zone id stored as a
 * string.
 */
using System;
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public class Activity
    {
        public long Id { get; set; }
        /// <summary>
        /// Three separate DateTime values are kept, CTime, UTime and Time, and nothing here ties
        /// them together.
        /// </summary>
        public DateTime CTime { get; set; }
        public DateTime UTime { get; set; }
        public string CredentialValue { get; set; }
        public string CredentialLabel { get; set; }
        public Boolean CredentialValid { get; set; }
        public Boolean IsBadge { get; set; }
        public string CredentialType { get; set; }
        public Boolean ToggleUnlock { get; set; }
        public Boolean ToggleLock { get; set; }
        public long AccessPointId { get; set; }
        public long UserId { get; set; }
        public DateTime Time { get; set; }
        public string DisplayName { get; set; }
        public string AccessPointName { get; set; }
        public string BadgeResult { get; set; }
        public string EventType { get; set; }
        public long TenantId { get; set; }
        public string TimezoneId { get; set; }
        public string LockStatus { get; set; }
    }
}
