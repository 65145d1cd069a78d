/*
 * Describes one access point as deserialized with Newtonsoft.Json: its device type, MAC address,
 * open and lock status, connection flag, name and id.
 */
using System;
using Newtonsoft.Json;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public class AccessPoint
    {
        /// <summary>
        /// The JSON key Model, not DeviceType, fills this property.
        /// </summary>
        [JsonProperty("Model")]
        public DeviceType DeviceType  { get; set; }

        public string MacAddress{ get; set; }
        public string OpenStatus { get; set; }   
        public string LockStatus { get; set; }
        public Boolean IsConnected { get; set; }
        public string Name { get; set; }
        public long Id { get; set; }

    }
}
