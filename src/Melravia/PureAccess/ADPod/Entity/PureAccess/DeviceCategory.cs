/*
 * Groups device types into three families plus Unknown, the fallback.
 */
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public enum DeviceCategory
    {
        LEGACY_MELRAVIA,
        ENGAGE_WIRELESS,
        ENGAGE,
        Unknown
    }
}
