/*
 * Checks the dated log-file helper in two ways: the name it gives today's log, and that writing
 * entries appends them to that file while deleting only correctly dated files that are older than
 * the day limit.
 */
using System;
using System.IO;
using MXPBridgeSrvc;
using Xunit;

namespace PANRServ.Tests
{
    public class RemoveOldLogFilesTests
    {
        /// <summary>
        /// Builds a dated name the way the helper is expected to: base name, a dash, then the day
        /// as year-month-day.
        /// </summary>
        private static string Dated(DateTime day) => $"PANRServ-{day:yyyy-MM-dd}.log";

        [Fact]
        public void AddTimeStampToFileName_PutsTodaysDateBeforeTheExtension()
        {
            Assert.Equal(Dated(DateTime.Now), RemoveOldLogFiles.AddTimeStampToFileName("PANRServ.log"));
            // A name without an extension is expected to come back under the mxpb prefix with .log
            // added, not under its own name.
            Assert.Equal($"mxpb-{DateTime.Now:yyyy-MM-dd}.log", RemoveOldLogFiles.AddTimeStampToFileName("noextension"));
        }

        [Fact]
        public void AppTechLogfile_WritesTodaysFileAndRemovesDatedFilesOlderThanTheLogDays()
        {
            // A fresh folder for each run, so files left over from earlier runs cannot change what
            // gets deleted.
            var dir = Path.Combine(Path.GetTempPath(), "panrserv-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var today = DateTime.Today;
            // Thirty-one days back is past the thirty-day limit, so this file must go; thirty days
            // back is exactly on the limit and must stay.
            File.WriteAllText(Path.Combine(dir, Dated(today.AddDays(-31))), "old");
            File.WriteAllText(Path.Combine(dir, Dated(today.AddDays(-30))), "kept");
            File.WriteAllText(Path.Combine(dir, "PANRServ-notes.log"), "other");
            // Has the same length as a dated name but holds no date, so it must survive the
            // removal.
            File.WriteAllText(Path.Combine(dir, "PANRServ-notes-0001.log"), "other, with a dated name's length");
            // Cleared so the first write below opens today's file afresh.
            RemoveOldLogFiles.CurrentLogFileName = "";

            Assert.True(RemoveOldLogFiles.AppTechLogfile(false, null, "first line\n", "PANRServ", true, dir, "PANRServ.log", 30));
            Assert.True(RemoveOldLogFiles.AppTechLogfile(false, null, "second line\n", "PANRServ", true, dir, "PANRServ.log", 30));
            // Before the settings are loaded, entries are written without removing old files.
            Assert.True(RemoveOldLogFiles.AppTechLogfile(false, null, "third line\n", "PANRServ", false, dir, "PANRServ.log", 30));

            Assert.False(File.Exists(Path.Combine(dir, Dated(today.AddDays(-31)))));
            Assert.True(File.Exists(Path.Combine(dir, Dated(today.AddDays(-30)))));
            Assert.True(File.Exists(Path.Combine(dir, "PANRServ-notes.log")));
            Assert.True(File.Exists(Path.Combine(dir, "PANRServ-notes-0001.log")));
            var written = File.ReadAllText(Path.Combine(dir, Dated(today)));
            // Only the thirty-one-day file counts as deleted.
            Assert.Contains("logfilesDeleted=1", written);
            // All three entries land in today's file in call order, including the one written with
            // the settings flag false.
            Assert.EndsWith("first line\nsecond line\nthird line\n", written);
        }
    }
}
