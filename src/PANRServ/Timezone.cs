using System.Collections.Generic;

namespace PANRServ
{
    /// <summary>
    /// Data model class for Timezone details.
    /// </summary>
    public class Timezone
    {
        /// <summary>
        /// Result is null until set. greenwichHourDiff is kept as text and not parsed here.
        /// </summary>
        public List<Timezone_line> Result { get; set; }

        public class Timezone_line
        {
            public string id { get; set; }

            public string label { get; set; }

            public string greenwichHourDiff { get; set; }
        }
    }
}
