/*
 * Drives the basic input port end to end through the shared RunningApp fixture. Each request is a
 * LOGON record followed by one command. Ask returns the replies, and AskUnanswered expects an
 * empty reply. The assertions then read the reply text, the log, image files in the fixture's
 * image folder, or a door's status. The fixture and the program's statics are shared by the "App"
 * collection, so any test that changes a password box or the static image path puts it back in a
 * finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melravia.PureAccess.ADPod.Core;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Xunit;
using static PANRServ.Tests.RunningApp;

namespace PANRServ.Tests
{
    /// <summary>
    /// The local system's requests on the basic input port, answered from the stand-in service.
    /// </summary>
    [Collection("App")]
    public class BasicInputTests
    {
        private readonly RunningApp _app;

        public BasicInputTests(RunningApp app)
        {
            _app = app;
        }

        [Fact]
        public void WrongOrShortPassword_IsRefusedAndNothingIsSentBack()
        {
            // The first attempt logs on with a password other than the configured one, so the
            // reply must be empty and only the log tells why.
            var log = _app.LogOf(() => Assert.Equal("", _app.AskUnanswered($"<LOGON><{InputUser}><wrong-pass>|<QUERY><ALL DOORS>|")));
            Assert.Contains("Received Basic Input with Invalid Password.", log);

            // Setting the configured password to three characters trips the length rule, so even a
            // logon that matches it exactly is refused.
            _app.SetText("textBoxInputPass", "abc");
            try
            {
                log = _app.LogOf(() => Assert.Equal("", _app.AskUnanswered($"<LOGON><{InputUser}><abc>|<QUERY><ALL DOORS>|")));
                Assert.Contains("User Error: Basic password must be longer than 4 characters.", log);
            }
            finally
            {
                // Restored even when an assertion fails, because every later test logs on with
                // InputPass.
                _app.SetText("textBoxInputPass", InputPass);
            }
        }

        [Fact]
        public void AllDoors_ListsTheDoorsKeptAfterFilteringWithLockedSentAsNormal()
        {
            // Single checks that one request produced exactly one reply, which holds the whole
            // list.
            var answer = _app.Ask(Logon("<QUERY><ALL DOORS>|")).Single();

            // The door whose status comes back locked is sent as NORMAL, while UNLOCKED on the
            // next line passes through unchanged.
            Assert.Contains("<DOORSTATUS><Front Door><CLOSED><NORMAL><AREA><COMMON>|", answer);
            Assert.Contains("<DOORSTATUS><Server Room><CLOSED><UNLOCKED><AREA><COMMON>|", answer);
            // Gate Reader is one of the doors dropped by the filtering, so it must not appear
            // under any field.
            Assert.DoesNotContain("Gate Reader", answer);
            // Splitting on the record separator '|' and counting DOORSTATUS records gives exactly
            // the four kept doors.
            Assert.Equal(4, answer.Split('|').Count(record => record.Contains("<DOORSTATUS>")));
            Assert.EndsWith("<END DOORSTATUS>|<ACK>|", answer);
        }

        [Fact]
        public void DoorByName_AnswersForAKnownAndAnUnknownName()
        {
            var answers = _app.Ask(Logon("<QUERY><DOORS><Back Door>|"), Logon("<QUERY><DOORS><Nowhere>|"));

            Assert.Contains("<DOORSTATUS><Back Door><CLOSED><NORMAL><AREA><COMMON>|", answers[0]);
            // An unknown name still gets a full DOORSTATUS record, with null in the name and both
            // status fields.
            Assert.Contains("<DOORSTATUS><null><null><null><AREA><COMMON>|", answers[1]);
        }

        [Fact]
        public void UserRequests_AnswerAllUsersOneUserAndUnknownUser()
        {
            var answers = _app.Ask(Logon("<QUERY><ALL IDFILE>|"), Logon("<QUERY><IDFILE><101>|"), Logon("<QUERY><IDFILE><999>|"));

            // Each ALL IDFILE record's last bracketed field is its id: for "...<7>",
            // Split('<').Last() gives "7>" and TrimEnd gives "7".
            Assert.Equal(new[] { "7", "101", "102", "103" },
                answers[0].Split('|').Where(r => r.Contains("<ALL IDFILE>")).Select(r => r.Split('<').Last().TrimEnd('>')));
            Assert.Contains("<IDFILE><Archer><Ann><B><101><?><", answers[1]);
            // An unknown id is answered by the bare "<?>|" record, with no closing END or ACK.
            Assert.Equal("<?>|", answers[2]);
        }

        [Fact]
        public void UsersWithImage_SavesPhotosOnlyForUsersWithoutOne()
        {
            // User 101 gets a file whose text is not a photo, so overwriting it would show; 102's
            // file is removed so a fresh save can be seen.
            var kept = Path.Combine(_app.ImageFolder, "101.jpg");
            File.WriteAllText(kept, "already here");
            File.Delete(Path.Combine(_app.ImageFolder, "102.jpg"));

            var answer = _app.Ask(Logon("<QUERY><ALL USERWITHIMAGE>|")).Single();

            Assert.Contains("<ALL USERWITHIMAGE><Baker><Bob><><102><102.jpg>|", answer);
            // Users who already have an image file are left out of the reply entirely.
            Assert.DoesNotContain("<101>", answer);
            Assert.Equal("already here", File.ReadAllText(kept));
            // 0xFF 0xD8 is the JPEG start-of-image marker, which shows real photo bytes were
            // written for 102.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(_app.ImageFolder, "102.jpg")).Take(2));
            // User 103 is still listed with a file name on the next assertion, yet no file is
            // written for it.
            Assert.False(File.Exists(Path.Combine(_app.ImageFolder, "103.jpg")));
            Assert.Contains("<ALL USERWITHIMAGE><Cole><><><103><103.jpg>|", answer);
            Assert.EndsWith("<END ALL USERWITHIMAGE>|<ACK>|", answer);
        }

        [Fact]
        public void UsersAndImages_AreFetchedForTheGivenIdsOnly()
        {
            // Calls the facade directly rather than through the port, to check that only the
            // requested ids 102 and 103 come back.
            var users = new Creator().Create<IPureAccessFacade>().GetUsersAndImages(new List<long> { 102, 103 });

            Assert.Equal(new long[] { 102, 103 }, users.Select(user => user.Id));
        }

        [Fact]
        public void OneUsersImage_IsSavedOnceAndAMissingFolderAnswersNothing()
        {
            // Deleting 7.jpg first lets the assertion below show that the request itself saved the
            // file.
            File.Delete(Path.Combine(_app.ImageFolder, "7.jpg"));

            var answers = _app.Ask(Logon("<QUERY><IDFILE IMAGES><7>|"), Logon("<QUERY><IDFILE IMAGES><999>|"));

            Assert.Contains("<IDFILE IMAGES><7><7.jpg><", answers[0]);
            Assert.True(File.Exists(Path.Combine(_app.ImageFolder, "7.jpg")));
            // An unknown id answers with an empty file name field rather than no record.
            Assert.Contains("<IDFILE IMAGES><999><><", answers[1]);

            // Pointing the static path at a folder that doesn't exist makes the same request
            // answer nothing and log the path error.
            PaBasic.ThBasicInput.InputImgPath = Path.Combine(_app.ImageFolder, "missing");
            try
            {
                var log = _app.LogOf(() => Assert.Equal("", _app.AskUnanswered(Logon("<QUERY><IDFILE IMAGES><7>|"))));
                Assert.Contains("IMAGE PATH DOES NOT EXIST", log);
            }
            finally
            {
                PaBasic.ThBasicInput.InputImgPath = _app.ImageFolder;
            }
        }

        [Fact]
        public void DoorCommands_ReachTheServiceAndAreAcknowledged()
        {
            var answers = _app.Ask(Logon("<UNLOCK><Lab Lock>|"));
            Assert.Equal("<ACK>|", answers[0]);
            // Door id 3 is the Lab Lock named in the request; DoorStatus reads its lock status by
            // default.
            Assert.Equal("UNLOCKED", _app.DoorStatus(3));

            // LOCKDOWN then RESETNORMAL, sent together, leave the door's status at LOCKED.
            answers = _app.Ask(Logon("<LOCKDOWN><Lab Lock>|"), Logon("<RESETNORMAL><Lab Lock>|"));
            Assert.Equal(new[] { "<ACK>|", "<ACK>|" }, answers);
            Assert.Equal("LOCKED", _app.DoorStatus(3));

            Assert.Equal("<ACK>|", _app.Ask(Logon("<ADMIT><Lab Lock>|")).Single());
            // ADMIT changes the open status rather than the lock status, so the second argument
            // picks the OpenStatus field.
            Assert.Equal("OPEN", _app.DoorStatus(3, "OpenStatus"));
        }

        [Fact]
        public void AnythingElse_IsLoggedAsUnhandled()
        {
            var log = _app.LogOf(() => Assert.Equal("", _app.AskUnanswered(Logon("<QUERY><NOTHING>|"))));

            // The logged request shows the password as *** in place of the one sent.
            Assert.Contains("UNHANDLED Basic Input: <LOGON><acm><***>|<QUERY><NOTHING>|", log);
        }

        [Fact]
        public void TwoClientsAtOnce_AreBothAnswered()
        {
            // The two requests run on separate tasks at once, and each must still get its own
            // complete reply.
            var first = Task.Run(() => _app.Ask(Logon("<QUERY><ALL IDFILE>|")).Single());
            var second = Task.Run(() => _app.Ask(Logon("<QUERY><IDFILE><102>|")).Single());

            Assert.EndsWith("<END IDFILE>|<ACK>|", first.Result);
            Assert.Contains("<IDFILE><Baker><Bob><X><102>", second.Result);
        }
    }
}
