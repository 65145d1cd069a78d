/*
 * Relays events from a STOMP-over-WebSocket feed to a plain TCP connection as text lines of the
 * form <date><time><field>...| . StartGettingMessages is the entry point: it fetches the tenant,
 * subscribes to four tenant topics when the socket opens, and then polls in a loop that pings the
 * socket, sends a one-off test line and drains timed lines queued in MessageToSendAtList. Each
 * incoming frame is routed by its destination to one of four handlers, which reopen the TCP client
 * through Connect when needed, build the line and write it. The handlers, the test send and the
 * timed sends all run under _wsOnMessageLock, so writes to _streamWriter and changes to the queue
 * do not overlap. Static helpers format times, look up time-zone offsets, and read or split lines
 * from the peer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Entity.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Melravia.PureAccess.ADPod.Entity.StompProtocol;
using MXSHARE;
using Newtonsoft.Json;
using PANRServ.Service.PureAccess;
using PANRServ.Subscription;
using WebSocketSharp;
using ErrorEventArgs = WebSocketSharp.ErrorEventArgs;

namespace PANRServ.PaSrvrConn;

public class TcpClientThreadClass
{
    /// <summary>
    /// The TCP link to the output peer with its stream, reader and writer; Connect replaces all
    /// four, and CloseTcpClient closes them and nulls all but _stream.
    /// </summary>
    private TcpClient _client;
    private NetworkStream _stream;
    private StreamReader _streamReader;
    private StreamWriter _streamWriter;
    
    /// <summary>
    /// Serializes the OnMessage handler with the main loop's test send and timed sends, so lines
    /// written to _streamWriter are not interleaved and MessageToSendAtList is not changed while
    /// the loop walks it.
    /// </summary>
    private readonly object _wsOnMessageLock = new object();
    
    /// <summary>
    /// These two values are passed to UpdateStatusLine in place of a LogType for the time-zone
    /// trace lines in HandleActivityMessage; _dbugTz2 goes with received and adjusted times,
    /// _dbugTz3 with offsets and UTC now.
    /// </summary>
    private static int _dbugTz2 = 4;
    private static int _dbugTz3 = 5; 

    /// <summary>
    /// One-off line set from outside; the main loop writes it to the TCP peer on its next pass,
    /// reconnecting first if needed, and then sets it back to null.
    /// </summary>
    public static string MessageForOutputPort = null;
    /// <summary>
    /// Label-to-offset table read by GetTimezoneTabHours; while it or its Result is null, every
    /// lookup returns the caller's default.
    /// </summary>
    public static Timezone TimeZoneCache = null;
    /// <summary>
    /// Maps each subscribed topic string to its type; OnMessage looks up the part of a frame's
    /// destination from "access" onward, so each key must equal that tail exactly.
    /// </summary>
    private static readonly Dictionary<string, SubscriptionType> SubscriptionTopics = new()
    {
        { SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ACTIVITY), SubscriptionType.ACTIVITY },
        { SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ALERT), SubscriptionType.ALERT },
        { SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.LOCK_STATUS), SubscriptionType.LOCK_STATUS },
        { SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.CONNECTED), SubscriptionType.CONNECTED }
    };
    /// <summary>
    /// Value of the host header in the STOMP CONNECT frame sent when the socket opens.
    /// </summary>
    public static string Host = string.Empty;
    /// <summary>
    /// Read when StartGettingMessages creates its socket, so a change takes effect only on the next
    /// call.
    /// </summary>
    public static string WebsocketsUrl = string.Empty;
    /// <summary>
    /// Sent with Password as credentials in the first WebSocket handshake.
    /// </summary>
    public static string Username = string.Empty;
    public static string Password = string.Empty;
    /// <summary>
    /// Cleared to stop the relay: the main loop then closes the socket and returns, and OnClose
    /// skips its reconnect.
    /// </summary>
    public static bool AllowWebsocketToRun = true;
    /// <summary>
    /// ReopenWebsocket is set to now plus this many seconds when the type loads and again after
    /// each connect in StartGettingMessages.
    /// </summary>
    public static int ReopenWebsocketEveryXSeconds = 60;
    public static DateTime ReopenWebsocket = DateTime.Now.AddSeconds(ReopenWebsocketEveryXSeconds);
    /// <summary>
    /// Lines due at a later time, added by the ADMIT and REX handlers and written and removed by
    /// the main loop once SendAt has passed and a writer exists; being static, the list is shared
    /// by every instance.
    /// </summary>
    public static List<MessageToSendAt> MessageToSendAtList = new List<MessageToSendAt>();

    /// <summary>
    /// Caches the last time-zone label and the index of the system time zone matched to it, so
    /// HandleActivityMessage skips the name search when the same label arrives again.
    /// </summary>
    private static SystemTimeZoneWithIndex _systemTimeZoneWithIndex = new SystemTimeZoneWithIndex("", 0);

    /// <summary>
    /// Finds the first table row whose label equals timezoneStrData, both trimmed and upper-cased,
    /// and returns its greenwichHourDiff in hours. Example: input " est" matches label "EST ", and
    /// a diff of "-5" returns -5.0; a diff of "n/a" or no matching row returns defaultHours.
    /// timezoneStrData must not be null, since it is trimmed before any check.
    /// </summary>
    public static double GetTimezoneTabHours(string timezoneStrData, double defaultHours)
    {
        timezoneStrData = timezoneStrData.Trim().ToUpper();
        if (TimeZoneCache?.Result != null)
        {
            foreach (Timezone.Timezone_line tzLine in TimeZoneCache.Result)
            {
                if (tzLine.label.Trim().ToUpper().Equals(timezoneStrData))
                {
                    double hours = defaultHours;
                    // double.TryParse uses the current culture, so whether a fractional diff such
                    // as "5.5" parses depends on the machine's number format.
                    if (double.TryParse(tzLine.greenwichHourDiff, out hours))
                    {
                        return hours;
                    }
                    else
                    {
                        return defaultHours;
                    }
                }
            }
        }
        return defaultHours;
    }

    /// <summary>
    /// Blocks the calling thread until StartGettingMessages returns, which happens when the app
    /// closes, the relay is stopped, the socket fails or is closed, a ping fails, an exception is
    /// caught, or no tenant can be loaded.
    /// </summary>
    public void RunThread(string ipAddress, int port)
    {

        StartGettingMessages(ipAddress, port);
    }

    /// <summary>
    /// A quick local check only: TcpClient.Connected reports the state as of the last socket
    /// operation, so a peer that has gone away is noticed only when a write throws. CloseTcpClient
    /// nulls _client and the reader and writer, so this returns false after a close.
    /// </summary>
    private bool IsTcpClientConnected()
    {
        return (_client != null && _client.Connected && _stream != null && _streamReader != null && _streamWriter != null);
    }

    /// <summary>
    /// Closes the earlier client, reader and writer, then creates a new client, stream, reader and
    /// writer. Any failure is returned as false with a message and is never thrown.
    /// </summary>
    private bool Connect(string ipAddress, int port, out string erMessage)
    {
        try
        {
            // Any earlier client is closed before the new one is made, so a reconnect does not
            // leave the old socket and writer open.
            CloseTcpClient();
            // The constructor resolves the host and connects synchronously, so this call blocks
            // the event thread or the loop thread until the connect succeeds or fails.
            _client = new TcpClient(ipAddress, port);
            _stream = _client.GetStream();
            _streamReader = new StreamReader(_stream);
            _streamWriter = new StreamWriter(_stream);
            erMessage = "";
            // erMessage is already empty here, so a false from this check comes back with no
            // message.
            return (IsTcpClientConnected());
        }
        catch (ArgumentNullException e)
        {
            LogUtil.Error(e.Message, e);
            erMessage = $@"ArgumentNullException: {e.Message}";
            return (false);
        }
        catch (SocketException e)
        {
            LogUtil.Error(e.Message, e);
            erMessage = $@"SocketException: {e.Message}";
            return (false);
        }
        catch (Exception e) // this also catches socket died and dispose while activity thread waiting on read
        {
            LogUtil.Error(e.Message, e);
            erMessage = $@"Exception: {e.Message}";
            return (false);
        }
    }

    /// <summary>
    /// Closing the reader also closes the shared network stream. Errors while closing are logged
    /// and not rethrown, so the handlers can call this from their catch blocks; the next handler
    /// call then sees no client and reconnects.
    /// </summary>
    public void CloseTcpClient()
    {
        try
        {
            _streamReader?.Close();
            _streamWriter?.Close();
            _client?.Close();
            _streamReader = null;
            _streamWriter = null;
            _client = null;
        }
        catch (Exception e)
        {
            LogUtil.Error(e.Message, e);
        }
    }

    public void StartGettingMessages(string ipAddress, int port)
    {
        // These three flags are captured by the event handlers: OnClose and OnError set the first
        // two for the loop to see, and the loop and the finally block set wsClosedHere before
        // closing, so OnClose does not try its own reconnect.
        var wsOnClose = false;
        var wsOnError = false;
        var wsClosedHere = false;
        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "StartGettingMessages(BEGIN)");
        // The first heartbeat ping comes 10 seconds after start; later ones are 60 seconds apart.
        var pingAt = DateTime.Now.AddSeconds(10);

        // Topic names need the tenant id, so a cache miss triggers one synchronous GetTenant on
        // the UI thread and a second look; if that also misses, the method returns without opening
        // a socket.
        Tenant tenant = HttpCacheService.Instance.GetTenantFromCache();
        if (tenant == null)
        {
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetTenant);
            tenant = HttpCacheService.Instance.GetTenantFromCache();
            if (tenant == null)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "MAY-NEED-ATTENTION: GetTenant() ");
                return;
            }
        }
        
        // The using disposes the socket when the method returns, after the finally block has
        // closed it.
        using (var ws = new WebSocket(WebsocketsUrl))
        {
            var tmpWsUrl = "none";
            try
            {
                int numRetriesAvailable; 
                string messageOutServerConnection = "(this string is set later)";

                tmpWsUrl = WebsocketsUrl;
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "**: url='" + (WebsocketsUrl ?? "null") + "'");
                // Only TLS 1.2 is offered for wss URLs.
                ws.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
                // The final true sends the Basic credentials with the first handshake request
                // instead of waiting for a challenge.
                ws.SetCredentials(Username, Password, true);
                
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetStatusLabel, 2, "On");
                // Runs after every successful open, including the reopen done by OnClose, so
                // CONNECT and the four subscriptions are sent again each time the socket
                // reconnects.
                ws.OnOpen += (sender, e) =>
                    {
                        var webSocket = sender as WebSocket;
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Websocket connection opened");
                        var deserializer = new StompMessageSerializer();
                        var connectMessage = new StompMessage("CONNECT")
                        {
                            ["accept-version"] = "1.2",
                            ["host"] = Host
                        };
                        // The CONNECT frame is built before this check but sent only if the socket
                        // is still alive; a dead socket gets none of the five frames.
                        if (webSocket == null || !webSocket.IsAlive) return;
                        webSocket.Send(deserializer.Serialize(connectMessage));
                        Thread.Sleep(3000);
                        // Each subscription id and destination carries the tenant id: with tenant
                        // id 42 the activity id is "tenant-activity-42" and the destination is
                        // "/topic/tenant-42-" followed by the topic string. OnMessage later finds
                        // the type from the part of that destination that starts at "access".
                        var activitySubscription = new StompMessage("SUBSCRIBE")
                        {
                            ["id"] = string.Format("tenant-activity-{0}", tenant.Id),
                            ["destination"] = string.Format("/topic/tenant-{0}-{1}", tenant.Id, SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ACTIVITY))
                        };
                        webSocket.Send(deserializer.Serialize(activitySubscription));

                        var alertSubscription = new StompMessage("SUBSCRIBE")
                        {
                            ["id"] = string.Format("tenant-alert-{0}", tenant.Id),
                            ["destination"] = string.Format("/topic/tenant-{0}-{1}", tenant.Id, SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ALERT))
                        };
                        webSocket.Send(deserializer.Serialize(alertSubscription));

                        var connectedSubscription = new StompMessage("SUBSCRIBE")
                        {
                            ["id"] = string.Format("tenant-connected-{0}", tenant.Id),
                            ["destination"] = string.Format("/topic/tenant-{0}-{1}", tenant.Id, SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.CONNECTED))
                        };
                        webSocket.Send(deserializer.Serialize(connectedSubscription));

                        var statusSubscription = new StompMessage("SUBSCRIBE")
                        {
                            ["id"] = string.Format("tenant-status-{0}", tenant.Id),
                            ["destination"] = string.Format("/topic/tenant-{0}-{1}", tenant.Id, SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.LOCK_STATUS))
                        };
                        webSocket.Send(deserializer.Serialize(statusSubscription));
                    };

                ws.OnClose += (sender, closeEventArgs) =>
                    {
                        // Control.Invoke throws when the form has no window handle, so the log
                        // call is skipped once the form is gone; the flag below is still set.
                        if (FrmMain.PanrServForm.IsHandleCreated) {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $">>> ws.OnClose.Code({closeEventArgs.Code}).REASON: {closeEventArgs.Reason}");
                        }
                        wsOnClose = true;
                        var webSocket = sender as WebSocket;
                        if (webSocket != null)
                        {
                            // When the user has stopped the relay, or this method closed the
                            // socket itself, no reconnect is tried. Otherwise this thread sleeps
                            // 30 seconds and then reconnects this same socket once. The main loop
                            // also sees wsOnClose and leaves.
                            if (!AllowWebsocketToRun || wsClosedHere) return;
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "Attempting to reconnect websocket every 30 seconds.");
                            Thread.Sleep(30 * 1000);
                            webSocket.Connect();
                        }
                    };

                // Sets only the flag; the main loop sees it on its next pass, closes the socket
                // and returns.
                ws.OnError += (sender, eMsg) =>
                    {
                        wsOnError = true;
                        if (FrmMain.PanrServForm.IsHandleCreated) {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $">>> ws.OnError !!... {Environment.NewLine}{eMsg.Exception}{Environment.NewLine}{eMsg.Message}");
                        }
                    };

                ws.OnMessage += (sender, eMsg) =>
                    {
                    lock (_wsOnMessageLock) // sometimes gets called simultaneously !!
                    {
                        var deserializer = new StompMessageSerializer();
                        var stompMessage = deserializer.Deserialize(eMsg.Data);
                        
                        if (FrmMain.ExtraLogChecked)
                        {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "RECEIVED: Websocket Stomp Message ... " + stompMessage.Command );
                        }
                        SubscriptionType subscriptionType;
                        // Frames without a destination header, such as the CONNECTED reply to
                        // CONNECT, are dropped here.
                        if (stompMessage.Headers.ContainsKey("destination"))
                        {
                            var fulldestination = stompMessage.Headers["destination"];
                            // Everything before the first "access" is dropped and the rest is
                            // looked up in SubscriptionTopics. A destination with no "access"
                            // makes Substring throw, and a tail that is not one of the four keys
                            // makes the lookup throw.
                            var destination = fulldestination.Substring(fulldestination.IndexOf("access", StringComparison.Ordinal));
                             subscriptionType = SubscriptionTopics[destination];
                            if (FrmMain.ExtraLogChecked)
                            {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"RECEIVED: Websocket Stomp Message ... {subscriptionType}");
                            }
                        }
                        else return;

                        // This value and the 5 passed below as numberOfRetries are both fixed, so
                        // in every handler numRetriesAvailable > 0 and numRetriesAvailable ==
                        // numberOfRetries both hold, and each handler runs its build branch.
                        numRetriesAvailable = 5; // Attempting to reopen TCP

                        if (FrmMain.CheckBoxShowPaDetailChecked)
                        {
                        // PrettifyJson throws on a body that is not JSON, so with this box checked
                        // such a frame stops here.
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, DateTime.Now.ToString("hh:mm:ss tt zz\n\n") + PrettifyJson(stompMessage.Body));
                        }

                        // messageOutServerConnection lives across frames: each handler receives
                        // the previous line, logs it as "did not send" if its reconnect fails, and
                        // returns either the new line or an error text, which becomes the next
                        // frame's previous line.
                        switch (subscriptionType)
                        {
                            case SubscriptionType.ACTIVITY:
                                // The handlers take their arguments in different orders: the
                                // activity handler takes the previous line before the two counts,
                                // and the other three take it after them.
                                messageOutServerConnection = HandleActivityMessage(ipAddress, port, stompMessage, messageOutServerConnection, numRetriesAvailable, 5);
                                break;
                            case SubscriptionType.ALERT:
                                messageOutServerConnection = HandleAlertMessage(ipAddress, port, stompMessage, numRetriesAvailable, 5, messageOutServerConnection);
                                break;
                            case SubscriptionType.CONNECTED:
                                messageOutServerConnection = HandleConnectedMessage(ipAddress, port, stompMessage, numRetriesAvailable, 5,messageOutServerConnection);
                                break;
                            case SubscriptionType.LOCK_STATUS:
                                messageOutServerConnection = HandleLockStatus(ipAddress, port, stompMessage, numRetriesAvailable, 5, messageOutServerConnection);
                                break;
                        }
                    }
                };
                // websocket-sharp's Connect is synchronous, and OnOpen sends CONNECT and the
                // subscriptions once the handshake completes. SUCCESS is logged either way; a
                // failed connect shows up as IsAlive being false on the loop's first pass, which
                // closes the socket and returns.
                if (!ws.IsAlive)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "WebSocket (for events) CONNECTING to " + WebsocketsUrl + " ...");
                    ws.Connect();
                }

                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "SUCCESS");
                // Moves the reopen mark to now plus ReopenWebsocketEveryXSeconds for this
                // connection.
                ReopenWebsocket = DateTime.Now.AddSeconds(ReopenWebsocketEveryXSeconds);

                // Keeps running until the app closes. A stop by the user is handled inside the
                // loop, which logs it and leaves.
                while (!FrmMain.AppClosing)
                {
                    bool wsIsAlive;

                    // Test to verify client to server output is working.
                    if (MessageForOutputPort != null)
                    lock (_wsOnMessageLock)
                    {
                        // A failed reconnect leaves _streamWriter null, so the write is skipped,
                        // but the line is still logged as sent and then cleared.
                        if (!IsTcpClientConnected())
                        {
                            Connect(ipAddress, port, out var emsg);
                        }
                        _streamWriter?.Write(MessageForOutputPort);
                        _streamWriter?.Flush();
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing TEST MESSAGE: " + MessageForOutputPort);
                        MessageForOutputPort = null;
                    }

                    // Sampled before the ping, so the close check below uses the state from the
                    // start of this pass.
                    wsIsAlive = ws.IsAlive;
                    // Ping sends a WebSocket ping and waits for the pong. A false result ends the
                    // loop, and the finally block closes the socket with wsClosedHere set, so
                    // OnClose does not reconnect.
                    if (pingAt <= DateTime.Now)
                    {
                        pingAt = DateTime.Now.AddSeconds(60);
                        if (ws.Ping() == true)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, $"(heartbeat), (ws.Ping()={true}).");
                        } else {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, $"Event Subscription: Will try to reconnect, Reason(ws.Ping()={false}).");
                            break;
                        }
                    }
                    
                    // Any of these ends the method: the first three are logged as a restart and
                    // the cleared run flag as a stop by the user.
                    if (!wsIsAlive || wsOnClose || wsOnError || !AllowWebsocketToRun)
                    {
                        if (!wsIsAlive || wsOnClose || wsOnError)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, $"WEBSOCKET RESTARTING(a): (IsAlive={wsIsAlive}), (Close={wsOnClose}), (Error={wsOnError}).");
                        } else if (!AllowWebsocketToRun)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, $"WEBSOCKET STOPPED: (by user).");
                        } else if (ReopenWebsocket <= DateTime.Now)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, $"WEBSOCKET RESTARTING(b): (Every {ReopenWebsocketEveryXSeconds} seconds).");
                        }
                        // This must be set before Close, because Close raises OnClose, which would
                        // otherwise sleep 30 seconds and reconnect the socket that this method is
                        // about to dispose.
                        wsClosedHere = true;
                        ws.Close();
                        break;
                    }

                    // Sends at most one due delayed message per pass of the inner for loop, and
                    // repeats until a pass sends none. RemoveAt followed by break avoids skipping
                    // the next entry after the removal. Messages only go out while _streamWriter
                    // exists, and they are kept in the list until it does. The lock keeps the
                    // event handlers from adding to the list or writing meanwhile.
                    lock (_wsOnMessageLock)
                    while (true)
                    {
                        var sentMessage = false;
                        for (var i = 0; i < MessageToSendAtList.Count; i++)
                     {
                         try
                         {
                             // An entry waits while its SendAt is in the future or there is no
                             // writer. A write that throws is logged and the entry stays, so it is
                             // tried again on a later pass. Example: with entries due at now minus
                             // 1 s and now plus 4 s, the first pass sends the first entry and
                             // restarts, the second pass finds nothing due and stops, and the
                             // second entry goes out on a loop pass about 4 seconds later.
                             if (DateTime.Now >= MessageToSendAtList[i].SendAt && _streamWriter != null)
                             {
                                 _streamWriter.Write(MessageToSendAtList[i].MsgToSend);
                                 _streamWriter.Flush();
                                 FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing: " + MessageToSendAtList[i].MsgToSend);
                                 MessageToSendAtList.RemoveAt(i);
                                 sentMessage = true;
                                 break;
                             }
                         }
                         catch (Exception e)
                    {
                             LogUtil.Error(e.Message, e);
                         }
                         }

                        if (!sentMessage) break;
                    }

                    // Poll period: 90 ms with the faster box checked, otherwise 700 ms, so a timed
                    // line can go out up to that long after its SendAt.
                    Thread.Sleep(FrmMain.CheckBoxBasicInFasterBool ? 90 : 700);
                }

                // Normal exit; the finally block still runs and closes the socket.
                return;
                    
            }
            catch (Exception e)
            {
                try
                {
                    // Unless the app is closing, the error is shown on the status line, and the
                    // thread then waits 10 × 1010 = 10,100 ms before writing to the log and
                    // returning.
                    if (!FrmMain.AppClosing)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "url='" + (tmpWsUrl ?? "null") + "' Exception: " + e.Message);
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "StartGettingMessages(): " + e.Message + Environment.NewLine + e.StackTrace);
                        Thread.Sleep(10 * 1010);

                        LogUtil.Error(e.Message, e);
                    }
                }
                catch (Exception ex)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Exception: " + ex.Message + ".");
                    LogUtil.Error(ex.Message, ex);
                }
            }
            finally
            {
                // Marks the close as local before closing, so OnClose skips its 30-second
                // reconnect; this also covers the ping-failure and exception exits.
                wsClosedHere = true;
                ws.Close();
            }
        }
    }

    /// <summary>
    /// Sends one
    /// "&lt;date&gt;&lt;time&gt;&lt;onConnectedStatus&gt;&lt;door&gt;&lt;connected&gt;&lt;tenant&gt;|"
    /// line for each connected-status frame; for example, door "Front", IsConnected true and tenant
    /// 7 give "&lt;d&gt;&lt;t&gt;&lt;onConnectedStatus&gt;&lt;Front&gt;&lt;True&gt;&lt;7&gt;|". A
    /// body that deserializes to null returns "Failed to deserialize connected status" without
    /// sending. An exception in the try, such as the one from an empty tenant cache, is logged and
    /// closes the TCP client.
    /// </summary>
    private string HandleConnectedMessage(string ipAddress, int port, StompMessage stompMessage, int numRetriesAvailable, int numberOfRetries, string messageOutServerConnection)
    {
        AccessPointStatus accessPointStatus = JsonConvert.DeserializeObject<AccessPointStatus>(stompMessage.Body);
        if (FrmMain.CheckBoxShowPaDetailChecked)
        {
        Console.WriteLine($"{DateTime.Now:hh:mm:ss tt zz}{PrettifyJson(stompMessage.Body)}");
        }

        // reconnect if possible
        if (!IsTcpClientConnected())
        {
            // The reconnect happens before the line is built, so a failure is logged with the
            // previous frame's line as "did not send"; the new line is still built and logged
            // below, but nothing is written while _streamWriter is null.
            if (Connect(ipAddress, port, out var eMsg))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "TCP client connected successfully");
            }
            else
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Connect(to IM-ACX) FAILED: Error Message " + eMsg);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Reconnect FAILED to \"Server Connection (Output)\": ipAddr(" + (ipAddress ?? "null") + "), port(" + port + ").");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "... did not send: " + (messageOutServerConnection ?? "null"));
            }
        }

        if (numRetriesAvailable > 0)
        {
            var failureContext = "failed receiving or processing \"onConnectedStatus\" from Pure Access";
            try
            {
                if (numRetriesAvailable == numberOfRetries)
                {
                    if (accessPointStatus != null)
                    {
                        // The access point is looked up on the UI thread through Invoke.
                        AccessPoint accessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByIdDlgt, accessPointStatus.AccessPointId);
                        Tenant tenant = HttpCacheService.Instance.GetTenantFromCache();
                        failureContext = "failed to build \"messageOut\"";
                        // accessPoint is null when the id is unknown, and the door field is then
                        // empty.
                        messageOutServerConnection = $"{DateAndTime(DateTime.Now)}<onConnectedStatus><{accessPoint?.Name}><{accessPointStatus.IsConnected}><{tenant.Id}>|";
                    }
                    else
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Failed to deserialize connected status");
                        return "Failed to deserialize connected status";
                    }
                    failureContext = "failed after build of \"messageOut\"";
                }

                // Index 2 or 3 of the disregard setting blocks onConnectedStatus lines.
                if (FrmMain.CbDisregardMsgSelectedIdx != FrmMain.CbDisregardMsg2OnConnectedStatus && FrmMain.CbDisregardMsgSelectedIdx != FrmMain.CbDisregardMsg3Both)
                {
                    failureContext = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");
                    if (_streamWriter != null)
                    {
                        _streamWriter.Write(messageOutServerConnection);
                        _streamWriter.Flush();
                    }
                    // "Outgoing" is logged even when _streamWriter is null and nothing was
                    // written.
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing: " + messageOutServerConnection);
                }
            }
            catch (Exception e)
            {
                // Closing here makes the next handler see no client and call Connect again.
                LogUtil.Error(e.Message, e);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "Exception occurred " + failureContext + "." + Environment.NewLine + e.Message);
                CloseTcpClient();
            }
        }

        return messageOutServerConnection;
    }

    /// <summary>
    /// Handles a lock-status frame with two lines. The first,
    /// "&lt;d&gt;&lt;t&gt;&lt;DOORSTATUS&gt;&lt;door&gt;&lt;OPEN&gt;&lt;lock&gt;&lt;AREA&gt;&lt;doorarea:id&gt;|",
    /// is written whenever a writer exists. The second,
    /// "&lt;d&gt;&lt;t&gt;&lt;OPEN&gt;&lt;id&gt;&lt;tenant&gt;&lt;OPENSTATUS&gt;|", is returned,
    /// and is sent only when the open status is UNKNOWN and the disregard setting allows it. A body
    /// that deserializes to null does nothing and returns the previous line unchanged.
    /// </summary>
    private string HandleLockStatus(string ipAddress, int port, StompMessage stompMessage, int numRetriesAvailable, int numberOfRetries,
        string messageOutServerConnection)
    {
        AccessPointStatus accessPointStatus = JsonConvert.DeserializeObject<AccessPointStatus>(stompMessage.Body);
        if (accessPointStatus != null)
        {
            AccessPoint accessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByIdDlgt, accessPointStatus.AccessPointId);
            Tenant tenant = HttpCacheService.Instance.GetTenantFromCache();
            if (FrmMain.CheckBoxShowPaDetailChecked)
            {
            Console.WriteLine($"{DateTime.Now:hh:mm:ss tt zz}{PrettifyJson(stompMessage.Body)}");
            }

            // reconnect if possible
            if (!IsTcpClientConnected())
            {
                if (Connect(ipAddress, port, out var eMsg))
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "TCP client connected successfully");
                }
                else
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Connect(to IM-ACX) FAILED: Error Message " + eMsg);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Reconnect FAILED to \"Server Connection (Output)\": ipAddr(" + (ipAddress ?? "null") + "), port(" + port + ").");
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "... did not send: " + (messageOutServerConnection ?? "null"));
                }
            }

            if (numRetriesAvailable > 0)
            {
                var failureContext = "failed receiving or processing \"door status\" from Pure Access";
                try
                {
                    if (numRetriesAvailable == numberOfRetries)
                    {
                        failureContext = "failed to build \"messageOut\"";
                        // Example: OpenStatus "closed", a lock status that prints as LOCKED, door
                        // "Lobby" and id 12 give
                        // "<d><t><DOORSTATUS><Lobby><CLOSED><LOCKED><AREA><doorarea:12>|". A null
                        // OpenStatus shows as NULL here but as an empty field in the second line.
                        messageOutServerConnection = $"{DateAndTime(DateTime.Now)}<DOORSTATUS><{accessPoint?.Name}><{(accessPointStatus.OpenStatus != null ? accessPointStatus.OpenStatus.ToUpper() : "NULL")}><{accessPointStatus.LockStatus}><AREA><doorarea:{accessPointStatus.AccessPointId}>|";
                        if (_streamWriter != null)
                        {
                            _streamWriter.Write(messageOutServerConnection);
                            _streamWriter.Flush();
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing(TEST): " + messageOutServerConnection);
                        }
                        else
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing(TEST): (Not sent, streamWriter=null): " + messageOutServerConnection);
                        }

                        // This line replaces the DOORSTATUS text and is what the method returns,
                        // whether or not it is sent; with the values above it reads
                        // "<d><t><CLOSED><12><tenant id><OPENSTATUS>|".
                        messageOutServerConnection = $"{DateAndTime(DateTime.Now)}<{accessPointStatus.OpenStatus?.ToUpper()}><{accessPointStatus.AccessPointId}><{tenant.Id}><OPENSTATUS>|";
                    }
                    failureContext = "failed to handle \"messageOut\"";
                    // Only an open status of UNKNOWN, in any case and with spaces trimmed, lets
                    // the second line out; "closed" gives false, so that line is built and
                    // returned but not written.
                    var sendTheLine = accessPointStatus.OpenStatus != null && accessPointStatus.OpenStatus.ToUpper().Trim().Equals("UNKNOWN");
                    // The disregard setting at CbDisregardMsg1OpenStatus or CbDisregardMsg3Both
                    // also keeps the OPENSTATUS line from being written.
                    if (FrmMain.CbDisregardMsgSelectedIdx != FrmMain.CbDisregardMsg1OpenStatus && FrmMain.CbDisregardMsgSelectedIdx != FrmMain.CbDisregardMsg3Both && sendTheLine)
                    {
                        failureContext = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");
                        _streamWriter?.Write(messageOutServerConnection);
                        _streamWriter?.Flush();
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing: " + messageOutServerConnection);
                    }
                    failureContext = "failed after send \"messageOut\"";
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "Exception occurred " + failureContext + "." + Environment.NewLine + e.Message);
                    // The client is closed, so the next frame reconnects.
                    CloseTcpClient();
                }
            }
        }

        return messageOutServerConnection;
    }

    /// <summary>
    /// Turns an alert frame into "&lt;d&gt;&lt;t&gt;&lt;TYPE&gt;&lt;door&gt;|", and a REX alert
    /// also queues a timed NORMAL RESET line. The body is deserialized and the access point looked
    /// up before the try, and a body that deserializes to null returns "Failed to deserialize
    /// alert" without writing.
    /// </summary>
    private string HandleAlertMessage(string ipAddress, int port, StompMessage stompMessage, int numRetriesAvailable,
        int numberOfRetries, string messageOutServerConnection)
    {
        Alert alert = JsonConvert.DeserializeObject<Alert>(stompMessage.Body);
        AccessPoint accessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByIdDlgt, alert?.AccessPointId);
        var id = HttpCacheService.Instance.GetUserIdFromCache();
        if (FrmMain.CheckBoxShowPaDetailChecked)
        {
        Console.WriteLine($"{DateTime.Now:hh:mm:ss tt zz}{PrettifyJson(stompMessage.Body)}");
        }

        // reconnect if possible
        if (IsTcpClientConnected())
        {
            // Unlike the other handlers, the success line is logged when the client was already
            // connected; a connect made here is not logged, only its failure.
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "TCP client connected successfully");
        }
        else if (!Connect(ipAddress, port, out var eMsg))
        {
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Connect(to IM-ACX) FAILED: Error Message " + eMsg);
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Reconnect FAILED to \"Server Connection (Output)\": ipAddr(" + (ipAddress ?? "null") + "), port(" + port + ").");
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "... did not send: " + (messageOutServerConnection ?? "null"));
        }

        if (numRetriesAvailable > 0)
        {
            var failureContext = "failed receiving or processing \"onAlert\" from Pure Access";
            try
            {
                if (numRetriesAvailable == numberOfRetries)
                {
                    failureContext = "failed preparation to build \"messageOut\"";
                    // The type name is upper-cased before matching, so names without a case below
                    // pass through as given but in upper case, and the "null" and "empty" markers
                    // become NULL and EMPTY when the line is built.
                    var eventType = alert?.Type?.Name?.ToUpper();
                    switch (eventType)
                    {
                        case null:
                            eventType = "null";
                            break;
                        case {} blank when blank.Trim().Length == 0:
                            eventType = "empty";
                            break;
                        case "AUXALARM":
                        case "AUX":
                            eventType = "AUX";
                            break;
                        case "REXALARM":
                        case "REX":
                            eventType = "REX";
                            
                            // Lock the door after configurable-seconds-after-"normal reset"
                            if (FrmMain.TbLockXSecondsAfterAdmit > 0) 
                            {
                                // Example: with the setting at 5 and door "Side", "<date><time + 5
                                // s><NORMAL RESET><Side><user id>|" is queued, and the main loop
                                // sends it once SendAt has passed. With CheckBoxOutputSysDate set,
                                // DateAndTime stamps it with the time it was queued instead. The
                                // user id comes from the cache, not from the alert.
                                var sendAt = DateTime.Now.AddSeconds(FrmMain.TbLockXSecondsAfterAdmit); 
                                var messageToSendAt = $"{DateAndTime(sendAt)}<{"NORMAL RESET".ToUpper()}><{accessPoint?.Name}><{id}>|"; 
                                MessageToSendAtList.Add(new MessageToSendAt(sendAt, messageToSendAt));
                            }
                            
                            break;
                        case "TAMPER":
                            eventType = "TAMPER";
                            break;
                        case "CREDENTIALREJECTED":
                            eventType = "CREDENTIAL REJECTED";
                            break;
                        case "CREDENTIALEXPIRED":
                            eventType = "CREDENTIAL EXPIRED";
                            break;
                        case "CREDENTIALOVERLIMIT":
                            eventType = "CREDENTIAL OVERLIMIT";
                            break;
                        case "EXTENDEDOPEN":
                            eventType = "EXTENDED OPEN";
                            break;
                        case "UNAUTHORIZEDOPEN":
                            eventType = "UNAUTHORIZED OPEN";
                            break;
                    }

                    failureContext = "failed to build \"messageOut\"";
                    DateTime eventTime;
                    if (alert != null)
                    {
                        // The alert time is rebuilt to whole seconds and treated as UTC:
                        // UTimeToLocalTime shifts it by its distance from the current UTC time.
                        eventTime = alert.CTime.Month > 0 ? UTimeToLocalTime(new DateTime(alert.CTime.Year, alert.CTime.Month, alert.CTime.Day, alert.CTime.Hour, alert.CTime.Minute, alert.CTime.Second)) : DateTime.Now;
                    }
                    else
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Failed to deserialize alert");
                        return "Failed to deserialize alert";
                    }

                    // Example: type "tamper" for door "Main" gives "<d><t><TAMPER><Main>|".
                    messageOutServerConnection = DateAndTime(eventTime) + "<" + eventType.ToUpper() + "><" + accessPoint?.Name + ">|";
                }
                failureContext = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");
                // The line is logged as outgoing even when _streamWriter is null and nothing is
                // written.
                _streamWriter?.Write(messageOutServerConnection);
                _streamWriter?.Flush();
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing: " + messageOutServerConnection);
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "Exception occurred " + failureContext + "." + Environment.NewLine + e.Message);
                CloseTcpClient();
            }
        }

        return messageOutServerConnection;
    }
    
    /// <summary>
    /// Turns an activity frame into "&lt;d&gt;&lt;t&gt;&lt;TYPE&gt;&lt;door&gt;&lt;user&gt;|", or
    /// into an ADMIT line carrying credential, display name, user id and photo name. The event time
    /// is shifted by the offset of the frame's time-zone label, and by one more hour during
    /// daylight saving time. Unlike the other handlers, this one deserializes the body inside the
    /// try, so bad JSON is logged and closes the TCP client.
    /// </summary>
    private string HandleActivityMessage(string ipAddress, int port, StompMessage stompMessage, string messageOutServerConnection, int numRetriesAvailable, int numberOfRetries)
    {
        if (FrmMain.CheckBoxShowPaDetailChecked)
        {
        Console.WriteLine($"{DateTime.Now:hh:mm:ss tt zz}{PrettifyJson(stompMessage.Body)}");
        }

        // reconnect if possible
        if (!IsTcpClientConnected())
        {
            if (Connect(ipAddress, port, out var eMsg))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "TCP client connected successfully");
            }
            else
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Connect(to IM-ACX) FAILED: Error Message " + eMsg);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "Reconnect FAILED to \"Server Connection (Output)\": ipAddr(" + (ipAddress ?? "null") + "), port(" + port + ").");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "... did not send: " + (messageOutServerConnection ?? "null"));
            }
        }

        if (numRetriesAvailable > 0)
        {
            var failureContext = "failed receiving or processing \"OnActivity\" from Pure Access";
            try
            {
                if (numRetriesAvailable == numberOfRetries)
                {
                    var eventMessage = JsonConvert.DeserializeObject<Activity>(stompMessage.Body);
                    if (eventMessage == null)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, $"Failed to deserialize activity.");
                        return $"Failed to deserialize activity.";
                    }

                    AccessPoint accessPoint = (AccessPoint)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindAccessPointByIdDlgt, eventMessage.AccessPointId);
                    failureContext = "failed preparation to build \"messageOut\"";
                    // A missing door name is written as "null" and a blank one as "empty", so this
                    // field is never empty.
                    var ap = accessPoint?.Name;
                    if (ap == null) ap = "null";
                    else if (ap.Trim().Length == 0) ap = "empty";

                    var eventType = eventMessage.EventType;
                    // Cases are tried in order, so an exact LOCKDOWN wins first, and a type
                    // containing both NORMAL and UNLOCK maps to NORMAL RESET. Example:
                    // "doorUnlocked" maps to UNLOCKED and "DeclineNoBadge" to REJECT; a type
                    // matching none keeps its raw text, is logged as unknown and is upper-cased in
                    // the line.
                    switch (eventType)
                    {
                        case null:
                            eventType = "null";
                            break;
                        case {} blank when blank.Trim().Length == 0:
                            eventType = "empty";
                            break;
                        case {} type when type.ToUpper().Equals("LOCKDOWN"):
                            eventType = "LOCKDOWN";
                            break;
                        case {} type when type.ToUpper().Contains("NORMAL"): // "NORMAL RESET" contains "NORMAL"
                            eventType = "NORMAL RESET";
                            break;
                        case {} type when type.ToUpper().Contains("UNLOCK"): // unlock door
                            eventType = "UNLOCKED";
                            break;
                        case {} type when type.ToUpper().Contains("ADMIT") || type.ToUpper().Contains("APPROVE"):
                            eventType = "ADMIT";
                            if (FrmMain.TbLockXSecondsAfterAdmit > 0) // Lock the door after configurable-seconds-after-"admit" / passthrough
                            {
                                // Example: with the setting at 3 and door "Lobby", "<date><time +
                                // 3 s><><Lobby><>|" is queued, with empty event and user fields,
                                // and the main loop sends it about 3 seconds later.
                                var sendAt = DateTime.Now.AddSeconds(FrmMain.TbLockXSecondsAfterAdmit);
                                string messageToSendAt = DateAndTime(sendAt) + "<><" + ap + "><>|";
                                MessageToSendAtList.Add(new MessageToSendAt(sendAt, messageToSendAt));
                            }
                            break;
                        // reject
                        case {} type when type.ToUpper().Contains("DECLINENOBADGE"):
                            eventType = "REJECT";
                            break;
                        case {} type when type.ToUpper().Contains("DECLINENOTIMEZONE"):
                            eventType = "REJECT";
                            break;
                        case {} type when type.ToUpper().Contains("DECLINELOCKDOWN"):
                            eventType = "REJECT";
                            break;
                        default:
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, $"Processing UNKNOWN Event Output: " + eventType);
                            break;
                    }

                    // Missing credential and display name become empty fields rather than null
                    // text.
                    var userId = eventMessage.UserId.ToString();
                    var credentialValue = eventMessage.CredentialValue ?? "";
                    var displayname = eventMessage.DisplayName ?? "";
                    DateTime eventTime;
                    if (eventMessage.CTime.Month > 0)
                    {
                        eventTime = eventMessage.CTime;

                        string timezoneId = eventMessage.TimezoneId;
                        // A label such as "EST |x" splits into "EST " and "x"; the first part is
                        // longer than two characters, so its last character is dropped, giving
                        // "EST". A label without "|" is used whole. A null TimezoneId throws here
                        // and ends in the catch below.
                        string[] timezoneId_split = timezoneId.Split('|');
                        if (timezoneId_split.Length > 1 && timezoneId_split[0].Length > 2)
                            timezoneId = timezoneId_split[0].Substring(0, timezoneId_split[0].Length - 1);
                        var utcNow = DateTime.UtcNow;
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz2, "Received: " + eventTime.ToShortDateString() + " " + eventTime.ToLongTimeString());
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz2, "Received: " + eventMessage.TimezoneId);

                        // A label not in the table, or no table, takes this computer's
                        // standard-time offset.
                        double hourDiffGreenwich_Default = TimeZoneInfo.Local.BaseUtcOffset.TotalHours;
                        double hourDiffGreenwich_FromData = GetTimezoneTabHours(timezoneId, hourDiffGreenwich_Default);
                        
                        double hourDiffGreenwichAdd = hourDiffGreenwich_FromData;

                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz2, $"RcvAdd({hourDiffGreenwichAdd}): {eventTime.AddHours(hourDiffGreenwichAdd).ToShortDateString()} {eventTime.AddHours(hourDiffGreenwichAdd).ToLongTimeString()}");
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz3, "utcNow__: " + utcNow.ToShortDateString() + " " + utcNow.ToLongTimeString());
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz3, "-----MELRAVIA sends in a 'time' and a 'timezone' ... (that is, 'HourDifference to greenwich')");

                        DateTime now = DateTime.Now;
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz2, "DatTmNow: " + now.ToShortDateString() + " " + now.ToLongTimeString());
                        var localOffset = TimeZoneInfo.Local.GetUtcOffset(now);
                        // Only the table offset moves the event time; this local offset and the
                        // difference below go to the trace lines alone.
                        double hourDiffGreenwich_FromHere = localOffset.TotalHours;
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz3, string.Format("hourDiffFrom_Data = {0:F4}", hourDiffGreenwich_FromData ));
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz3, string.Format("hourDiffFrom_Here = {0:F4}", hourDiffGreenwich_FromHere));
                        double hourDiffGreenwich_FromDataToHere = hourDiffGreenwich_FromData - hourDiffGreenwich_FromHere;
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz3, string.Format("[?]hourDiffFrom_DataToHere = {0:F4}", hourDiffGreenwich_FromDataToHere));

                        // Example: a CTime of 14:00 with a table offset of -5 gives 09:00 before
                        // any daylight saving hour is added.
                        eventTime = eventTime.AddHours(hourDiffGreenwich_FromData);

                        var systemTimeZoneIdx = -1;
                        // The cached index is reused only for the same label and only while it is
                        // still inside the system time-zone list.
                        if (_systemTimeZoneWithIndex.TimezoneStrData == timezoneId && _systemTimeZoneWithIndex.SystemTimeZoneIdx >= 0 &&
                            _systemTimeZoneWithIndex.SystemTimeZoneIdx < TimeZoneInfo.GetSystemTimeZones().Count)
                        {
                            systemTimeZoneIdx = _systemTimeZoneWithIndex.SystemTimeZoneIdx;
                        }
                        else
                        {
                            // Otherwise the first word of the label, lower-cased, is compared with
                            // the first word of each system zone's StandardName, so "eastern"
                            // matches "Eastern Standard Time". The first match is cached; with no
                            // match the index stays -1 and nothing is cached.
                            var timezoneId_split_lower = timezoneId.ToLower();
                            var timezoneId_split_SplitAtSpace = timezoneId_split_lower.Split(' ');
                            for (var i = 0; i < TimeZoneInfo.GetSystemTimeZones().Count; i++)
                            {
                                var standardName = TimeZoneInfo.GetSystemTimeZones()[i]?.StandardName;
                                if (standardName != null)
                                {
                                    var standardName_split_SplitAtSpace = standardName.Split(' ');
                                    if (timezoneId_split_SplitAtSpace[0] == standardName_split_SplitAtSpace[0].ToLower())
                                    {
                                        systemTimeZoneIdx = i;

                                        _systemTimeZoneWithIndex.TimezoneStrData = timezoneId;
                                        _systemTimeZoneWithIndex.SystemTimeZoneIdx = systemTimeZoneIdx;
                                        break;
                                    }
                                }
                            }
                        }

                        // A matched zone is asked about eventTime; with no match, the local zone
                        // is asked about the current time. The result is stored in
                        // FrmMain.DaylightSavings and shown in the form's check box.
                        FrmMain.DaylightSavings = systemTimeZoneIdx >= 0 ? TimeZoneInfo.GetSystemTimeZones()[systemTimeZoneIdx].IsDaylightSavingTime(eventTime) : TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetCheckBoxTzGridDaylightSavingsDeletegate, FrmMain.DaylightSavings);
                        
                        if (FrmMain.DaylightSavings)
                        {
                                // Example: the 09:00 from above becomes 10:00 when the zone
                                // reports daylight saving time.
                                eventTime = eventTime.AddHours(1);
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, _dbugTz2, "DaylightSavings: " + eventTime.ToShortDateString() + " " + eventTime.ToLongTimeString());
                        }
                    }
                    else
                    {
                        eventTime = DateTime.Now;
                    }

                    // Only the mapped ADMIT type gets the long form: user 15, credential "A1" and
                    // name "Guest" at door "Lobby" give
                    // "<d><t><ADMIT><Lobby><A1><Guest><15><15.jpg>|", while any other type gives,
                    // for example, "<d><t><UNLOCKED><Lobby><15>|".
                    if (eventType.ToUpper() == "ADMIT")
                    {
                        failureContext = "failed to build \"ADMIT\" message";
                        messageOutServerConnection = DateAndTime(eventTime) + "<" + eventType.ToUpper() + "><" + ap + "><" + credentialValue + "><" + displayname + "><" + userId + "><" + userId + ".jpg>|";
                    }
                    else
                    {
                        failureContext = "failed to build \"messageOut\"";
                        messageOutServerConnection = DateAndTime(eventTime) + "<" + eventType.ToUpper() + "><" + ap + "><" + userId + ">|";
                    }
                }
                failureContext = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");
                // As in the alert handler, a null writer means the line is logged as outgoing but
                // not written.
                _streamWriter?.Write(messageOutServerConnection);
                _streamWriter?.Flush();
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "Outgoing: " + messageOutServerConnection);
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "Exception occurred " + failureContext + "." + Environment.NewLine + e.Message);
                CloseTcpClient();
            }
        }

        return messageOutServerConnection;
    }

    /// <summary>
    /// Parses any JSON text and writes it back indented for logging; text that is not JSON makes
    /// Newtonsoft throw.
    /// </summary>
    public static string PrettifyJson(string json)
    {
        var parsedJson = JsonConvert.DeserializeObject(json);
        return JsonConvert.SerializeObject(parsedJson, Formatting.Indented);
    }

    /// <summary>
    /// Collects the text inside each &lt;...&gt; pair of a peer line into up to 30 slots and sets
    /// countFilled to the number of slots written, ignoring text outside brackets. The pass that
    /// finds no further '&lt;' still writes one empty slot, so "&lt;a&gt;&lt;b&gt;|" gives "a",
    /// "b", "" with countFilled 3. An unclosed "&lt;c" at the end takes the rest of the line as the
    /// last field.
    /// </summary>
    public static string[] serverMessage_Split(string serverMessage, ref int countFilled)
    {
        countFilled = 0;

        string[] serverMessage_Split = new string[30];

        var lastEndIndex = -1;
        var indexOfStart = 0;

        // The loop stops after the slot in which no '<' or no closing '>' was found, or after 30
        // slots.
        for (int indexOfEnd = 0, field = 0; field < serverMessage_Split.Length && indexOfStart > -1 && indexOfEnd > -1; field++)
        {
            var fieldText = "";
            // Only the thirtieth slot repeats: it keeps taking pairs to the end of the line and
            // joins them with spaces, so a line with 32 fields ends with "f30 f31 f32" in slot 29.
            do
            {
                // Positions are found in substrings and converted back to positions in the whole
                // line: for "<a><b>", the second pass finds '<' at 0 past index 2, so startIndex
                // is 3 and lastEndIndex is 5, giving "b".
                indexOfStart = serverMessage.Substring(lastEndIndex + 1).IndexOf("<", StringComparison.Ordinal);
                indexOfEnd = -1;
                if (indexOfStart >= 0)
                {
                    var startIndex = indexOfStart + lastEndIndex + 1;
                    indexOfEnd = serverMessage.Substring(startIndex + 1).IndexOf(">", StringComparison.Ordinal);
                    string part;
                    if (indexOfEnd >= 0)
                    {
                        lastEndIndex = indexOfEnd + startIndex + 1;
                        part = serverMessage.Substring(startIndex + 1, lastEndIndex - startIndex - 1);
                    }
                    else
                    {
                        part = serverMessage.Substring(startIndex + 1);
                    }

                    // An empty pair "<>" adds nothing, so its slot stays empty.
                    if (part.Length > 0)
                    {
                        fieldText = fieldText.Length > 0 ? fieldText + " " + part : fieldText + part;
                    }
                }
            } while (field == serverMessage_Split.Length - 1 && indexOfStart > -1 && indexOfEnd > -1);

            serverMessage_Split[field] = fieldText;
            countFilled = field + 1;
        }

        return serverMessage_Split;
    }

    /// <summary>
    /// Reads characters, not bytes, until the buffer holds bufsize characters, the app closes, or
    /// no new data has arrived within the current timeout. The first wait uses timeoutMillisec;
    /// after each read the clock restarts and the wait becomes ForAcm.ReadbytMilsec. cbufLen
    /// returns the count read, and a bufsize of 0 returns an empty string at once.
    /// </summary>
    public static string ReadByteByByte(NetworkStream stream, StreamReader reader, int bufsize, int timeoutMillisec, ref int cbufLen)
    {
        var buf = new char[bufsize];
        var stopTime = DateTime.Now;
        cbufLen = 0;
        while (stopTime.AddMilliseconds(timeoutMillisec) >= DateTime.Now && cbufLen < bufsize && !FrmMain.AppClosing)
        {

            if (stream.DataAvailable)
            {
                var numBytesRead = reader.Read(buf, cbufLen, bufsize - cbufLen);
                cbufLen += numBytesRead;
                stopTime = DateTime.Now;
                timeoutMillisec = ForAcm.ReadbytMilsec;
            }
            else
            {
                // With no data, the loop polls about every 98 ms, so the timeout is kept only to
                // that resolution; a 1000 ms timeout with no data returns "" after about eleven
                // polls.
                Thread.Sleep(98);
            }
        }
        return new string(buf, 0, cbufLen);
    }

    /// <summary>
    /// Formats a time as "&lt;date&gt;&lt;time&gt;" with the culture's short date and a 24-hour
    /// clock, so 2:05:09 PM is written as "14:05:09". With CheckBoxOutputSysDate set, the argument
    /// is ignored and the current local time is used.
    /// </summary>
    public static string DateAndTime(DateTime dateTimeNow)
    {
        if (FrmMain.CheckBoxOutputSysDate)
        {
            dateTimeNow = DateTime.Now;
        }
        var dateStr = dateTimeNow.ToShortDateString();
        var timeStr = dateTimeNow.ToString("HH:mm:ss");

        return "<" + dateStr + "><" + timeStr + ">";
    }

    /// <summary>
    /// Shifts a UTC time to local time by its distance from the current UTC time: a value one hour
    /// before UtcNow becomes DateTime.Now minus one hour. The current local offset is applied, even
    /// to a time on the other side of a daylight saving change.
    /// </summary>
    private static DateTime UTimeToLocalTime(DateTime universalTime)
    {
        var timeDiff = (universalTime - DateTime.UtcNow);
        return DateTime.Now.AddSeconds(timeDiff.TotalSeconds);
    }
}
