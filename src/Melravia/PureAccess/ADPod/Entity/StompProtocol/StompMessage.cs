/*
 * Represents one STOMP frame as a command, a body and a header dictionary. Every constructor ends
 * in the internal one, which sets content-length from the body, so each message starts out with
 * that header. The public constructors begin with an empty header set. The string indexer reads
 * and writes headers, and returns an empty string for an absent name instead of throwing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Melravia.PureAccess.ADPod.Entity.StompProtocol
{
    public class StompMessage
    {
        public StompMessage(string command):this(command, string.Empty) { }

        public StompMessage(string command, string body) : this(command, body, new Dictionary<string, string>()) { }

        internal StompMessage(string command, string body, Dictionary<string, string> headers)
        {
            Command = command;
            Body = body;
            _headers = headers;
            // Overwrites any content-length already present in the supplied headers. The value is
            // the body's UTF-8 byte count, its size on the wire.
            this["content-length"] = System.Text.Encoding.UTF8.GetByteCount(body).ToString();
        }

        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        /// <summary>
        /// Returns the live dictionary, so headers added through it appear in serialized output
        /// alongside those set through the indexer.
        /// </summary>
        public Dictionary<string, string> Headers
        {
            get
            {
                return _headers;
            }
        }

        public string Body
        {
            get;
            private set;
        }

        public string Command
        {
            get;
            private set;
        }

        public string this[string header]
        {
            get
            {
                if (!_headers.ContainsKey(header))
                    return string.Empty;

                return _headers[header];
            }

            set
            {
                _headers[header] = value;
            }
        }
    }
}
