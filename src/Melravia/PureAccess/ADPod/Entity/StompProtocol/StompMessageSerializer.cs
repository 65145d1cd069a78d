/*
 * Converts StompMessage objects to and from STOMP's text frame layout: a command line, one
 * name:value line per header, a blank line, the body and a NUL terminator. Deserialize reads the
 * same layout back. For example, "MESSAGE\ndestination:/q\n\nhi\0" yields command MESSAGE, header
 * destination = /q and body hi, and the StompMessage constructor then adds content-length 2.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melravia.PureAccess.ADPod.Entity.StompProtocol
{
    public class StompMessageSerializer
    {
        public string Serialize(StompMessage message)
        {
            var buffer = new StringBuilder();
            buffer.Append(message.Command + "\n");

            if (message.Headers != null)
            {
                foreach (var header in message.Headers)
                {
                    buffer.Append(header.Key + ":" + header.Value + "\n");
                }
            }

            buffer.Append("\n");

            buffer.Append(message.Body);
            buffer.Append('\x0');

            return buffer.ToString();
        }

        public StompMessage Deserialize(string message)
        {
            var reader = new StringReader(message);

            var command = reader.ReadLine();
            var headers = new Dictionary<string, string>();
            var body = string.Empty;

            var headerLine = reader.ReadLine();
            // Headers end at the first empty line or at the end of input, since a null from
            // ReadLine is turned into an empty string. Lines with no colon are dropped, and a
            // repeated name keeps its last value.
            while (!string.IsNullOrEmpty(headerLine))
            {
                // Split at the first colon only, so values with URLs or times keep theirs.
                var parts = headerLine.Split(new[] { ':' }, 2);
                if (parts.Length == 2)
                    headers[parts[0].Trim()] = parts[1].Trim();

                headerLine = reader.ReadLine() ?? string.Empty;
            }

            body = reader.ReadToEnd() ?? string.Empty;
            body = body.TrimEnd('\r', '\n', '\x0');  // cleanup trailing characters for various incoming messages

            return new StompMessage(command, body, headers);
        }
    }
}
