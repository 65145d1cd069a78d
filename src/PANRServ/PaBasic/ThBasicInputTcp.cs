/*
 * Runs a TCP accept loop on its own thread and hands each client socket that has data to a worker
 * thread taken from a fixed table of 1024 slots. The constructor starts IPv6Main, which binds a
 * TcpListener and then loops while ServerIsLive. On each pass it sometimes accepts pending
 * connections into _listenerSocketList, then polls the listed sockets. It drops a socket that is
 * in error; for one that is readable, it waits for a free slot, starts thBInput_ThreadFunc there
 * with the socket and slot index, and removes the socket from the list. Status reaches the main
 * form through Invoke, and Close clears the running flag and aborts the threads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PANRServ.PaBasic
{
    public class ThBasicInputTcp
    {
        /// <summary>
        /// Set by the constructor and aborted by Close.
        /// </summary>
        public static Thread IPv6MainThread;
        //------------------------- private
        private FrmMain _form1;

        /// <summary>
        /// Boxed and passed to IPv6Main as its Thread.Start argument, so IPv6Main must cast it back
        /// to exactly this type.
        /// </summary>
        public struct ThBasicInputTcpParametersStruct
        {
            public int ListenerPort;
            public bool IsListenerIPv6;
        }
        /// <summary>
        /// Fixed capacity of the worker table; once every slot is held by a busy thread, no further
        /// client can be dispatched.
        /// </summary>
        const int ListeningThreadsPossible = 1024;
        public static int ListeningThreadAvaiableAyCount;
        public static Thread[] ListeningThreadAy =
            new Thread[ListeningThreadsPossible];
        /// <summary>
        /// Matches ListeningThreadAy index for index: true means the slot may be reused, and false
        /// means its thread was started and Close treats it as busy.
        /// </summary>
        public static bool[] ListeningThreadAvaiableAy =   //new bool thread is available
            new bool[ListeningThreadsPossible];
        /// <summary>
        /// Scans from index 0 and returns the first slot that was never used or is flagged
        /// available, or -1 when all 1024 are taken.
        /// </summary>
        private int findAvailable_listening_threadAy()
        {
            for (int i = 0; i < ListeningThreadAy.Length; i++)
            {
                if (ListeningThreadAy[i] == null || ListeningThreadAvaiableAy[i]) 
                    return i;
            }
            return -1;  //cannot add new = full out
        }
        /// <summary>
        /// Every slot starts out reusable, including any slot that still holds a Thread object from
        /// an earlier run.
        /// </summary>
        private void initAllToBeAvailable_listening_threadAy()
        {
            for (int i = 0; i < ListeningThreadAy.Length; i++)
                ListeningThreadAvaiableAy[i] = true;
        }
        //---------------private
        //----------------v4
        TcpListener _listener;
        /// <summary>
        /// Argument handed to each worker: the client socket and the index of the slot that worker
        /// occupies.
        /// </summary>
        public struct ThBasicInputParametersStruct
        {
            public Socket AcmParserFunctionSocket;
            public int ThreadArrayIndex;
        }

        /// <summary>
        /// Accepted client sockets waiting for their first readable data; IPv6Main's loop both
        /// fills and drains it.
        /// </summary>
        readonly List<Socket> _listenerSocketList = new List<Socket>();
        public ThBasicInputTcp(FrmMain form1, int port)
        {
            _form1 = form1;
            // The listener runs on its own thread, so the constructor returns at once to the form.
            IPv6MainThread = new Thread(IPv6Main);
            var thBasicInputTcpParameters= new ThBasicInputTcpParametersStruct { ListenerPort = port, IsListenerIPv6 = false };
            IPv6MainThread.Start(thBasicInputTcpParameters);
        }
        public static bool ThBasicThreadIsRunning;
        //----------------v4

        public void Close()
        {
            // Clearing this makes ServerIsLive false, so both loops in IPv6Main end at their next
            // check.
            ThBasicThreadIsRunning = false;
            for (int i = 0; i < ListeningThreadAy.Length; i++)
            {
                // Only slots marked busy are aborted; idle and never-used slots are skipped.
                if (!ListeningThreadAvaiableAy[i] && ListeningThreadAy[i] != null)
                    ListeningThreadAy[i].Abort();
            }

            IPv6MainThread?.Abort();
            // Stopping the listener here releases the port even if the aborted loop never reached
            // its own Stop call.
            _listener?.Stop();
        }

        public void IPv6Main(object thBasicInputTcpParameters)
        {
            try
            {

                // Slots are reset before the running flag is set, so no dispatch can see busy
                // flags left from before.
                initAllToBeAvailable_listening_threadAy();

                ThBasicThreadIsRunning = true;
                Console.WriteLine("Listening for clients...");
                var p = (ThBasicInputTcpParametersStruct)thBasicInputTcpParameters;
                var port = p.ListenerPort;
                var isListenerIPv6 = p.IsListenerIPv6;
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending,
                    $"Trying: new IPEndPoint for incoming data server. isListenerIPv6:{isListenerIPv6} port:{port}");
                IPEndPoint ipEndPoint;
                try
                {
                    ipEndPoint = isListenerIPv6 ? new IPEndPoint(IPAddress.IPv6Any, port) : new IPEndPoint(IPAddress.Any, port);
                }
                catch (Exception e1)
                {
                    Melravia.PureAccess.ADPod.Common.LogUtil.Error(e1.Message, e1);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error,
                        "Exception creating new IPEndPoint(): " + e1.Message);

                    // Rethrown to the outer catch, which logs it again and ends the thread without
                    // listening.
                    throw;
                }
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending,
                    "Successful: new IPEndPoint for incoming data server");
                _listener = new TcpListener(ipEndPoint);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                    "Successful: new TcpListener for incoming data server");

                try
                {
                    // Start binds the port; if it fails, the thread ends after telling the user to
                    // start the ACM event service.
                    _listener.Start();
                }
                catch (Exception e1)
                {
                    Melravia.PureAccess.ADPod.Common.LogUtil.Error(e1.Message, e1);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error,
                        $"ACM not listening for connection on {port}. {e1.Message}");
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info,
                        $"Error(lineCode:' + FrmMain._ernum + '): ACM not listening for connection on {port}. {e1.Message}");
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Critical,
                        ">>> START ACM Event Service AND RESTART ' + MXSHARE.FOR_ACM._BrandName + '.");
                    return;
                }

                var passCount = 0;
                while (ServerIsLive())
                {
                    // Acceptance is checked on passes 1, 5, 10, 15 and 20, then on every 50th
                    // pass. With the 80 ms sleep, that is about every 4 seconds once the loop
                    // settles, so a new client may wait that long before it is accepted.
                    if (++passCount % 50 == 0 || passCount == 1 || (passCount < 21 && passCount % 5 == 0))
                    {
                        if (_listener.Pending())
                            _listenerSocketList.Add(_listener.AcceptSocket());
                    }
                    //------------------------------------------------------------------------------
                    //------------
                    foreach (var listenerSocket in _listenerSocketList)
                    {
                        // A socket in error is closed and removed. The break leaves the foreach,
                        // because changing the list while enumerating it would throw, and the
                        // remaining sockets are checked on the next pass.
                        if (listenerSocket.Poll(0, SelectMode.SelectError))
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Debug,
                                "Removing socket");
                            _listenerSocketList.Remove(listenerSocket);
                            listenerSocket.Close();
                            break;
                        }
                        else if (listenerSocket.Poll(0, SelectMode.SelectRead))
                        {
                            Console.WriteLine("FOR_ACM._logLvl_setVisual, FOR_ACM._V_NonAcmAnalytics_ON");
                            //------------------------------------------------------------------------------
                            ThBasicThreadIsRunning = true;

                            // Retries without pause until a slot is free or the server stops; the
                            // socket is removed from the list afterwards even if no worker was
                            // started.
                            while (ServerIsLive())
                            {
                                var findAvailable_listening_threadIndex = findAvailable_listening_threadAy();
                                if (findAvailable_listening_threadIndex >= 0)
                                {
                                    Console.WriteLine("Client CONNECTING NOW. View Console for test output...");
                                    ListeningThreadAy[findAvailable_listening_threadIndex] =
                                        new Thread(thBInput_ThreadFunc);
                                    // Count shown in the form's status label; the worker lowers it
                                    // again when ThreadRun returns.
                                    Interlocked.Increment(ref FrmMain.ToolStripStatusLabelReqThCount);
                                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetStatusLabel, 1,
                                        FrmMain.ToolStripStatusLabelReqThCount.ToString());

                                    var tbInParseForAcmStruct = new ThBasicInputParametersStruct
                                    {
                                        AcmParserFunctionSocket = listenerSocket,
                                        ThreadArrayIndex = findAvailable_listening_threadIndex
                                    };
                                    Interlocked.Increment(ref ListeningThreadAvaiableAyCount);
                                    // The slot is marked busy before Start, so the next search
                                    // cannot pick the same slot.
                                    ListeningThreadAvaiableAy[findAvailable_listening_threadIndex] = false;
                                    ListeningThreadAy[findAvailable_listening_threadIndex].Start(tbInParseForAcmStruct);
                                    // Pause between dispatches: 250 ms when the faster option is
                                    // checked, otherwise 900 ms.
                                    Thread.Sleep(FrmMain.CheckBoxBasicInFasterBool ? 250 : 900);
                                    break;
                                }
                            }

                            // The worker now has the socket, so it leaves the poll list; the break
                            // again avoids changing the list mid-enumeration.
                            _listenerSocketList.Remove(listenerSocket);
                            break;
                        }
                    }
                    // Pause between passes; this sleep sets the timing of the acceptance schedule
                    // above.
                    Thread.Sleep(80);
                }

                // Reached only after ServerIsLive turns false.
                _listener.Stop();
            }
            catch (Exception ex)
            {
                // Any failure, including the rethrown endpoint error, ends the listener thread
                // after it is logged.
                Melravia.PureAccess.ADPod.Common.LogUtil.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs on a slot thread: ThreadRun handles the client, then the request count is lowered
        /// if it is still positive and the label is refreshed.
        /// </summary>
        private void thBInput_ThreadFunc(object thBasicInputParameters)
        {
            var basicInput = new ThBasicInput();
            basicInput.ThreadRun(thBasicInputParameters);
            if (FrmMain.ToolStripStatusLabelReqThCount > 0)
                Interlocked.Decrement(ref FrmMain.ToolStripStatusLabelReqThCount);
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetStatusLabel, 1,
                FrmMain.ToolStripStatusLabelReqThCount.ToString());
        }

        /// <summary>
        /// Starts at type initialisation, so the first SocketIsConnected call logs.
        /// </summary>
        static DateTime _socketIsConnectedLogAt = DateTime.Now;

        public static bool ServerIsLive()
        {
            // Both the running flag and the form's closing flag gate the loops; either one stops
            // them.
            return ThBasicThreadIsRunning && !FrmMain.AppClosing;
        }

        /// <summary>
        /// From: https://stackoverflow.com/a/2661063
        /// </summary>
        /// <param name="listenerSocket"></param>
        /// <returns></returns>
        public static bool SocketIsConnected(Socket listenerSocket)
        {
            try
            {
                // A readable poll with zero bytes available means the peer has closed. For
                // example, Poll true and Available 0 give !(true && true), which is false; a
                // SocketException also counts as disconnected.
                var part1 = listenerSocket.Poll(1, SelectMode.SelectRead);
                var part2 = (listenerSocket.Available == 0);
                // Status logging happens at most once every 25 seconds, shared by all callers.
                if (_socketIsConnectedLogAt <= DateTime.Now)
                {
                    _socketIsConnectedLogAt = DateTime.Now.AddSeconds(25);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending,
                        $"socketIsConnected() is: !([SelectRead:{part1}] && [Available:{part2}])");
                }
                return !(part1 && part2);
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
