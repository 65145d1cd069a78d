/*
 * Drives the shared main window through its Time-zone map, Config and Log tabs as a user would. It
 * then checks the grid rows, the stored settings, the static values the program reads, the Log box
 * and the files in the work folder. Every test in the App collection shares one window and one
 * settings store, so each test restores what it changes in a finally block. Dialogs opened by a
 * click are answered in the order they appear through ClickAndAnswer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Data;
using Newtonsoft.Json.Linq;
using PANRServ.PaSrvrConn;
using Xunit;

namespace PANRServ.Tests
{
    /// <summary>
    /// The Time-zone map, Config and Log tabs.
    /// </summary>
    [Collection("App")]
    public class ScreensTests
    {
        /// <summary>
        /// One form serves every test in the collection, so state left by one test is seen by the
        /// next.
        /// </summary>
        private readonly RunningApp _app;

        public ScreensTests(RunningApp app)
        {
            _app = app;
        }

        /// <summary>
        /// The program reads and writes its input and export files here, because the fixture sets
        /// this folder as its base directory.
        /// </summary>
        private string Work(string name) => Path.Combine(_app.WorkFolder, name);

        /// <summary>
        /// Reads the cell values of every row on the UI thread. Grid[0][5], for example, is the
        /// sixth column of the first row.
        /// </summary>
        private object[][] Grid => _app.OnUi(() => _app.Find<DataGridView>("dataGridViewTimezoneMap").Rows.Cast<DataGridViewRow>()
            .Select(row => row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value).ToArray()).ToArray());

        /// <summary>
        /// Init asks before it clears a grid that holds rows.
        /// </summary>
        private string[] ClearAnswer => Grid.Length > 0 ? new[] { "OK" } : new string[0];

        [Fact]
        public void TimezoneMap_InitAddOffsetsExportAndLoadTheExportForTheRelay()
        {
            // Saved so the finally block can put it back, because loading the export below
            // replaces the cache the relay reads.
            var table = TcpClientThreadClass.TimeZoneCache;
            try
            {
                // Two zones from the service; the CSV supplies their offsets, one of them with a
                // trailing space.
                File.WriteAllText(Work("timezone_json.txt"), "{\"Result\":[{\"id\":\"11\",\"label\":\"Eastern Time\"},{\"id\":\"12\",\"label\":\"Yukon Time\"}]}");
                File.WriteAllLines(Work("timezone.csv"), new[] { "zone,offset", "Eastern Time,-5 ", "Yukon Time,-9" });
                File.Delete(Work("tz-export.json"));
                _app.SetText("textBoxTZGrid_ExportJsonFilename", "tz-export.json");

                // Init builds one row per service zone; both offset columns start at 48 until
                // AddOffsets fills them.
                _app.ClickAndAnswer("buttonTZGrid_Init", ClearAnswer);
                Assert.Equal(new object[] { "11", "Eastern Time", "", "", "", "48", "48" }, Grid[0]);
                Assert.Equal(2, Grid.Length);

                _app.Click("buttonTZGrid_AddOffsets");
                // Offsets are matched to rows by label, and the trailing space of "-5 " is
                // dropped.
                Assert.Equal(new[] { "-5", "-9" }, Grid.Select(row => (string)row[5]));

                _app.Click("buttonTZGrid_ExportToJson");
                var exported = JObject.Parse(File.ReadAllText(Work("tz-export.json")));
                Assert.Equal("-9", (string)exported["Result"][1]["greenwichHourDiff"]);
                // A second export onto the existing file asks first; answering No leaves the file
                // and reports the cancel.
                _app.ClickAndAnswer("buttonTZGrid_ExportToJson", "No");
                Assert.Equal("Timezone Configuration Export canceled by user.", _app.Text("labelTZGrid_status"));

                // Loading asks twice. Afterwards a lookup in another case and with a trailing
                // space still finds Yukon's -9.
                _app.ClickAndAnswer("buttonTZGrid_wJsonExport", "OK", "Yes");
                Assert.Equal(-9, TcpClientThreadClass.GetTimezoneTabHours("yukon time ", 48));
                Assert.Equal("tz-export.json config load: SUCCESSFUL", _app.Text("labelTZGrid_status"));

                // With the system's zones: a label pairs with the first zone whose name begins with
                // its first word, and every zone left unpaired follows as a row of its own.
                File.WriteAllText(Work("timezone_json.txt"), "{\"Result\":[{\"id\":\"21\",\"label\":\"EST zone\"}]}");
                // Adds the system's time zones to the rows that Init builds.
                _app.OnUi(() => _app.Find<CheckBox>("checkBoxTZGrid_InclWindowsTZInfo").Checked = true);
                _app.ClickAndAnswer("buttonTZGrid_Init", ClearAnswer);
                var zones = TimeZoneInfo.GetSystemTimeZones();
                // The single label pairs with one zone and every other zone gets its own row, so
                // the row count equals the zone count.
                Assert.Equal(zones.Count, Grid.Length);
                Assert.Equal("EST", Grid[0][3]);
                // Column three holds the paired zone's position in the system list, padded to
                // three digits: index 7 shows as "007".
                Assert.Equal(zones.Select((zone, index) => (zone, index)).First(z => z.zone.StandardName.Split(' ')[0] == "EST").index.ToString("000"), Grid[0][2]);
            }
            finally
            {
                // Unchecked so later Init calls build rows from the service zones only.
                _app.OnUi(() => _app.Find<CheckBox>("checkBoxTZGrid_InclWindowsTZInfo").Checked = false);
                TcpClientThreadClass.TimeZoneCache = table;
            }
        }

        [Fact]
        public void TimezoneMap_MissingFilesAreShownAndNothingCrashes()
        {
            // Removing both inputs makes Init and AddOffsets each meet a missing file.
            File.Delete(Work("timezone_json.txt"));
            File.Delete(Work("timezone.csv"));

            _app.ClickAndAnswer("buttonTZGrid_Init", ClearAnswer);
            // Init reports the read failure on the status label instead of throwing.
            Assert.StartsWith("Read timezone_json.txt Exception: ", _app.Text("labelTZGrid_status"));

            // AddOffsets reports its failure in the Log tab instead.
            var log = _app.LogOf(() => _app.Click("buttonTZGrid_AddOffsets"));
            Assert.Contains("Exception: Could not find file", log);
        }

        [Fact]
        public void SaveSettings_StoresEveryFieldAndTheWindowForTheNextStart()
        {
            // Each pair is a control name and the value typed into it.
            var fields = new[] { ("textBoxOutputIPAddr", "localhost"), ("textBoxLockXSecondsAfterAdmit", "9"), ("textBoxSrvcLogDays", "45"), ("textBoxInputUser", "acm2") };
            // The current values are kept so the finally block can restore them and save again,
            // because saved settings outlast this test.
            var before = fields.Select(field => (field.Item1, _app.Text(field.Item1))).ToArray();
            try
            {
                foreach (var (name, value) in fields) _app.SetText(name, value);
                _app.OnUi(() => _app.Find<ComboBox>("comboBoxLogTStamp").SelectedIndex = 2);
                _app.Click("buttonSaveSettings");

                // Rereads the stored settings so LocalConfigDao sees what Save wrote, not values
                // still held in memory.
                PANRServ.Properties.Settings.Default.Reload();
                var saved = new LocalConfigDao().LocalConfig;
                Assert.Equal("localhost", saved.OutputIp);
                Assert.Equal("9", saved.LockXSecondsAfterAdmit);
                Assert.Equal("45", saved.SrvcLogDays);
                Assert.Equal("acm2", saved.InputUser);
                Assert.Equal("2", saved.LogTStamp);
                // A field left alone keeps its value, and the window's size and position are saved
                // as well.
                Assert.Equal(RunningApp.StandInUrl, saved.PaUrl);
                Assert.Equal(_app.OnUi(() => _app.Form.Width.ToString()), saved.AppWidth);
                Assert.Equal(_app.OnUi(() => _app.Form.Location.Y.ToString()), saved.AppY);
            }
            finally
            {
                foreach (var (name, value) in before) _app.SetText(name, value);
                _app.OnUi(() => _app.Find<ComboBox>("comboBoxLogTStamp").SelectedIndex = 1);
                _app.Click("buttonSaveSettings");
            }
        }

        [Fact]
        public void ConfigInputs_AreClampedWhenLeft()
        {
            // Each pair is the typed value and the value left after focus leaves. "500" is cut to
            // 120, and the static the program reads follows the box.
            foreach (var (typed, kept) in new[] { ("1", "2"), ("500", "120"), ("-4", "0"), ("5", "5") })
            {
                _app.SetText("textBoxLockXSecondsAfterAdmit", typed);
                _app.Raise("textBoxLockXSecondsAfterAdmit", "OnLeave");
                Assert.Equal(kept, _app.Text("textBoxLockXSecondsAfterAdmit"));
                Assert.Equal(int.Parse(kept), FrmMain.TbLockXSecondsAfterAdmit);
            }
            // Restores both the static and the box, because the clamped values would otherwise
            // carry into later tests.
            FrmMain.TbLockXSecondsAfterAdmit = 3;
            _app.SetText("textBoxLockXSecondsAfterAdmit", "3");

            // Log days: 0 is raised to 1, values above 36500 are cut, and text that is not a
            // number becomes 30.
            foreach (var (typed, kept) in new[] { ("0", "1"), ("99999", "36500"), ("many", "30"), ("30", "30") })
            {
                _app.SetText("textBoxSrvcLogDays", typed);
                _app.Raise("textBoxSrvcLogDays", "OnLeave");
                Assert.Equal(kept, _app.Text("textBoxSrvcLogDays"));
            }

            // Maximum log size: 0 becomes 1000, 99999 is cut to 32767, and text that is not a
            // number becomes 15000.
            foreach (var (typed, kept) in new[] { ("0", "1000"), ("99999", "32767"), ("lots", "15000"), ("15000", "15000") })
            {
                _app.SetText("comboBoxLogMaxBytes", typed);
                _app.Raise("comboBoxLogMaxBytes", "OnSelectedIndexChanged");
                Assert.Equal(kept, _app.Text("comboBoxLogMaxBytes"));
                Assert.Equal(int.Parse(kept), FrmMain.ComboBoxLogMaxBytesInt);
            }
        }

        [Fact]
        public void ConfigChecksAndBoxes_SetWhatTheProgramReads()
        {
            Assert.Equal('*', _app.OnUi(() => _app.Find<TextBox>("txtPureAccessPassword").PasswordChar));
            _app.OnUi(() => _app.Find<CheckBox>("checkBoxShowPAPass").Checked = true);
            // Checking the box clears the mask character so the password shows.
            Assert.Equal('\0', _app.OnUi(() => _app.Find<TextBox>("txtPureAccessPassword").PasswordChar));
            _app.OnUi(() => _app.Find<CheckBox>("checkBoxShowPAPass").Checked = false);
            _app.OnUi(() => _app.Find<CheckBox>("checkBoxShowBasicPass").Checked = true);
            Assert.Equal('\0', _app.OnUi(() => _app.Find<TextBox>("textBoxInputPass").PasswordChar));
            _app.OnUi(() => _app.Find<CheckBox>("checkBoxShowBasicPass").Checked = false);

            // Pairs each check box with the static value the program reads in its place.
            var flags = new (string box, Func<bool> flag)[]
            {
                ("checkBoxPureAccessUrlStripPort", () => FrmMain.CheckBoxPureAccessUrlStripPort),
                ("checkBoxOutputSysDate", () => FrmMain.CheckBoxOutputSysDate),
                ("checkBoxShowReqBaseURL", () => FrmMain.CheckBoxShowReqBaseUrl),
                ("checkBoxShowPADetail", () => FrmMain.CheckBoxShowPaDetailChecked),
                ("checkBoxWsExtraLog", () => FrmMain.ExtraLogChecked),
                ("checkBoxBasicInFaster", () => FrmMain.CheckBoxBasicInFasterBool),
            };
            foreach (var (box, flag) in flags)
            {
                // Each box is flipped and then flipped back, which checks both directions and
                // leaves the box as it was.
                var was = _app.OnUi(() => _app.Find<CheckBox>(box).Checked);
                _app.OnUi(() => _app.Find<CheckBox>(box).Checked = !was);
                Assert.Equal(!was, flag());
                _app.OnUi(() => _app.Find<CheckBox>(box).Checked = was);
                Assert.Equal(was, flag());
            }

            // A changed password asks for a restart and shows neither the old nor the new one.
            var password = _app.Text("txtPureAccessPassword");
            _app.SetText("txtPureAccessPassword", "typed-new-pass");
            // Posted rather than invoked because the restart message box blocks its call until it
            // is answered.
            var leave = _app.Form.BeginInvoke(new Action(() => _app.Raise("txtPureAccessPassword", "OnLeave")));
            Form dialog = null;
            Assert.True(RunningApp.WaitFor(() => (dialog = _app.OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != _app.Form && f.Visible))) != null, 10));
            // The message text sits in a private field of the dialog, not in any control, so it is
            // read by reflection.
            var shown = _app.OnUi(() => (string)dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
            _app.OnUi(() => dialog.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "OK").PerformClick());
            Assert.True(leave.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)));
            _app.SetText("txtPureAccessPassword", password);
            Assert.Contains("Please restart this application", shown);
            Assert.DoesNotContain(password, shown);
            Assert.DoesNotContain("typed-new-pass", shown);

            // The websocket address follows the service URL typed after the start, with or without its port.
            var url = _app.Text("pureAccessUrlText");
            try
            {
                // With the port kept, https becomes wss and the secure websocket path is appended.
                _app.SetText("pureAccessUrlText", "https://service.example:9443");
                _app.Raise("pureAccessUrlText", "OnLeave");
                Assert.Equal("wss://service.example:9443/websocket/secure", TcpClientThreadClass.WebsocketsUrl);
                // With stripping on, the port is dropped from the websocket address.
                _app.OnUi(() => _app.Find<CheckBox>("checkBoxPureAccessUrlStripPort").Checked = true);
                _app.SetText("pureAccessUrlText", "https://service.example:8443");
                _app.Raise("pureAccessUrlText", "OnLeave");
                Assert.Equal("wss://service.example/websocket/secure", TcpClientThreadClass.WebsocketsUrl);
            }
            finally
            {
                // Leaving the restored URL rebuilds the websocket address from it.
                _app.OnUi(() => _app.Find<CheckBox>("checkBoxPureAccessUrlStripPort").Checked = false);
                _app.SetText("pureAccessUrlText", url);
                _app.Raise("pureAccessUrlText", "OnLeave");
            }
        }

        [Fact]
        public void LogTab_LevelAndStampShapeTheNextLinesAndPurgeDropsTheSliderShare()
        {
            try
            {
                // Level 1 hides level-2 lines. Stamp choice 0 adds no prefix, so the shown line
                // starts bare.
                _app.OnUi(() => _app.Find<ComboBox>("comboBxLogCtrl").SelectedIndex = 1);
                _app.OnUi(() => _app.Find<ComboBox>("comboBoxLogTStamp").SelectedIndex = 0);
                var log = _app.LogOf(() => _app.OnUi(() =>
                {
                    _app.Form.UpdateStatLine(2, "hidden at level 1");
                    _app.Form.UpdateStatLine(1, "shown at level 1");
                }));
                Assert.DoesNotContain("hidden at level 1", log);
                Assert.Matches("(^|\n)shown at level 1\r?\n", log);

                // Stamp choice 3 prefixes each line with the date as MM/dd/yy and a colon.
                _app.OnUi(() => _app.Find<ComboBox>("comboBoxLogTStamp").SelectedIndex = 3);
                log = _app.LogOf(() => _app.OnUi(() => _app.Form.UpdateStatLine(1, "dated")));
                Assert.Contains(DateTime.Now.ToString("MM/dd/yy") + ": dated", log);

                var length = _app.LogText.Length;
                // At 75 the purge drops that share of the text, leaving about a quarter: 40000
                // characters leave about 10000, give or take 300.
                _app.OnUi(() => _app.Find<TrackBar>("trackBarPurgeLog").Value = 75);
                _app.Click("buttonPurgeLog");
                Assert.InRange(_app.LogText.Length, length / 4 - 300, length / 4 + 300);
            }
            finally
            {
                // Puts back the level and stamp choices the other tests expect.
                _app.OnUi(() => _app.Find<ComboBox>("comboBxLogCtrl").SelectedIndex = 5);
                _app.OnUi(() => _app.Find<ComboBox>("comboBoxLogTStamp").SelectedIndex = 1);
            }
        }

        [Fact]
        public void LogToFile_WritesTheDatedFileRemovesOldOnesAndViewLogOpensIt()
        {
            // Today's name comes from the same helper the program uses, so the dates cannot
            // differ.
            var today = Work(MXPBridgeSrvc.RemoveOldLogFiles.AddTimeStampToFileName("PANRServ.log"));
            var old = Work($"PANRServ-{DateTime.Today.AddDays(-11):yyyy-MM-dd}.log");
            File.WriteAllText(old, "old");
            // Cleared so the next write opens today's file and runs the removal of old files.
            MXPBridgeSrvc.RemoveOldLogFiles.CurrentLogFileName = "";
            var notepad = Path.Combine(_app.WorkFolder, "bin");
            Directory.CreateDirectory(notepad);
            // A script named Notepad.exe, placed first on PATH, records the path it is opened
            // with.
            File.WriteAllText(Path.Combine(notepad, "Notepad.exe"), "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/opened.txt\"\n");
            Environment.SetEnvironmentVariable("PATH", notepad + ":" + Environment.GetEnvironmentVariable("PATH"));
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(notepad, "Notepad.exe")).WaitForExit();
            try
            {
                // Ten log days make the eleven-day-old file due for removal.
                _app.SetText("textBoxSrvcLogDays", "10");
                _app.OnUi(() => _app.Find<CheckBox>("checkBoxLogToFile").Checked = true);
                // A single status line written with file logging on both fills today's file and
                // removes the old one.
                _app.OnUi(() => _app.Form.UpdateStatLine(1, "written to the file"));

                Assert.Contains("written to the file", File.ReadAllText(today));
                Assert.False(File.Exists(old));

                _app.Click("buttonViewLog");
                Assert.True(RunningApp.WaitFor(() => File.Exists(Path.Combine(notepad, "opened.txt")), 10));
                // Mono drops the backslash that the program puts between folder and file name.
                var opened = File.ReadAllText(Path.Combine(notepad, "opened.txt")).Trim();
                Assert.StartsWith(_app.WorkFolder, opened);
                Assert.EndsWith(Path.GetFileName(today), opened);
            }
            finally
            {
                _app.OnUi(() => _app.Find<CheckBox>("checkBoxLogToFile").Checked = false);
                _app.SetText("textBoxSrvcLogDays", "30");
            }
        }

        [Fact]
        public void LogUtil_WritesToTheFileLogger()
        {
            // Goes through log4net as the fixture configured it from the program's own
            // configuration file.
            Melravia.PureAccess.ADPod.Common.LogUtil.Error("marker for the file logger");

            // Opened with ReadWrite sharing because the appender may still hold the file open.
            using (var file = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PANRServ-log4net.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Assert.Contains("ERROR FileLogger - marker for the file logger", new StreamReader(file).ReadToEnd());
            }
        }
    }
}
