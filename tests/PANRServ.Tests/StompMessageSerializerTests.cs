/*
 * Checks the text form of STOMP frames: a command line, header lines, a blank line, the body and a
 * closing NUL character.
 */
using Melravia.PureAccess.ADPod.Entity.StompProtocol;
using Xunit;

namespace PANRServ.Tests
{
    public class StompMessageSerializerTests
    {
        private readonly StompMessageSerializer _serializer = new StompMessageSerializer();

        [Fact]
        public void Serialize_WritesCommandHeadersBlankLineBodyAndNul()
        {
            // The body x is one character long, so the serialized frame carries content-length:1,
            // placed ahead of the destination header.
            var message = new StompMessage("SUBSCRIBE", "x") { ["destination"] = "/topic/tenant-7-access-points-alert" };

            Assert.Equal("SUBSCRIBE\ncontent-length:1\ndestination:/topic/tenant-7-access-points-alert\n\nx\0", _serializer.Serialize(message));
        }

        [Fact]
        public void Deserialize_ReadsFrameAndSplitsHeadersAtTheFirstColon()
        {
            // The frame uses CRLF line ends, has a colon inside the time value and ends with a
            // newline before the NUL. The time header keeps 12:30, and the body loses the trailing
            // newline and NUL.
            var frame = "MESSAGE\r\ndestination:/topic/tenant-7-access-points-activity\r\ntime:12:30\r\n\r\n{\"Id\":1}\n\0";

            var message = _serializer.Deserialize(frame);

            Assert.Equal("MESSAGE", message.Command);
            Assert.Equal("/topic/tenant-7-access-points-activity", message["destination"]);
            Assert.Equal("12:30", message["time"]);
            Assert.Equal("{\"Id\":1}", message.Body);
        }

        [Fact]
        public void RoundTrip_KeepsCommandHeadersAndBody()
        {
            // No body is given, so the round trip shows an added content-length of 0 and an empty
            // body.
            var sent = new StompMessage("CONNECT") { ["accept-version"] = "1.2", ["host"] = "localhost" };

            var received = _serializer.Deserialize(_serializer.Serialize(sent));

            Assert.Equal("CONNECT", received.Command);
            Assert.Equal("1.2", received["accept-version"]);
            Assert.Equal("localhost", received["host"]);
            Assert.Equal("0", received["content-length"]);
            Assert.Equal(string.Empty, received.Body);
        }
    }
}
