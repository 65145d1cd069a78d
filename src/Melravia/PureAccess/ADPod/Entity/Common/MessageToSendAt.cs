/*
 * Pairs a message string with its send time; a default instance holds DateTime.MinValue and a null
 * message.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.Common
{
    public struct MessageToSendAt
    {
        public DateTime SendAt;
        public string MsgToSend;

        public MessageToSendAt(DateTime sendAt, string msgToSend)
        {
            this.SendAt = sendAt;
            this.MsgToSend = msgToSend;
        }
    }
}
