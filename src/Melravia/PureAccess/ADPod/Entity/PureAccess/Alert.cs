/*
 * Alert tied to an access point and a tenant, with State and Type each held as a Name and Value
 * string pair.
 */
using System;
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class Alert
    {
        public long AccessPointId { get; set; }
        public string Note { get; set; }
        public long ClearedBy { get; set; }
        public long AcknowledgedBy { get; set; }
        public long Id { get; set; }
        public State State { get; set; }
        /// <summary>
        /// Inside this namespace the name Type resolves to the class below, not System.Type, even
        /// with using System in effect.
        /// </summary>
        public Type Type { get; set; }
        public long TenantId { get; set; }
        public DateTime CTime { get; set; } 
        public string AccessPointName { get; set; }
    }
    public class State
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
    public class Type
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
