/*
 * Holds the STOMP frame command names as string constants: the first five are frames a client
 * sends, and the last three are frames a server sends back.
 */
namespace Melravia.PureAccess.ADPod.Entity.StompProtocol
{
    public class StompCommand
    {
        public class StompFrame
        {
            public const string CONNECT = "CONNECT";
            public const string DISCONNECT = "DISCONNECT";
            public const string SUBSCRIBE = "SUBSCRIBE";
            public const string UNSUBSCRIBE = "UNSUBSCRIBE";
            public const string SEND = "SEND";


            public const string CONNECTED = "CONNECTED";
            public const string MESSAGE = "MESSAGE";
            public const string ERROR = "ERROR";
        }
    }
}
