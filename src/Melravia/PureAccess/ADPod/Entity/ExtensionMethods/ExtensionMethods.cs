/*
 * Maps each DeviceType to a DeviceCategory through a single extension method, so callers can write
 * deviceType.GetDeviceCategory().
 */
using Melravia.PureAccess.ADPod.Entity.PureAccess;

namespace Melravia.PureAccess.ADPod.Entity.ExtensionMethods
{
    public static class ExtensionMethods
    {
        public static DeviceCategory GetDeviceCategory(this DeviceType deviceType)
        {
            // Every declared DeviceType member has a case. The default arm is reached only by
            // values outside the enum, such as (DeviceType)99, or by a member added later without
            // a case here. Both yield Unknown rather than an exception.
            switch (deviceType)
            {
                case DeviceType.RC_03: 
                case DeviceType.RC_04: 
                case DeviceType.IPBR_1:
                case DeviceType.IPBR_2:
                    return DeviceCategory.LEGACY_MELRAVIA;
                case DeviceType.SCHLAGE_RC:
                    return DeviceCategory.ENGAGE;
                case DeviceType.NDE:
                case DeviceType.LE:
                case DeviceType.NDE_B:
                case DeviceType.LE_BMB:
                case DeviceType.LE_MS:
                case DeviceType.LE_MD:
                case DeviceType.LE_BMD:
                case DeviceType.LE_BMS:
                case DeviceType.LE_B:
                    return DeviceCategory.ENGAGE_WIRELESS;
                default:
                    return DeviceCategory.Unknown;
            }
        }

    }
}
