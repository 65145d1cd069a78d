/*
 * Lists the device models; GetDeviceCategory maps each one to a DeviceCategory.
 */
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public enum DeviceType
    {
        RC_03,
        RC_04,
        IPBR_1,
        IPBR_2,

        SCHLAGE_RC,
        NDE,
        LE,
        NDE_B,
        LE_BMB,
        LE_MS,
        LE_MD,
        LE_BMD,
        LE_BMS,
        LE_B

    }
}
