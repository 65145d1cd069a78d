/*
 * Date and time split into separate parts. The day of week and the month are kept as text, and the
 * month is also kept as the number MonthValue.
 */
using System.Diagnostics.CodeAnalysis;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class PaDateTime
    {
        public string DayOfWeek { get; set; }
        public int DayOfMonth { get; set; }
        public int DayOfYear { get; set; }
        public int Year { get; set; }
        public int MonthValue { get; set; }
        public int Minute { get; set; }
        public int Second { get; set; }
        public int Hour { get; set; }
        public string Month { get; set; }
    }
}
