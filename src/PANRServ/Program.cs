/*
 * Entry point that configures log4net from XML configuration, then creates and runs the main form
 * on an STA thread. If the form throws, the error is logged, the file and line of the frame where
 * it was thrown are extracted, and the text is shown in a message box, written to
 * PANRServMessage.txt in the startup directory and opened in Notepad. An outer catch logs anything
 * escaping that handling and writes it to the Windows event log under the source "PANRService".
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Common;
using SharedFiles;
using static PANRServ.FrmMain;

namespace PANRServ {
    internal static class Program {

        public static bool SrvrLogDaysReady = false;
        public static string LogFileNameOnly = "PANRServ.log";

        /// <summary>
        /// Captured once at type initialization, so it is the working directory at startup, not
        /// necessarily the executable's folder.
        /// </summary>
        public static string ThisBaseDir = Environment.CurrentDirectory;

        private static FrmMain _formMain;

        [STAThread]
        private static void Main(string[] args) {
            // Runs before the form is built so errors during construction can already be logged.
            log4net.Config.XmlConfigurator.Configure();
            try {
                try {
                    _formMain = new FrmMain();
                    Application.Run(_formMain);
                }
                catch (Exception e1) {
                    LogUtil.Error(e1.Message, e1);
                    // Frame 0 is the frame where the exception was thrown; without debug symbols
                    // the file name is null and the line number 0.
                    StackFrame sf = new StackTrace(e1, true).GetFrame(0);
                    int linenum = sf.GetFileLineNumber();
                    string filename = sf.GetFileName();
                    if (filename == null) {
                        filename = "UnknownFile";
                    } else { 
                        // Keeps only the name after the last backslash, e.g. "C:\src\FrmMain.cs"
                        // becomes "FrmMain.cs"; a trailing backslash leaves the full path.
                        int i = filename.LastIndexOf('\\');
                        if (i >= 0 && filename.Length > i + 1) {
                            filename = filename.Substring(i + 1);
                        } //END if backslash found before the end of the string
                    } //END if (filename == null) else
                    string exceptionText = $"Exception({filename}[line#{linenum}]): {e1.Message}{e1.StackTrace}";
                    MessageBox.Show(exceptionText, "Program.Main()");
                    // Kept in its own try so a failure writing or opening the file is only logged.
                    try {
                        string messageFile = ThisBaseDir;
                        if (!messageFile.EndsWith("\\")) messageFile += "\\";
                        messageFile += "PANRServMessage.txt";
                        System.IO.File.WriteAllText(messageFile, exceptionText);
                        SharedFiles.Tools.Notepad(messageFile);
                    }
                    catch (Exception e2) {
                        LogUtil.Error(e2.Message, e2);
                    }
                } // END Catch
            }// END Try
            catch (Exception E) {
                LogUtil.Error(E.Message, E);
                EventLog.WriteEntry("PANRService", "PANRServSrv.Program.Main Exception: " + E.Message);
            }
        } // END Main

    }

} // End Namespace PANRServ
