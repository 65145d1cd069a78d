/*
 * Numbers each instance from a shared static counter and formats that number between a prefix and
 * a suffix.
 */
namespace PANRServ.PaBasic
{
    public class ThCount
    {
        public static ulong CountLast;
        public ulong CountNow;
        public string Prefix;
        public string Suffix;

        public ThCount(string prefix, string suffix)
        {
            // The first instance gets 1 and the next gets 2.
            CountNow=CountLast = CountLast + 1;
            Prefix = prefix;
            Suffix = suffix;
        }

        public string Str(string prefix, string suffix)
        {
            if (CountNow < 0) return "";
            var c = prefix ??
                    (Prefix ?? "");
            c += CountNow;
            // Null arguments fall back to the stored strings, then to empty: prefix "T", count 3,
            // and a null suffix with Suffix "]" give "T3]".
            c += suffix ?? (Suffix ?? "");
            return c;
        }
        public string Str()
        {
            var c = Prefix ?? "";
            c += CountNow;
            c += Suffix ?? "";
            return c;
        }
    }
}
