/*
 * Keeps process-wide text encoding settings in static fields, along with a list of named encodings
 * to choose from. InitEncodeStruList fills that list and records the chosen index; until it runs,
 * the list is empty and the index is -1.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using Melravia.PureAccess.ADPod.Common;

namespace MXPBridge
{
    /// <summary>
    /// Pairs an Encoding with a display name; ToString returns the name, so a list box or combo box
    /// bound to these items shows the name.
    /// </summary>
    public class EncodeStru
    {
        public Encoding Encoding;
        public string Name;
        public EncodeStru(Encoding encoding, string name)
        {
            this.Encoding = encoding;
            this.Name = name;
        }
        public override string ToString() { return this.Name; }
    }

    class EncodingUtil
    {
        public static List<EncodeStru> EncodeStruList = new List<EncodeStru>();
        public static int EncodeStruListSelectedIndex = -1;

        public static Encoding ReaderStreamEncoding = Encoding.GetEncoding(1252);
        public static Encoding WriterStreamEncoding = Encoding.GetEncoding(1252);

        public static Encoding EncodeSwitchTo = Encoding.UTF8;

        public static readonly Encoding EncodingUtf8 = Encoding.UTF8;
        public static readonly Encoding EncodingAscii = Encoding.ASCII;

        /// <summary>
        /// Appends eight entries on every call, so calling it twice leaves sixteen; the index is
        /// stored as given, with no range check against the list.
        /// </summary>
        public static void InitEncodeStruList(int encodeStruListSelectedIndex)
        {
            EncodeStruList.Add(new EncodeStru(Encoding.UTF8, "UTF8"));
            EncodeStruList.Add(new EncodeStru(Encoding.GetEncoding(1252), "1252 (ANSI)"));
            EncodeStruList.Add(new EncodeStru(Encoding.GetEncoding("iso-8859-1"), "iso-8859-1"));
            EncodeStruList.Add(new EncodeStru(Encoding.ASCII, "ASCII"));
            EncodeStruList.Add(new EncodeStru(Encoding.Unicode, "Unicode"));
            EncodeStruList.Add(new EncodeStru(Encoding.BigEndianUnicode, "BigEndianUnicode"));
            EncodeStruList.Add(new EncodeStru(Encoding.UTF32, "UTF32"));
            EncodeStruList.Add(new EncodeStru(Encoding.UTF7, "UTF7"));

            EncodeStruListSelectedIndex = encodeStruListSelectedIndex;
        }
    }
}
