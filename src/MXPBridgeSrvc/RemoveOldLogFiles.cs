/*
 * Appends messages to a daily log file named base-YYYY-MM-DD.ext and deletes dated logs older than
 * a given number of days. AppTechLogfile is the entry point: under a static lock it opens the file
 * through OpenStreamWriterForLog, which recomputes the static LogFileName from today's date and
 * records LogFileDir. It then purges through RemoveLogFiles when asked, writes one entry and
 * closes the writer again. The purge needs those statics set first and runs only when LogFileName
 * differs from CurrentLogFileName, that is, on the first call and after the date changes.
 */
using Melravia.PureAccess.ADPod.Common;
using System;
using System.Diagnostics;
using System.IO;

namespace MXPBridgeSrvc
{
    public class RemoveOldLogFiles
    {
        /// <summary>
        /// Log name seen at the previous purge check; because it starts empty, the first check
        /// counts as a name change.
        /// </summary>
        public static string CurrentLogFileName = "";

        /// <summary>
        /// Raised whenever the log name changes; nothing in this class clears it.
        /// </summary>
        public static bool UpdateStatOutputMilestoneEvCtrlsNeeded = false;

        public static bool LogNameChanged = false;

        /// <summary>
        /// Set by OpenStreamWriterForLog to the base name plus today's date; RemoveLogFiles
        /// compares it with CurrentLogFileName.
        /// </summary>
        public static string LogFileName = null;   //!!! name may change

        /// <summary>
        /// Text that OpenStreamWriterForLog puts at the end of its status message once the file is
        /// open.
        /// </summary>
        public const string AppendTextok = "AppendText(ok)";

        /// <summary>
        /// Directory of the last successful open, always ending in a backslash; while it is null,
        /// no purge runs.
        /// </summary>
        public static string LogFileDir = null;

        private static int logTested = 0;

        /// <summary>
        /// Serialises opening, purging and writing across the threads of this process.
        /// </summary>
        private static readonly Object logLock = new Object();
    
        /// <summary>
        /// Returns true only if the entry was written. srvrLogDaysReady selects the purge path and
        /// srvcLogDays is the number of days to keep. Write adds no line break, so callers must
        /// include their own.
        /// </summary>
        public static bool AppTechLogfile(bool addTimeStamp, string source, string message,
                                     string brandName,
                                     bool srvrLogDaysReady, string thisBaseDir, string logFileNameOnly, int srvcLogDays)
        {
            StreamWriter outFile = null;

            string src = "";
            if (source != null)
            {
                src = source + ":  ";
            }

            try
            {
                if (logTested < 5)
                {
                    logTested++;
                }

                lock (logLock)
                {
                    if (srvrLogDaysReady)
                    {
                        var errMsg = "no error";
                        try
                        {
                            // Opening first sets LogFileName and LogFileDir for today, which
                            // RemoveLogFiles then compares and searches.
                            outFile = OpenStreamWriterForLog(thisBaseDir, logFileNameOnly, true,  //always add timestamp
                                                            ref errMsg);
                            string errorMsg = "";

                            int logfilesDeleted = RemoveLogFiles(ref CurrentLogFileName, logFileNameOnly, srvcLogDays, ref errorMsg, outFile, ref LogNameChanged);
                            if (LogNameChanged)
                            {
                                UpdateStatOutputMilestoneEvCtrlsNeeded = true;
                            }

                            if (outFile != null)
                            {
                                outFile.Close();
                                outFile = null;
                            }

                            outFile = OpenStreamWriterForLog(thisBaseDir, logFileNameOnly, true,
                                                            ref errMsg);

                            if (outFile != null)
                            {
                                // A purge error is written into the log itself, and also to the
                                // event log unless it contains the AppendText(ok) marker;
                                // otherwise a positive delete count is logged.
                                if (!string.IsNullOrEmpty(errorMsg))
                                {
                                    DateTime now = DateTime.Now;
                                    if (!errorMsg.Contains(AppendTextok))
                                    {
                                        string srcName = "PANRS:LogError";
                                        string eventMsg = "openStreamWriterForLog " + errorMsg;
                                        EventLog.WriteEntry(srcName, eventMsg, EventLogEntryType.Warning);
                                    }
                                    outFile.Write(now.ToShortDateString() + ":" + now.ToLongTimeString() + ":  " + errorMsg);
                                }
                                else if (logfilesDeleted > 0)
                                {
                                    DateTime now = DateTime.Now;
                                    outFile.Write(string.Format("{0}:{1}:  logfilesDeleted={2}", now.ToShortDateString(), now.ToLongTimeString(), logfilesDeleted));
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            LogUtil.Error(exc.Message, exc);
                        }
                    }
                    else
                    {
                        var errMsg = "no error";
                        outFile = OpenStreamWriterForLog(thisBaseDir, logFileNameOnly, true, ref errMsg);
                    }
                    if (outFile != null)
                    {
                        // A null message is written as (null), after the optional source prefix.
                        string srcNameMsg = src + (message ?? "(null)");
                        if (addTimeStamp)
                        {
                            DateTime now = DateTime.Now;
                            outFile.Write(now.ToShortDateString() + ":" + now.ToLongTimeString() + ":  " + srcNameMsg);
                        }
                        else 
                        {
                            outFile.Write(srcNameMsg);
                        }

                        // The writer is closed on every call, so no handle stays open between
                        // entries.
                        outFile.Close();
                        outFile = null;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception exc)
            {
                // On an unexpected failure, the event log records whether a writer was open, the
                // writer is closed, and the exception text is logged together with the message
                // before returning false.
                LogUtil.Error(exc.Message, exc);
                string nullStr = outFile == null ? "==" : "!=";
                EventLog.WriteEntry("PANRS:LogError", nullStr + " null", EventLogEntryType.Error);
                if (outFile != null)
                {
                    outFile.Close();
                }
                EventLog.WriteEntry("PANRS:LogError", "[" + exc.Message + "]:" + src + "" +
                                      message, EventLogEntryType.Error);
                return false;
            }
        }


        /// <summary>
        /// Purges only when LogFileName differs from currentLogFileName and both LogFileDir and
        /// LogFileName are set. It then stores LogFileName back through the ref, so the next call
        /// on the same day finds no change. currentLogFileName must not be null, because Equals is
        /// called on it. Returns the number of files deleted.
        /// </summary>
        public static int RemoveLogFiles(ref string currentLogFileName, string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg,
            StreamWriter logSw, ref bool logNameChanged)
        {
            var removeCount = 0;
            errorMsg = "";

            logNameChanged = !currentLogFileName.Equals(LogFileName);

            if ((LogFileDir != null) && (LogFileName != null) && logNameChanged)
            {
                removeCount = RemoveLogFilesHelper(logFileNameOnly, srvrLogDaysToKeep, ref errorMsg, logSw);
            }
            currentLogFileName = LogFileName;

            return removeCount;
        }

        /// <summary>
        /// Lists the files in LogFileDir that match base*ext and considers only names exactly 15
        /// characters longer than the base, such as app-YYYY-MM-DD.log for base app, so only
        /// four-character extensions like .log qualify. A file is deleted when its date is strictly
        /// before today minus srvrLogDaysToKeep: with 7, a file from 8 days ago goes and one from 7
        /// days ago stays. The first exception ends the scan, leaving later files unchecked, and
        /// sets errorMsg.
        /// </summary>
        public static int RemoveLogFilesHelper(string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg, StreamWriter logSw)
        {
            int removeCount = 0;
            errorMsg = "";

            string fileName = "";
            string fileExtenstion = "";
            ParseFileNameAndExtension(logFileNameOnly, ref fileName, ref fileExtenstion);

            DirectoryInfo siteDir = new DirectoryInfo(LogFileDir);

            FileInfo[] files = siteDir.GetFiles((fileName + "*" + fileExtenstion).Trim());

            // These starting values appear in the error message when an exception comes before any
            // date is parsed.
            int year = 1234567;
            int month = 1234567;
            int day = 1234567;
            foreach (var file in files)
            {
                try
                {
                    if (file.Name.Length == fileName.Length + "-2015-05-21.log".Length)
                    {
                        string yearmonthday = file.Name.Substring(fileName.Length + 1, 10);
                        // With the "1" prefix, "2015" parses as 12015 and becomes 2015, and "05"
                        // parses as 105 and becomes 5. A part that does not parse gives -1, and
                        // the file, which is no dated log, is skipped.
                        year = StrToInt("1" + yearmonthday.Substring(0, 4), 9999) - 10000;
                        month = StrToInt("1" + yearmonthday.Substring(5, 2), 99) - 100;
                        day = StrToInt("1" + yearmonthday.Substring(8, 2), 99) - 100;
                        if (year < 0 || month < 0 || day < 0) continue;
                        // A number that parses but is not a valid date, such as month 13, throws
                        // here and ends the scan.
                        var logDate = new DateTime(year, month, day);
                        var toDay = DateTime.Now;
                        // Drops the time of day so the comparison is by calendar day.
                        toDay = new DateTime(toDay.Year, toDay.Month, toDay.Day);
                        if (logDate < toDay.AddDays(-(srvrLogDaysToKeep)))
                        {
                            File.Delete(file.FullName);
                            removeCount++;
                        }
                    }
                }
                catch (Exception exc)
                {
                    LogUtil.Error(exc.Message, exc);
                    errorMsg = string.Format("Exception[src={0}: {1}({2}): ref={3}({4}): {5}: {6}-{7}-{8}] removeOldLogFiles: {9}", logFileNameOnly,
                                             file.Name, file.Name.Length, fileName, fileName.Length, file, year, month, day, exc.Message);
                    break;
                }
            }
            return removeCount;
        }

        /// <summary>
        /// Create necessary directories and attempt to create a file at the specified location.
        /// </summary>
        /// <param name="possibleDir"></param>
        /// <param name="logFileNameOnly"></param>
        /// <param name="addDateTimeToFileName"> If true, add DateTime to end of logFileName passed. </param>
        /// <param name="errorMessage"></param>
        /// <returns>The opened stream, or null if it could not be opened.</returns>
        public static StreamWriter OpenStreamWriterForLog(string possibleDir, string logFileNameOnly, bool addDateTimeToFileName, ref string errorMessage)
        {
            StreamWriter outFile;

            // With the flag set, LogFileName is rebuilt from today's date on each call, which
            // moves logging to a new file after midnight; without it, the previous LogFileName is
            // reused.
            if (addDateTimeToFileName)
            {
                LogFileName = AddTimeStampToFileName(logFileNameOnly);
                errorMessage = LogFileName;
            }

            try
            {
                // A null or missing directory falls back to the process's current directory; no
                // directory is created.
                if ((possibleDir == null) || (!Directory.Exists(possibleDir)))
                {
                    possibleDir = Directory.GetCurrentDirectory();
                }

                if (!possibleDir.EndsWith(@"\"))
                {
                    possibleDir += @"\";
                }

                string logDirAndFilename = possibleDir + LogFileName;

                // errorMessage tracks progress: after a failure it names the step reached, and
                // after success it ends in AppendText(ok).
                errorMessage = @"logDirAndFilename(" + logDirAndFilename + @")";

                errorMessage = @"logDirAndFilename(" + logDirAndFilename + @") AppendText(attempting...)";
                outFile = File.Exists(logDirAndFilename) ? File.AppendText(logDirAndFilename) : File.CreateText(logDirAndFilename);
                errorMessage = @"logDirAndFilename(" + logDirAndFilename + @") AppendText(ok)";

                // LogFileDir is set only after the file opens, so a failed open leaves the
                // previous directory in place.
                LogFileDir = possibleDir;
            }
            catch (UnauthorizedAccessException)
            {
                // Expected path and permission failures return null without logging; only other
                // exceptions are logged below.
                return null;
            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (System.IO.PathTooLongException)
            {
                return null;
            }
            catch (DirectoryNotFoundException)
            {
                return null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
            catch (Exception exception)
            {
                LogUtil.Error(exception.Message, exception);
                return null;
            }

            return outFile;
        }

        // this gives the log file the latest name at this instant such that
        // the same name is used to log successive log entries, BUT
        // it will also change names at midnight, i.e., NOT 24 hours from
        // the time that the first log entry is written
        public static string AddTimeStampToFileName(string logFileNameOnly)
        {
            string fileName = "";
            string fileExtenstion = "";
            ParseFileNameAndExtension(logFileNameOnly, ref fileName, ref fileExtenstion);

            var now = DateTime.Now;
            // Adding 10000 or 100 and then dropping the first digit zero-pads the value: month 5
            // gives 105, then 05; the year is padded to four digits the same way.
            string year = (10000 + now.Year).ToString().Substring(1, 4);
            string month = (100 + now.Month).ToString().Substring(1, 2);
            string day = (100 + now.Day).ToString().Substring(1, 2);
            return fileName + @"-" + year + @"-" + month + @"-" + day + fileExtenstion;
        }

        /// <summary>
        /// Returns 1 when there is a dot after the first character (app.log gives app and .log).
        /// Returns 2 for a name that starts with a dot and is longer than one character (the whole
        /// name, plus .log). Returns 3 otherwise, which replaces a dotless name like app, or a lone
        /// dot, with mxpb and .log.
        /// </summary>
        public static int ParseFileNameAndExtension(string logFileNameOnly, ref string fileName, ref string fileExtenstion)
        {
            int result;
            int dotIndex = logFileNameOnly.LastIndexOf('.');
            if (dotIndex > 0)
            {
                fileName = logFileNameOnly.Substring(0, dotIndex);
                fileExtenstion = logFileNameOnly.Substring(dotIndex);
                result = 1;
            }
            else if ((dotIndex == 0) && (logFileNameOnly.Length > 1))
            {
                fileName = logFileNameOnly.Substring(dotIndex);
                fileExtenstion = ".log";
                result = 2;
            }
            else
            {
                fileName = "mxpb";
                fileExtenstion = ".log";
                result = 3;
            }
            return result;
        }
        /// <summary>
        /// Returns defaultInt when numStr is null or not an integer.
        /// </summary>
        public static int StrToInt(string numStr, int defaultInt)
        {
            if (int.TryParse(numStr, out var result))
            {
                return result;
            }
            return defaultInt;
        }
    }
}
