/*
 * Status snapshot of one access point, keyed by AccessPointId, with lock and open strings, a
 * connection flag and several timestamps.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class AccessPointStatus
    {
        public long AccessPointId { get; set; }
        public string State { get; set; }
        public string LockStatus { get; set; }
        public string OpenStatus { get; set; }
        /// <summary>
        /// These DateTime properties are non-nullable, so a missing value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LastOpenStatusTime { get; set; }
        public Boolean IsConnected { get; set; }
        public DateTime LastConnectedTime { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime UpdatedTime { get; set; }
        public string AccessPointName { get; set; }
    }
}
