using System.IO;

namespace PANRServ.Properties
{
    /// <summary>
    /// Resources shipped inside the program.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The internal default time-zone table, used when timezone.json is not there.
        /// </summary>
        internal static string TimezoneJsonDefault
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("PANRServ.Properties.TimezoneJsonDefault.json"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
