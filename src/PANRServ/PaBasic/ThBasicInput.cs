/*
 * Serves one accepted TCP connection for the basic input protocol. ThreadRun wraps the socket in a
 * code page 1252 reader and writer and polls for incoming data. It checks every message for LOGON
 * credentials against the static InputUser and InputPass, and passes accepted messages to
 * HandleRequestsFromPluginWorker. That handler picks the first matching tag and pulls a door name
 * or user id from the matching '|'-separated segment. It then calls the main form on its UI thread
 * through Invoke to query or act on doors and users, and writes the form's string result back on
 * the same stream. When the loop ends, the thread decrements the shared thread count, closes the
 * streams and socket, and sets its slot in ListeningThreadAvaiableAy back to true.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Windows.Forms;
using log4net;
using PANRServ.Enums;
using PANRServ.PaSrvrConn;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using PASHARE;
using MXSHARE;

namespace PANRServ.PaBasic
{
    public class ThBasicInput
    {
        /// <summary>
        /// ThreadRun creates these per connection and its finally block closes them. They live on
        /// the instance, not as statics, so every connection served at the same time needs its own
        /// ThBasicInput.
        /// </summary>
        private NetworkStream _basicNetworkStream = null;
        private StreamReader _basicStreamReader;
        private StreamWriter _basicStreamWriter;

        /// <summary>
        /// Thread entry point that returns only after the server stops, the peer disconnects or an
        /// exception ends the loop. The argument must be a boxed ThBasicInputParametersStruct. The
        /// cast runs before any try block, so a wrong type throws out of the thread without the
        /// cleanup or the slot reset below.
        /// </summary>
        public void ThreadRun(object thBasicInputParameters)
        {
            ThCount thcnt = new ThCount("(C", ") ");
            ThBasicInputTcp.ThBasicInputParametersStruct thParameters = (ThBasicInputTcp.ThBasicInputParametersStruct)thBasicInputParameters;
            Socket thTcpListenerClientSocket = thParameters.AcmParserFunctionSocket;
            // This is the index of this thread's slot in ListeningThreadAvaiableAy, which the
            // outermost finally sets back to true.
            int thArrayIndex = thParameters.ThreadArrayIndex;

            // Logs the shared count as it stands on entry; the decrement happens only in the inner
            // finally.
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, string.Format("Thread_Count = {0}"
                , ThBasicInputTcp.ListeningThreadAvaiableAyCount));

            String readToEndStr = "";
            try
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, thcnt.Str() + "Server started.");
                try
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error,
                        string.Format("{0}ACCEPTED connection from: {1}", thcnt.Str(), thTcpListenerClientSocket.RemoteEndPoint));
                    try
                    {
                        // Both directions use code page 1252, one byte per character. This keeps
                        // byte values 128 to 255 as single characters, which StrToByteAy and
                        // AsciiCodes rely on.
                        Encoding enc = Encoding.GetEncoding(1252);
                        Encoding wr = Encoding.GetEncoding(1252);

                        {
                            // A NetworkStream built from just a socket does not own it, which is
                            // why the finally block closes the socket separately after the stream.
                            _basicNetworkStream = new NetworkStream(thTcpListenerClientSocket);
                            _basicStreamReader = new StreamReader(_basicNetworkStream, enc);
                            _basicStreamWriter = new StreamWriter(_basicNetworkStream, wr);

                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error,
                                string.Format("{0}LoopStart: {1} : {2} : {3}"
                                    , thcnt.Str()
                                    , ThBasicInputTcp.ServerIsLive()
                                    , _basicStreamReader != null
                                    , ThBasicInputTcp.SocketIsConnected(thTcpListenerClientSocket)));

                            // The loop ends when the server stops, the reader is null or
                            // SocketIsConnected reports the peer gone. All three are rechecked
                            // after every message and after every 250 ms idle sleep, so an idle
                            // connection notices shutdown within about a quarter second.
                            while (ThBasicInputTcp.ServerIsLive() && _basicStreamReader != null &&
                                   ThBasicInputTcp.SocketIsConnected(thTcpListenerClientSocket))
                            {
                                // Check to see if this NetworkStream is readable.
                                if (_basicNetworkStream.DataAvailable)
                                {
                                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Debug,
                                        "MyTcpListener: (_basicNetworkStream.DataAvailable)");

                                    int readCount = 0;
                                    // ReadByteByByte collects the pending message using the buffer
                                    // size and millisecond settings from ForAcm. The whole text,
                                    // credentials included, is what both the check and the handler
                                    // below receive.
                                    string receivedCommand = TcpClientThreadClass.ReadByteByByte(_basicNetworkStream, _basicStreamReader, ForAcm.ReadbytBufsiz, ForAcm.ReadbytMilsec, ref readCount);

                                    string receivedCommandBlurIfValid;
                                    // Every message must carry its own LOGON credentials. Nothing
                                    // is remembered between messages, so a valid logon in one
                                    // message does not authorize the next.
                                    if (basicInput_verifyUserAndPass(receivedCommand, 4, out receivedCommandBlurIfValid))
                                    {
                                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                                            "Received: " + receivedCommandBlurIfValid);
                                        // The handler writes its reply straight to this
                                        // connection's writer. Any exception it lets escape leaves
                                        // the loop and closes the connection through the catches
                                        // below.
                                        HandleRequestsFromPluginWorker(receivedCommand, _basicStreamWriter);
                                    }
                                    else
                                    {
                                        // A rejected message gets no reply at all, and its text is
                                        // not logged here.
                                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                                            "Received Basic Input with Invalid Password.");
                                    }
                                }
                                else
                                {
                                    System.Threading.Thread.Sleep(250);
                                }
                            }

                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error,
                                string.Format("{0}LoopEnd: {1} : {2} : {3}"
                                    , thcnt.Str()
                                    , ThBasicInputTcp.ServerIsLive()
                                    , _basicStreamReader != null
                                    , ThBasicInputTcp.SocketIsConnected(thTcpListenerClientSocket)));
                        }
                    }
                    catch (SocketException exSock)
                    {
                        // Each catch only logs and none rethrows. After any failure, control falls
                        // into the finally and the connection is closed rather than retried.
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical, thcnt.Str()
                            + ": Message exchange failed: " + exSock.Message);
                    }
                    catch (OutOfMemoryException exOutOfMemory)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical, thcnt.Str() 
                            + ": " + exOutOfMemory.Message + " OutOfMemoryException LST02");
                    }
                    catch (System.IO.IOException exIo)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical,
                            string.Format("{0}[\" + Program._readToEndCounter.ToString() + \"]len({1}:{2})): {3} IOException LST02"
                                , thcnt.Str(), readToEndStr.Length, AsciiCodes(readToEndStr)
                                , exIo.Message));
                    }
                    catch (Exception exception)
                    {
                        // Logs once to LogUtil, then twice to the status line, the second time
                        // with the stack trace appended.
                        Melravia.PureAccess.ADPod.Common.LogUtil.Error(exception.Message, exception);
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical,
                            thcnt.Str() + ": " + exception.Message + " Exception LST02");
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical,
                            thcnt.Str() + ": " + exception.Message + " Exception LST02 $" + exception.StackTrace);
                    }
                    finally
                    {
                        // Interlocked is used because many connection threads change this shared
                        // count at once. It runs exactly once whenever the try around the stream
                        // setup was entered, whatever ended the loop.
                        System.Threading.Interlocked.Decrement(ref ThBasicInputTcp.ListeningThreadAvaiableAyCount);
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, string.Format("Thread_Count = {0}"
                            , ThBasicInputTcp.ListeningThreadAvaiableAyCount));
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error,
                            string.Format("{0}EXITING connection from: {1}", thcnt.Str(), thTcpListenerClientSocket.RemoteEndPoint));
                        // Closes the reader, writer and stream in that order, then the socket last
                        // because the stream does not own it.
                        if (_basicStreamReader != null)
                        {
                            _basicStreamReader.Close();
                            _basicStreamReader.Dispose();
                        }

                        if (_basicStreamWriter != null)
                        {
                            _basicStreamWriter.Close();
                            _basicStreamWriter.Dispose();
                        }

                        if (_basicNetworkStream != null)
                        {
                            _basicNetworkStream.Close();
                            _basicNetworkStream.Dispose();
                            _basicNetworkStream = null;
                        }

                        thTcpListenerClientSocket.Close();
                        thTcpListenerClientSocket.Dispose();
                    }
                }
                catch (SocketException exError)
                {
                    // These outer catches see failures outside the inner try, such as in the
                    // ACCEPTED and EXITING log lines or in the cleanup itself.
                    Melravia.PureAccess.ADPod.Common.LogUtil.Error(exError.Message, exError);

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical, thcnt.Str()
                        + ": Server could not accept connection: " + exError.Message);
                }
                catch (Exception exception)
                {
                    Melravia.PureAccess.ADPod.Common.LogUtil.Error(exception.Message, exception);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical, thcnt.Str()
                                                                                         + ": " + exception.Message + " Exception LST03");
                }
            }
            catch (SocketException exError)
            {
                Melravia.PureAccess.ADPod.Common.LogUtil.Error(exError.Message, exError);

                try
                {
                    // The status-line call is wrapped because Invoke can itself throw, for example
                    // once the form has been disposed. That failure goes to LogUtil only.
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical,
                        string.Format("{0}: Failed to start server({1}): {2}", thcnt.Str(), exError.ErrorCode, exError.Message)
                    );
                }
                catch (Exception exLogError)
                {
                    Melravia.PureAccess.ADPod.Common.LogUtil.Error(exLogError.Message, exLogError);
                }

            }
            catch (Exception exception)
            {
                Melravia.PureAccess.ADPod.Common.LogUtil.Error(exception.Message, exception);
                try
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical, thcnt.Str() + ": " + exception.Message);
                }
                catch (Exception exLogError)
                {
                    Melravia.PureAccess.ADPod.Common.LogUtil.Error(exLogError.Message, exLogError);
                }
            }
            finally
            {
                // Runs on every exit from the outer try, so this thread's slot is set back to true
                // even when logging or cleanup failed.
                ThBasicInputTcp.ListeningThreadAvaiableAy[thArrayIndex] = true;
            }
        }
        /// <summary>
        /// Shared by every connection thread. While they keep their default empty strings, the
        /// length check in basicInput_verifyUserAndPass rejects every message until InputPass holds
        /// at least four non-blank characters.
        /// </summary>
        static public string InputUser = "";
        static public string InputPass = "";
        static public string InputImgPath = "";

        // s ascii display. represent s high bytes special.
        static public string AsciiCodes(string s)
        {
            // Joins the decimal byte values with commas, e.g. "AB" gives "65,66". An empty string
            // leaves returnString null, so the result is null rather than empty.
            string returnString = null;
            var asciibytes = StrToByteAy(s);
            foreach (byte woshy in asciibytes)
            {
                if (returnString == null)
                {
                    // A null returnString marks that nothing has been added yet, so the first byte
                    // goes in without a leading comma.
                    returnString += woshy.ToString();
                    continue;
                }

                returnString += string.Format(",{0}", woshy);
            }

            return returnString;
        }

        // s g a traditional converter for a string to array of ASCII bytes
        static public byte[] StrToByteAy(string s)
        {
            // Maps each char to one byte by its code value, so 'A' gives 65 and U+00E9 gives 233.
            // Convert.ToByte throws OverflowException for any char above 255, and a null s throws
            // at ToCharArray.
            char[] charAy = s.ToCharArray();
            int c = charAy.Length;
            byte[] byteAy = new byte[c];
            for (int i = 0; i < c; i++)
            {
                // Special case for NO LF msgs.
                if (charAy[i] == 'w')
                {
                    s = s ?? "";
                    // when debuging can watch for nolf bytes/code.
                }

                // standard conversion.
                byteAy[i] = Convert.ToByte(charAy[i]);
            }

            return byteAy;
        }

        /// <summary>
        /// Returns true only when the configured password is long enough and the first three fields
        /// from serverMessage_Split match: field 0 contains LOGON, field 1 equals InputUser
        /// ignoring case, and field 2 equals InputPass exactly. Both sides are trimmed before
        /// comparing, and the out value is assigned on every path, including the exception path.
        /// </summary>
        static public bool basicInput_verifyUserAndPass(string receivedCommand, int passwordMinLen
            , out string rCmdWithPassBlurredIfValid)
        {
            try
            {
                // The length test checks the configured password, not the received one, so a short
                // setting rejects every message. With passwordMinLen 4, a trimmed password of 4
                // characters passes and one of 3 fails.
                if (InputPass.Trim().Length < passwordMinLen)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                    string.Format("User Error: Basic password must be longer than {0} characters.", passwordMinLen));
                                            rCmdWithPassBlurredIfValid = receivedCommand;

                    return false;
                }

                int readCount = 0;
                // At least three fields are needed. A shorter split makes the indexing below
                // throw, and the catch turns that into false.
                string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(receivedCommand, ref readCount);

                // Example: fields "LOGON", "Admin", "pass1234" against InputUser "admin" and
                // InputPass "pass1234" give true. "PASS1234" in field 2 gives false, because only
                // the user compare ignores case.
                var isValid = (
                    (serverMessageAy[0].Contains("LOGON"))
                    && (string.Equals(serverMessageAy[1].Trim(), InputUser.Trim(), StringComparison.OrdinalIgnoreCase))
                    && (string.Equals(serverMessageAy[2].Trim(), InputPass.Trim(), StringComparison.Ordinal))
                    );

                // always show Panrserv password blurred up. but if not valid show the whole thing.
                if ( isValid )
                {
                    // Replace masks every occurrence of the password text, so the same characters
                    // anywhere else in the message are masked too.
                    rCmdWithPassBlurredIfValid = receivedCommand.Replace(InputPass.Trim(), "***");
                }
                else
                {
                    rCmdWithPassBlurredIfValid = receivedCommand;
                }

                return isValid;
            }
            catch (Exception exception)
            {
                Melravia.PureAccess.ADPod.Common.LogUtil.Error(exception.Message, exception);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "Exception verifying Basic password: " + exception.Message);
                rCmdWithPassBlurredIfValid = receivedCommand;
                return false;
            }
        }

        /// <summary>
        /// Handles the message only under the first tag in this else-if chain that it contains, so
        /// a message with several tags is answered once, by the earliest branch. Replies are the
        /// form's strings with no terminator added. Branches whose parameter cannot be found write
        /// nothing. It returns true on every path that does not throw, and exceptions propagate to
        /// ThreadRun.
        /// </summary>
        public bool HandleRequestsFromPluginWorker(string clientMessage, StreamWriter streamWriter)
        {
            if (clientMessage.Contains("<QUERY><ALL DOORS>"))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                                            "Received request for 'ALL DOORS'");

                String resultMessage = "";
                // Makes up to 15 guarded attempts, retry 0 to 14, each failure logged and followed
                // by a 100 ms sleep, about 1.5 s in all. At retry 15 one last call runs outside
                // the try, so if all 16 calls fail, that exception reaches ThreadRun and the
                // connection closes.
                const int retryMax = 15;
                for (var retry = 0; retry <= retryMax; retry++)
                {
                    if (retry == retryMax)
                    {
                        resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetAllDoors);
                        break;
                    }

                    try
                    {
                        if (retry > 0)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                                string.Format("Retry({0}/{1}) Get 'ALL DOORS'", retry, retryMax));
                        }

                        // Invoke runs GetAllDoors on the form's UI thread and blocks this thread
                        // until it returns, and its result is cast to string.
                        resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetAllDoors);
                    }
                    catch (Exception exec)
                    {
                        Melravia.PureAccess.ADPod.Common.LogUtil.Error(exec.Message, exec);
                        System.Threading.Thread.Sleep(100);
                        continue;
                    }

                    // Success on any attempt leaves the loop at once.
                    break;
                }

                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                                            "ALL DOORS"
                                            + resultMessage
                                            + "|");

                streamWriter.Write(resultMessage);
                // Flush pushes the buffered reply onto the socket now rather than when the writer
                // fills or closes.
                streamWriter.Flush();
            }

            else if (clientMessage.Contains("<QUERY><DOORS>"))
            {
                // "notFound" marks that no usable segment was found. If it is still set after the
                // loop, no reply is sent.
                String reqAccessPointName = "notFound";
                // Only the first '|'-separated segment that begins with the tag is read. Other
                // segments, such as the one holding the credentials, are skipped.
                string[] clientMessageAy = clientMessage.Split('|');
                foreach (string reqAccesssPointNameLine in clientMessageAy)
                {
                    if (!reqAccesssPointNameLine.StartsWith("<QUERY><DOORS>"))
                        continue;

                    int readCount = 0;
                    string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(reqAccesssPointNameLine, ref readCount);
                    // For QUERY tags the name sits in field 2, so fewer than three fields leaves
                    // the marker in place.
                    if (readCount < 3)
                        break;
                    reqAccessPointName = serverMessageAy[2];
                    break;
                }

                if (reqAccessPointName != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "Received request for 'DOOR'");

                    // The lookup and the string building both run on the UI thread via Invoke,
                    // with GetAccessPointAction.Get passed as the lookup's second argument.
                    var resultAccessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByName,
                        new object[] { reqAccessPointName, GetAccessPointAction.Get });

                    string resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.BuildAccessPointStringDlgt,
                        new object[] { resultAccessPoint });

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "DOOR" + resultMessage + "|");

                    streamWriter.Write(resultMessage);
                    streamWriter.Flush();
                }
            }

            else if (clientMessage.Contains("<QUERY><ALL IDFILE>"))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                                            "Received request for 'ALL IDFILE'");

                // This tag takes no parameter; the whole user list comes from GetUsers.
                string resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetUsers);

                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ALL IDFILE" + resultMessage + "|");

                streamWriter.Write(resultMessage);
                streamWriter.Flush();
            }

            else if (clientMessage.Contains("<QUERY><" + ForPanrServ.QuickReqUsersTag + ">"))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                                            "Received request for '" + ForPanrServ.QuickReqUsersTag + "'");

                // The tag text comes from ForPanrServ.QuickReqUsersTag, and it is tested only
                // after the fixed tags above have failed to match.
                string resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetUsersWithImages);

                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, ForPanrServ.QuickReqUsersTag + resultMessage + "|");

                streamWriter.Write(resultMessage);
                streamWriter.Flush();
            }

            // <QUERY><IDFILE>
            else if (clientMessage.Contains("<QUERY><IDFILE>"))
            {
                // "<QUERY><IDFILE>" never occurs inside "<QUERY><IDFILE IMAGES>", because a space
                // rather than '>' follows IDFILE there. So this branch cannot capture the images
                // request below.
                String reqUserId = "notFound";
                string[] clientMessageAy = clientMessage.Split('|');
                foreach (string reqUserIdLine in clientMessageAy)
                {
                    if (!reqUserIdLine.StartsWith("<QUERY><IDFILE>"))
                        continue;

                    int readCount = 0;
                    string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(reqUserIdLine, ref readCount);
                    if (readCount < 3)
                        break;
                    reqUserId = serverMessageAy[2];
                    break;
                }

                if (reqUserId != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "Received request for 'IDFILE'");

                    long id;

                    // A non-numeric id becomes 0, e.g. "abc" is passed to GetUser as 0 rather than
                    // rejected. The second argument is always false here.
                    if (!long.TryParse( reqUserId, out id )) id = 0;

                    string resultMessage = (string)FrmMain.PanrServForm.Invoke(
                                                FrmMain.PanrServForm.GetUser, 
                                                new object[] { id, false });

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "IDFILE" + resultMessage + "|");

                    streamWriter.Write(resultMessage);
                    streamWriter.Flush();
                }
            }

            // <QUERY><IDFILE IMAGES>
            else if (clientMessage.Contains("<QUERY><IDFILE IMAGES>"))
            {
                String reqUserId = "notFound";
                string[] clientMessageAy = clientMessage.Split('|');
                foreach (string reqUserIdLine in clientMessageAy)
                {
                    if (!reqUserIdLine.StartsWith("<QUERY><IDFILE IMAGES>"))
                        continue;

                    int readCount = 0;
                    string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(reqUserIdLine, ref readCount);
                    if (readCount < 3)
                        break;
                    reqUserId = serverMessageAy[2];
                    break;
                }

                if (reqUserId != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "Received request for 'IDFILE IMAGES'");

                    long id;

                    // Uses the same fallback: a non-numeric id is passed to GetUserImages as 0.
                    if (!long.TryParse( reqUserId, out id )) id = 0;

                    string resultMessage = (string)FrmMain.PanrServForm.Invoke(
                                                FrmMain.PanrServForm.GetUserImages,
                                                new object[] { id });

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "IDFILE IMAGES" + resultMessage + "|");

                    streamWriter.Write(resultMessage);
                    streamWriter.Flush();
                }
            }

            else if (clientMessage.Contains("<ADMIT>"))
            {
                String reqAccessPointName = "notFound";
                string[] clientMessageAy = clientMessage.Split('|');
                foreach (string reqAccesssPointNameLine in clientMessageAy)
                {
                    if (!reqAccesssPointNameLine.StartsWith("<ADMIT>")) continue;

                    int readCount = 0;
                    string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(reqAccesssPointNameLine, ref readCount);
                    // Door actions take the name from field 1, not field 2, so two fields are
                    // enough. Here readCount <= 1 is the same test as readCount < 2 in the
                    // branches below.
                    if (readCount <= 1) break;
                    reqAccessPointName = serverMessageAy[1];
                    break;
                }

                if (reqAccessPointName != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "Received request for 'ADMIT'");

                    var resultAccessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByName,
                        new object[] { reqAccessPointName, GetAccessPointAction.Admit });

                    // Reads resultAccessPoint.Id directly. If the lookup yields null, this throws
                    // and the exception ends the connection in ThreadRun.
                    string resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.Admit,
                        new object[] { resultAccessPoint.Id });

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "ADMIT" + resultMessage + "|");

                    streamWriter.Write(resultMessage);
                    streamWriter.Flush();

                }
            }

            else if (clientMessage.Contains("<UNLOCK>"))
            {
                String reqAccessPointName = "notFound";
                string[] clientMessageAy = clientMessage.Split('|');
                foreach (string reqAccesssPointNameLine in clientMessageAy)
                {
                    if (!reqAccesssPointNameLine.StartsWith("<UNLOCK>")) continue;

                    int readCount = 0;
                    string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(reqAccesssPointNameLine, ref readCount);
                    if (readCount < 2) break;
                    reqAccessPointName = serverMessageAy[1];
                    break;
                }

                if (reqAccessPointName != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "Received request for 'UNLOCK'");

                    var resultAccessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByName,
                        new object[] { reqAccessPointName, GetAccessPointAction.Unlock });

                    // Same pattern as ADMIT: the door is found with GetAccessPointAction.Unlock,
                    // and then its Id is passed to Unlock.
                    string resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.Unlock,
                        new object[] { resultAccessPoint.Id });

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "UNLOCK" + resultMessage + "|");

                    streamWriter.Write(resultMessage);
                    streamWriter.Flush();

                }
            }

            else if (clientMessage.Contains("<LOCKDOWN>"))
            {
                String reqAccessPointName = "notFound";
                string[] clientMessageAy = clientMessage.Split('|');
                foreach (string reqAccesssPointNameLine in clientMessageAy)
                {
                    if (!reqAccesssPointNameLine.StartsWith("<LOCKDOWN>")) continue;

                    int readCount = 0;
                    string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(reqAccesssPointNameLine, ref readCount);
                    if (readCount < 2) break;
                    reqAccessPointName = serverMessageAy[1];
                    break;
                }

                if (reqAccessPointName != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "Received request for 'LOCKDOWN'");

                    var resultAccessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByName,
                        new object[] { reqAccessPointName, GetAccessPointAction.Lockdown });

                    // The door is found with GetAccessPointAction.Lockdown, and its Id goes to
                    // Lockdown.
                    string resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.Lockdown,
                        new object[] { resultAccessPoint.Id });

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "LOCKDOWN" + resultMessage + "|");

                    streamWriter.Write(resultMessage);
                    streamWriter.Flush();
                }
            }

            else if (clientMessage.Contains("<RESETNORMAL>"))
            {
                String reqAccessPointName = "notFound";
                string[] clientMessageAy = clientMessage.Split('|');
                foreach (string reqAccesssPointNameLine in clientMessageAy)
                {
                    if (!reqAccesssPointNameLine.StartsWith("<RESETNORMAL>")) continue;

                    int readCount = 0;
                    string[] serverMessageAy = TcpClientThreadClass.serverMessage_Split(reqAccesssPointNameLine, ref readCount);
                    if (readCount < 2) break;
                    reqAccessPointName = serverMessageAy[1];
                    break;
                }

                if (reqAccessPointName != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "Received request for 'RESETNORMAL'");

                    // RESETNORMAL looks up the door with GetAccessPointAction.Schedule, then
                    // passes its Id to SetNormal.
                    var resultAccessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByName,
                        new object[] { reqAccessPointName, GetAccessPointAction.Schedule });

                    string resultMessage = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetNormal,
                        new object[] { resultAccessPoint.Id });

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        "RESETNORMAL" + resultMessage + "|");

                    streamWriter.Write(resultMessage);
                    streamWriter.Flush();
                }
            }

            else
            {
                // Masks the password in the log line only when it is non-blank, since
                // String.Replace throws on an empty search string. No reply is written for an
                // unhandled message.
                string pass = (InputPass ?? "").Trim();
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending,
                    "UNHANDLED Basic Input: " + (pass.Length > 0 ? clientMessage.Replace(pass, "***") : clientMessage));
            }

            return true;
        }

    }
}
