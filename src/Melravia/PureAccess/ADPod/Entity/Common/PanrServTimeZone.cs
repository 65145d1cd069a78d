/*
 * Two small holders of time-zone data: a struct that pairs a zone string with an int index, and a
 * class whose name and time-difference strings are fixed at construction.
 */
namespace Melravia.PureAccess.ADPod.Entity.Common
{
    public struct SystemTimeZoneWithIndex
    {
        public string TimezoneStrData;
        public int SystemTimeZoneIdx;

        public SystemTimeZoneWithIndex(string timezoneStrData, int systemTimeZoneIdx)
        {
            this.TimezoneStrData = timezoneStrData;
            this.SystemTimeZoneIdx = systemTimeZoneIdx;
        }
    }

    public class PanrServTimeZone
    {
        /// <summary>
        /// This is the only field that can change after construction, so callers can flip it while
        /// the name and difference stay fixed.
        /// </summary>
        public bool Used;
        public readonly string TzInfoStandardName;
        public readonly string TzInfoTimeDiff;

        public PanrServTimeZone(bool used, string tzInfoStandardName, string tzInfoTimeDiff)
        {
            this.Used = used;
            this.TzInfoStandardName = tzInfoStandardName;
            this.TzInfoTimeDiff = tzInfoTimeDiff;
        }
    }
}
