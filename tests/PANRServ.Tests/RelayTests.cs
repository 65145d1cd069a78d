/*
 * Checks that service events become lines on the output port. Publish sends a named event with a
 * JSON-like payload and returns a number: the tests expect 1 while the relay is listening and 0
 * once it has stopped. Output collects the lines that reach the port, and WaitForLine(seconds,
 * text) waits up to that long for a line containing the text, or returns null. The constructor
 * clears Output. Dispose puts back the admit lock seconds and the disregard choice, which some
 * tests change. Expected times are built with the program's own DateAndTime formatter.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PANRServ.PaSrvrConn;
using Xunit;

namespace PANRServ.Tests
{
    /// <summary>
    /// The service's events, published by the stand-in, relayed as lines to the output port.
    /// </summary>
    [Collection("App")]
    public class RelayTests : IDisposable
    {
        private readonly RunningApp _app;

        public RelayTests(RunningApp app)
        {
            _app = app;
            // Clearing here keeps lines from an earlier test from satisfying this test's
            // WaitForLine calls.
            _app.Output.Clear();
        }

        public void Dispose()
        {
            // These are the static lock seconds and the disregard index that the other tests
            // expect to find.
            FrmMain.TbLockXSecondsAfterAdmit = 3;
            _app.OnUi(() => _app.Find<ComboBox>("comboBoxDisregardMsg").SelectedIndex = 3);
        }

        /// <summary>
        /// Uses the program's own stamp format, so expected lines differ from real ones only in the
        /// time.
        /// </summary>
        private static string Stamp(DateTime time) => TcpClientThreadClass.DateAndTime(time);

        /// <summary>
        /// Every activity is for user 101 and must be delivered to exactly one listener.
        /// </summary>
        private void Activity(string eventType, long door, string time, string timezone, string credential = "") =>
            Assert.Equal(1, _app.Publish("access-points-activity", new
            {
                AccessPointId = door, EventType = eventType, UserId = 101, CredentialValue = credential,
                DisplayName = "Ann Archer", CTime = time, TimezoneId = timezone
            }));

        private void Disregard(int choice) => _app.OnUi(() => _app.Find<ComboBox>("comboBoxDisregardMsg").SelectedIndex = choice);

        [Fact]
        public void Admit_CarriesCredentialNameUserAndPhotoThenTheDoorIsRelockedAfterTheLockSeconds()
        {
            FrmMain.TbLockXSecondsAfterAdmit = 6;
            // 15:00 UTC on a December day in Eastern time is 10:00, five hours earlier, which is
            // the stamp expected on the ADMIT line.
            Activity("Admit", 1, "2026-12-10T15:00:00Z", "Eastern Time |America/New_York", "12345");

            var admitted = _app.Output.WaitForLine(20, "<ADMIT>");
            Assert.Equal(Stamp(new DateTime(2026, 12, 10, 10, 0, 0)) + "<ADMIT><Front Door><12345><Ann Archer><101><101.jpg>", admitted);
            // With 6 lock seconds, a relock line for the same door follows the ADMIT; the index
            // check below proves it came later.
            var relocked = _app.Output.WaitForLine(20, "<><Front Door><>");
            Assert.True(Array.IndexOf(_app.Output.Lines, relocked) > Array.IndexOf(_app.Output.Lines, admitted));

            // At 0 lock seconds no relock line is sent, which the checks below show for Back Door.
            FrmMain.TbLockXSecondsAfterAdmit = 0;
            _app.Output.Clear();
            Activity("Admit", 2, "2026-12-10T15:00:00Z", "Eastern Time |America/New_York");
            // The absence of a line is only meaningful once every earlier event is known to be
            // handled.
            WaitForAllEarlierEvents();
            Assert.NotNull(_app.Output.WaitForLine(0, "<ADMIT><Back Door>"));
            // A wait of 0 checks the lines already received without waiting for more.
            Assert.Null(_app.Output.WaitForLine(0, "<><Back Door><>"));
        }

        [Fact]
        public void Activity_MapsEventTypesAndMovesTheTimeByTheZoneTableAndDaylightSaving()
        {
            // In December, Pacific time is UTC-8, so 15:00 UTC gives 07:00; Central time, UTC-6,
            // gives 09:00 on the LOCKDOWN line.
            Activity("Unlock", 1, "2026-12-10T15:00:00Z", "Pacific Time |America/Los_Angeles");
            Activity("Lockdown", 1, "2026-12-10T15:00:00Z", "Central Time |America/Chicago");
            Activity("NormalReset", 1, "2026-12-10T15:00:00Z", "Central Time |America/Chicago");
            // NormalReset, DeclineNoBadge and Doorbell become NORMAL RESET, REJECT and DOORBELL.
            Activity("DeclineNoBadge", 1, "2026-12-10T15:00:00Z", "Central Time |America/Chicago");
            Activity("Doorbell", 1, "2026-12-10T15:00:00Z", "Central Time |America/Chicago");
            // Not in the table: this computer's standard offset is added. EST is a system zone, in daylight saving in July.
            Activity("Unlock", 2, "2026-07-10T15:00:00Z", "Martian Time |Mars/Olympus");
            // For a zone named EST in July, the expected stamp is 16:00 plus this computer's
            // standard offset.
            Activity("Unlock", 4, "2026-07-10T15:00:00Z", "EST |America/New_York");

            Assert.Equal(Stamp(new DateTime(2026, 12, 10, 7, 0, 0)) + "<UNLOCKED><Front Door><101>", _app.Output.WaitForLine(30, "<UNLOCKED><Front Door>"));
            Assert.Equal(Stamp(new DateTime(2026, 12, 10, 9, 0, 0)) + "<LOCKDOWN><Front Door><101>", _app.Output.WaitForLine(30, "<LOCKDOWN>"));
            Assert.NotNull(_app.Output.WaitForLine(30, "<NORMAL RESET><Front Door><101>"));
            Assert.NotNull(_app.Output.WaitForLine(30, "<REJECT><Front Door><101>"));
            Assert.NotNull(_app.Output.WaitForLine(30, "<DOORBELL><Front Door><101>"));
            // BaseUtcOffset ignores daylight saving, so the expected stamps don't depend on the
            // season on this computer.
            var standard = TimeZoneInfo.Local.BaseUtcOffset;
            Assert.Equal(Stamp(new DateTime(2026, 7, 10, 15, 0, 0).Add(standard)) + "<UNLOCKED><Back Door><101>", _app.Output.WaitForLine(30, "<Back Door>"));
            Assert.Equal(Stamp(new DateTime(2026, 7, 10, 16, 0, 0).Add(standard)) + "<UNLOCKED><Server Room><101>", _app.Output.WaitForLine(30, "<Server Room>"));
        }

        [Fact]
        public void Alert_MapsAlarmNamesAndRexQueuesANormalReset()
        {
            // Five alarm names, each published once, all for door 2.
            foreach (var alarm in new[] { "TAMPER", "AUXALARM", "CREDENTIALREJECTED", "UNAUTHORIZEDOPEN", "REXALARM" })
            {
                Assert.Equal(1, _app.Publish("access-points-alert", new { AccessPointId = 2, Type = new { Name = alarm }, CTime = DateTime.UtcNow }));
            }

            // AUXALARM, CREDENTIALREJECTED and UNAUTHORIZEDOPEN become the shorter or spaced names
            // in these lines.
            foreach (var line in new[] { "<TAMPER><Back Door>", "<AUX><Back Door>", "<CREDENTIAL REJECTED><Back Door>", "<UNAUTHORIZED OPEN><Back Door>", "<REX><Back Door>" })
            {
                Assert.NotNull(_app.Output.WaitForLine(30, line));
            }
            // A REX alarm is followed by a NORMAL RESET line for the same door carrying <7>.
            Assert.NotNull(_app.Output.WaitForLine(10, "<NORMAL RESET><Back Door><7>"));
        }

        [Fact]
        public void LockStatusAndConnected_AreSentUnlessTheDisregardChoiceBlocksThem()
        {
            // Choice 0 sends both extra lines, 1 only the connected line, 2 only the open status
            // line, and 3 neither. The DOORSTATUS line is sent under every choice.
            foreach (var choice in new[] { 0, 1, 2, 3 })
            {
                Disregard(choice);
                _app.Output.Clear();
                _app.Publish("access-points-lock-status", new { AccessPointId = 3, LockStatus = "LOCKED", OpenStatus = "UNKNOWN" });
                _app.Publish("access-points-connected", new { AccessPointId = 4, IsConnected = false });
                // Both events must be handled before the absence of a line can be asserted.
                WaitForAllEarlierEvents();

                // The door status line for door 3 carries the open status before the lock status,
                // and area doorarea:3.
                Assert.EndsWith("<DOORSTATUS><Lab Lock><UNKNOWN><LOCKED><AREA><doorarea:3>", _app.Output.WaitForLine(0, "<DOORSTATUS>"));
                var openStatus = _app.Output.WaitForLine(0, "<OPENSTATUS>");
                var connected = _app.Output.WaitForLine(0, "<onConnectedStatus>");
                Assert.Equal(choice == 0 || choice == 2, openStatus != null);
                Assert.Equal(choice == 0 || choice == 1, connected != null);
                if (choice == 0)
                {
                    Assert.EndsWith("<UNKNOWN><3><42><OPENSTATUS>", openStatus);
                    Assert.EndsWith("<onConnectedStatus><Server Room><False><42>", connected);
                }
            }
        }

        /// <summary>
        /// Events are relayed one at a time in the order they came: once an alert published now
        /// arrives, every earlier event has been handled.
        /// </summary>
        private void WaitForAllEarlierEvents()
        {
            // Front Door's TAMPER works as a marker, because events are relayed in the order they
            // were published.
            _app.Publish("access-points-alert", new { AccessPointId = 1, Type = new { Name = "TAMPER" }, CTime = DateTime.UtcNow });
            Assert.NotNull(_app.Output.WaitForLine(40, "<TAMPER><Front Door>"));
        }

        [Fact]
        public void DoorCommand_FromTheTestServiceTabComesBackAsRelayedEvents()
        {
            try
            {
                // Presses the unlock button with door id 2 as the answer; the command reaches the
                // service and returns as relayed events.
                _app.ClickAndAnswer("buttonTestUnlock", "2");

                Assert.NotNull(_app.Output.WaitForLine(30, "<UNLOCKED><Back Door><7>"));
                Assert.NotNull(_app.Output.WaitForLine(30, "<DOORSTATUS><Back Door><CLOSED><UNLOCKED>"));
            }
            finally
            {
                // Puts Back Door back to normal even when an assertion fails, so later tests see
                // its usual status.
                _app.ClickAndAnswer("buttonTestSetnormal", "2");
            }
        }

        [Fact]
        public void OutputPortDown_IsShownOnTheLogAndTheNextEventAfterItReturnsArrives()
        {
            Activity("Unlock", 1, "2026-12-10T15:00:00Z", "Eastern Time |America/New_York");
            Assert.NotNull(_app.Output.WaitForLine(30, "<UNLOCKED><Front Door>"));

            // With the output listener stopped, relayed lines can't be delivered.
            _app.Output.Stop();
            try
            {
                // Keeps publishing, allowing 5 s each try and 40 s in all, until the log shows the
                // failed connect.
                Assert.True(RunningApp.WaitFor(() =>
                {
                    Activity("Unlock", 1, "2026-12-10T15:00:00Z", "Eastern Time |America/New_York");
                    return RunningApp.WaitFor(() => _app.LogText.Contains("Connect(to IM-ACX) FAILED"), 5);
                }, 40));
            }
            finally
            {
                _app.Output.Start();
            }
            // After restarting the listener, the next event must arrive on its own without further
            // steps.
            _app.Output.Clear();
            Activity("Lockdown", 2, "2026-12-10T15:00:00Z", "Eastern Time |America/New_York");
            Assert.NotNull(_app.Output.WaitForLine(30, "<LOCKDOWN><Back Door>"));
        }

        [Fact]
        public void StopAndStart_EndAndResumeTheRelayWhichKeepsAHeartbeat()
        {
            // Stopping the relay changes the button's text to START.
            _app.Click("buttonWsStartStop");
            Assert.Equal("START", _app.Text("buttonWsStartStop"));
            Assert.True(RunningApp.WaitFor(() => _app.LogText.Contains("WEBSOCKET STOPPED: (by user)."), 10));
            // START only once the closed websocket has been handled, or it would reconnect it.
            Assert.True(RunningApp.WaitFor(() =>
            {
                // The close must be logged after the last WEBSOCKET STOPPED line, not after one
                // from an earlier stop.
                var log = _app.LogText;
                return log.IndexOf(">>> ws.OnClose.Code", log.LastIndexOf("WEBSOCKET STOPPED", StringComparison.Ordinal), StringComparison.Ordinal) > 0;
            }, 20));
            // A further second's pause lets the close settle before the button is pressed again.
            Thread.Sleep(1000);
            // Once stopped, published events reach no listener, so Publish returns 0.
            Assert.True(RunningApp.WaitFor(() => _app.Publish("access-points-connected", new { AccessPointId = 4 }) == 0, 10));

            _app.Click("buttonWsStartStop");
            Assert.Equal("STOP", _app.Text("buttonWsStartStop"));
            // After START, events are delivered again, and the log then shows a heartbeat ping
            // after the restart.
            Assert.True(RunningApp.WaitFor(() => _app.Publish("access-points-connected", new { AccessPointId = 4 }) == 1, 30));
            Assert.True(RunningApp.WaitFor(() =>
            {
                var log = _app.LogText;
                var restarted = log.LastIndexOf("StartGettingMessages(BEGIN)", StringComparison.Ordinal);
                return restarted >= 0 && log.IndexOf("(heartbeat), (ws.Ping()=True).", restarted, StringComparison.Ordinal) > 0;
            }, 25));

            Activity("Unlock", 1, "2026-12-10T15:00:00Z", "Eastern Time |America/New_York");
            // Relaying works again end to end after the restart.
            Assert.NotNull(_app.Output.WaitForLine(30, "<UNLOCKED><Front Door>"));
        }

        [Fact]
        public void TestAlarmsTab_FillsDoorsSendsTheChosenAlarmAndALockdown()
        {
            _app.Click("buttonTestAlarmsFillComboBox");
            // The combo box is filled with the door names in the order Front Door, Back Door, Lab
            // Lock and Server Room.
            var doors = _app.OnUi(() => _app.Find<ComboBox>("comboBoxTestAlarmsDoors").Items.Cast<string>().ToArray());
            Assert.Equal(new[] { "Front Door", "Back Door", "Lab Lock", "Server Room" }, doors);

            _app.OnUi(() =>
            {
                // REX on Back Door, like a published REX alert, also produces a NORMAL RESET line
                // carrying <7>.
                _app.Find<ComboBox>("comboBoxTestAlarmsAlarms").SelectedItem = "REX";
                _app.Find<ComboBox>("comboBoxTestAlarmsDoors").Text = "Back Door";
            });
            _app.Click("buttonTestAlarmsSendMsg");
            Assert.NotNull(_app.Output.WaitForLine(10, "<REX><Back Door>"));
            Assert.NotNull(_app.Output.WaitForLine(10, "<NORMAL RESET><Back Door><7>"));

            // With the door box empty, the lockdown line carries <DOOR ONE> as the door name.
            _app.OnUi(() => _app.Find<ComboBox>("comboBoxTestAlarmsDoors").Text = "");
            _app.Click("buttonSendLockDn");
            Assert.NotNull(_app.Output.WaitForLine(10, "<LOCKDOWN><DOOR ONE><7>"));
        }
    }
}
