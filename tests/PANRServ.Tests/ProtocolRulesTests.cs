/*
 * Checks static text rules of the program directly, without the running app. The rules are the
 * serverMessage_Split field parser, the LockedToNormal mapping and FrmMain's ring queue of status
 * lines. The queue test holds UpdtStatLineAyLock throughout and resets the queue's indexes itself,
 * because the queue is static state that the form also uses.
 */
using System.Linq;
using PANRServ.PaSrvrConn;
using Xunit;

namespace PANRServ.Tests
{
    /// <summary>
    /// The text rules of the local system's protocol and of the status-line queue.
    /// </summary>
    public class ProtocolRulesTests
    {
        [Fact]
        public void ServerMessageSplit_TakesBracketedFieldsAndCountsTrailingSlot()
        {
            int count = 0;

            // Fields are the text between '<' and '>'; the '|' separators add nothing. The five
            // fields plus an empty trailing slot give a count of 6.
            var fields = TcpClientThreadClass.serverMessage_Split("<LOGON><user><secret>|<QUERY><ALL DOORS>|", ref count);

            Assert.Equal(new[] { "LOGON", "user", "secret", "QUERY", "ALL DOORS", "" }, fields.Take(6));
            Assert.Equal(6, count);

            // "<x><><y>" counts x, the empty field, y and the trailing slot, which gives 4.
            TcpClientThreadClass.serverMessage_Split("<x><><y>", ref count);
            Assert.Equal(4, count);
        }

        [Fact]
        public void ServerMessageSplit_JoinsFieldsPastTheThirtiethIntoTheLast()
        {
            int count = 0;
            // Builds 32 fields, "<f0>" to "<f31>", two more than the 30 the splitter keeps.
            var message = string.Concat(Enumerable.Range(0, 32).Select(i => "<f" + i + ">"));

            var fields = TcpClientThreadClass.serverMessage_Split(message, ref count);

            // The count stops at 30: fields f29, f30 and f31 are joined with spaces into the last
            // slot.
            Assert.Equal(30, count);
            Assert.Equal("f28", fields[28]);
            Assert.Equal("f29 f30 f31", fields[29]);
        }

        [Fact]
        public void LockedToNormal_MapsLockedInAnyCaseOnly()
        {
            // Lower-case "locked" still maps to NORMAL; any other value comes back as it was.
            Assert.Equal("NORMAL", FrmMain.LockedToNormal("locked"));
            Assert.Equal("UNLOCKED", FrmMain.LockedToNormal("UNLOCKED"));
        }

        [Fact]
        public void StatusLineQueue_KeepsFortyNineLinesMarksTheLastAndDropsWhenFull()
        {
            lock (FrmMain.UpdtStatLineAyLock)
            {
                // Adding at slot 0 with the last read at the final slot is the empty state, so
                // GetIndexCell returns -1.
                FrmMain.UpdtStatLineAyAddAt = 0;
                FrmMain.UpdtStatLineAyLastReadAt = FrmMain.UpdtStatLineAy.Length - 1;
                Assert.Equal(-1, FrmMain.GetIndexCell());

                for (int i = 1; i <= 50; i++)
                {
                    FrmMain.UpdtStatLineAyAdd(2, System.DateTime.Now, "line " + i);
                }

                var read = new System.Collections.Generic.List<string>();
                // GetIndexCell hands out the next unread slot and returns -1 once it has caught up
                // with the add position.
                for (int i = FrmMain.GetIndexCell(); i >= 0; i = FrmMain.GetIndexCell())
                {
                    read.Add(FrmMain.UpdtStatLineAy[i].Message);
                }

                Assert.Equal(49, read.Count);
                Assert.Equal("line 1", read[0]);
                Assert.Equal("[LogQueIsFULL] line 49", read[48]);

                // Once read, the queue takes lines again and wraps past its last slot.
                FrmMain.UpdtStatLineAyAdd(2, System.DateTime.Now, "after");
                FrmMain.UpdtStatLineAyAdd(2, System.DateTime.Now, "wrapped");
                // Both lines added after the read come back in order, and then the queue reads
                // empty again.
                Assert.Equal("after", FrmMain.UpdtStatLineAy[FrmMain.GetIndexCell()].Message);
                Assert.Equal("wrapped", FrmMain.UpdtStatLineAy[FrmMain.GetIndexCell()].Message);
                Assert.Equal(-1, FrmMain.GetIndexCell());
            }
        }
    }
}
