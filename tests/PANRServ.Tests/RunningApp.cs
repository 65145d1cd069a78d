using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using PANRServ.PaSrvrConn;
using Newtonsoft.Json.Linq;
using Melravia.PureAccess.ADPod.Data;
using Xunit;

namespace PANRServ.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<RunningApp>
    {
    }

    /// <summary>
    /// The program as a user starts it after saving the stand-in's settings: one FrmMain on its own
    /// UI thread for the whole run, the stand-in (stubs/AccessControlStandIn, started by test.sh) as
    /// the service, and a TCP listener of the test's own as the local system's output port.
    /// </summary>
    public sealed class RunningApp : IDisposable
    {
        public const string InputUser = "acm";
        public const string InputPass = "secret1";
        public static readonly string StandInUrl = Environment.GetEnvironmentVariable("STANDIN_URL") ?? "https://localhost:8443";

        public readonly JObject StandInData;
        public readonly string WorkFolder;
        public readonly string ImageFolder;
        public readonly int InputPort = FreePort();
        public readonly OutputListener Output = new OutputListener();
        public FrmMain Form { get; private set; }

        /// <summary>
        /// The Log tab as it stood once the program had started and subscribed.
        /// </summary>
        public string StartLog { get; private set; }
        private readonly Thread _uiThread;

        public RunningApp()
        {
            var binFolder = AppDomain.CurrentDomain.BaseDirectory;
            var root = binFolder;
            while (!File.Exists(Path.Combine(root, "PANRServ.slnx"))) root = Path.GetDirectoryName(root);
            StandInData = JObject.Parse(File.ReadAllText(Path.Combine(root, "stubs", "AccessControlStandIn", "data.json")));

            // Mono keeps user settings under XDG_DATA_HOME: the run gets its own, empty one.
            var home = Path.Combine(Path.GetTempPath(), "panrserv-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            WorkFolder = Directory.CreateDirectory(Path.Combine(home, "work")).FullName;
            ImageFolder = Directory.CreateDirectory(Path.Combine(home, "images")).FullName;
            Program.ThisBaseDir = WorkFolder;

            KeepTheClientConfigurationSystem();

            // Saved as the Config tab's Save Settings saves them.
            var config = new LocalConfigDao();
            config.LocalConfig.PaUrl = StandInUrl;
            config.LocalConfig.PaUsername = (string)StandInData["User"];
            config.LocalConfig.PaPassword = (string)StandInData["Password"];
            config.LocalConfig.InputPort = InputPort.ToString();
            config.LocalConfig.InputUser = InputUser;
            config.LocalConfig.InputPass = InputPass;
            config.LocalConfig.InputImgPath = ImageFolder;
            config.LocalConfig.OutputPort = Output.Port.ToString();
            config.LocalConfig.LogLevel = "5";
            config.SaveLocalConfig();

            // As Program.Main does before it creates the form, from the program's own configuration.
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(binFolder, "PANRServ.exe.config")));
            var shown = new ManualResetEventSlim();
            _uiThread = new Thread(() =>
            {
                Form = new FrmMain();
                Form.Shown += (sender, e) => shown.Set();
                Application.Run(Form);
            }) { IsBackground = true };
            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.Start();
            Assert.True(shown.Wait(TimeSpan.FromSeconds(90)), "FrmMain was not shown");
            Assert.True(WaitFor(() => LogText.Contains("RECEIVED: Websocket Stomp Message ... CONNECTED"), 30), "no websocket: " + LogText);
            // The four SUBSCRIBE frames follow CONNECT after three seconds.
            Assert.True(WaitFor(() => Publish("access-points-connected", new { AccessPointId = 4 }) == 1, 15), "not subscribed");
            StartLog = LogText;
        }

        /// <summary>
        /// Mono's System.Web, which RestSharp loads with its first query string, swaps the
        /// configuration system for an HttpConfigurationSystem. In the program's own (default)
        /// AppDomain the settings still open as before, but in xunit's AppDomain the swapped system
        /// no longer reads this domain's configuration, so the settings provider of App.config is
        /// lost. The swap is made to happen here, and the client system is put back.
        /// </summary>
        private static void KeepTheClientConfigurationSystem()
        {
            System.Configuration.ConfigurationManager.GetSection("configProtectedData");
            var field = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var clientSystem = field.GetValue(null);
            var request = new RestSharp.RestRequest("standin/health", RestSharp.Method.GET);
            request.AddQueryParameter("swap", "now and here");
            new RestSharp.RestClient(StandInUrl).Execute(request);
            field.SetValue(null, clientSystem);
        }

        public string LogText => OnUi(() => Form.TextBoxLogText);

        public T OnUi<T>(Func<T> func) => (T)Form.Invoke(func);

        public void OnUi(Action action) => Form.Invoke(action);

        public T Find<T>(string name) where T : Control => OnUi(() => (T)Form.Controls.Find(name, true).Single());

        public string Text(string name) => OnUi(() => Find<Control>(name).Text);

        public void SetText(string name, string text) => OnUi(() => Find<Control>(name).Text = text);

        /// <summary>
        /// Brings the control's tab to the front, as a user must before using it, and returns it.
        /// </summary>
        public Button Show(string name) => OnUi(() =>
        {
            var button = Find<Button>(name);
            for (Control parent = button.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
            }
            return button;
        });

        /// <summary>
        /// Raises a control's event as the user's action does, for example "OnLeave" when the
        /// focus leaves a box.
        /// </summary>
        public void Raise(string name, string onEvent) => OnUi(() =>
        {
            var control = Find<Control>(name);
            control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null)
                .Invoke(control, new object[] { EventArgs.Empty });
        });

        public void Click(string name)
        {
            var button = Show(name);
            OnUi(() => button.PerformClick());
        }

        /// <summary>
        /// Clicks a button, answers the dialogs it opens in turn (text for a prompt, where null
        /// cancels it, or the caption of a message box's button) and waits until the click is handled.
        /// </summary>
        public void ClickAndAnswer(string name, params string[] answers)
        {
            var button = Show(name);
            var click = Form.BeginInvoke(new Action(() => button.PerformClick()));
            foreach (var answer in answers)
            {
                Form dialog = null;
                Assert.True(WaitFor(() => (dialog = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible))) != null, 10), "no dialog for " + answer);
                OnUi(() =>
                {
                    if (dialog is MXPBridge.MessageBoxCp)
                    {
                        if (answer != null) dialog.Controls.Find("textBoxMain", true).Single().Text = answer;
                        ((Button)dialog.Controls.Find(answer != null ? "buttonOkay" : "buttonCancel", true).Single()).PerformClick();
                    }
                    else
                    {
                        dialog.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == answer).PerformClick();
                    }
                });
                Assert.True(WaitFor(() => !OnUi(() => Application.OpenForms.Cast<Form>().Contains(dialog) && dialog.Visible), 10));
            }
            Assert.True(click.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(90)), "the click was not handled");
            Form.EndInvoke(click);
        }

        /// <summary>
        /// Log lines added while the action runs.
        /// </summary>
        public string LogOf(Action action)
        {
            var before = LogText.Length;
            action();
            Thread.Sleep(300);
            var log = LogText;
            return log.Length >= before ? log.Substring(before) : log;
        }

        /// <summary>
        /// Publishes an event on the stand-in's control endpoint; returns the number of subscribers
        /// it reached.
        /// </summary>
        public int Publish(string topic, object body)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var answer = client.UploadString(StandInUrl + "/standin/events/" + topic, JsonConvert.SerializeObject(body));
                return (int)JObject.Parse(answer)["delivered"];
            }
        }

        /// <summary>
        /// Reads the stand-in's own API, as the service answers it now.
        /// </summary>
        public JToken StandIn(string path)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(StandInData["User"] + ":" + StandInData["Password"]));
                return JToken.Parse(client.DownloadString(StandInUrl + path));
            }
        }

        /// <summary>
        /// Sends the requests one after another on one connection to the basic input port, as the
        /// local system does, and returns each answer ("" when none came).
        /// </summary>
        public string[] Ask(params string[] requests) => AskWithin(25, requests);

        /// <summary>
        /// For a request that gets no answer: waits ten seconds for one.
        /// </summary>
        public string AskUnanswered(string request) => AskWithin(10, request).Single();

        private string[] AskWithin(int seconds, params string[] requests)
        {
            using (var client = new TcpClient("127.0.0.1", InputPort))
            {
                var stream = client.GetStream();
                return requests.Select(request =>
                {
                    var bytes = Encoding.GetEncoding(1252).GetBytes(request);
                    stream.Write(bytes, 0, bytes.Length);
                    return ReadAnswer(client, seconds);
                }).ToArray();
            }
        }

        public static string Logon(string request) => $"<LOGON><{InputUser}><{InputPass}>|{request}";

        /// <summary>
        /// Reads until the answer ends with its ACK, or nothing came in the seconds given, or nothing
        /// more for three seconds.
        /// </summary>
        private static string ReadAnswer(TcpClient client, int seconds)
        {
            var answer = new StringBuilder();
            var buffer = new byte[65536];
            var quiet = Stopwatch.StartNew();
            var total = Stopwatch.StartNew();
            while (total.Elapsed < TimeSpan.FromSeconds(30) && !answer.ToString().EndsWith("<ACK>|") &&
                   (answer.Length == 0 ? quiet.Elapsed < TimeSpan.FromSeconds(seconds) : quiet.Elapsed < TimeSpan.FromSeconds(3)))
            {
                if (client.Available > 0)
                {
                    var count = client.GetStream().Read(buffer, 0, buffer.Length);
                    answer.Append(Encoding.GetEncoding(1252).GetString(buffer, 0, count));
                    quiet.Restart();
                }
                else
                {
                    Thread.Sleep(50);
                }
            }
            return answer.ToString();
        }

        /// <summary>
        /// One status field of a door as the stand-in service holds it now.
        /// </summary>
        public string DoorStatus(long id, string field = "LockStatus") =>
            (string)StandIn("/api/v2/accesspoints/status?accessPointIds=" + id)[0][field];

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                if (condition()) return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            OnUi(() => Form.Close());
            _uiThread.Join(TimeSpan.FromSeconds(10));
            Output.Dispose();
        }
    }

    /// <summary>
    /// The local system's output port: keeps every '|'-ended line that reaches it.
    /// </summary>
    public sealed class OutputListener : IDisposable
    {
        public readonly int Port = RunningApp.FreePort();
        private readonly StringBuilder _received = new StringBuilder();
        private readonly System.Collections.Concurrent.ConcurrentBag<TcpClient> _clients = new System.Collections.Concurrent.ConcurrentBag<TcpClient>();
        private TcpListener _listener;

        public OutputListener()
        {
            Start();
        }

        public string Received
        {
            get { lock (_received) return _received.ToString(); }
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            var listener = _listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        _clients.Add(client);
                        new Thread(() => Read(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        private void Read(TcpClient client)
        {
            var buffer = new byte[8192];
            try
            {
                int count;
                var stream = client.GetStream();
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (_received) _received.Append(Encoding.UTF8.GetString(buffer, 0, count));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        public void Clear()
        {
            lock (_received) _received.Clear();
        }

        /// <summary>
        /// Waits for a received line that contains all the parts and returns it (without its '|'),
        /// or null.
        /// </summary>
        public string WaitForLine(int seconds, params string[] parts)
        {
            string line = null;
            RunningApp.WaitFor(() => (line = Lines.FirstOrDefault(l => parts.All(l.Contains))) != null, seconds);
            return line;
        }

        public string[] Lines => Received.Split('|').Where(line => line.Length > 0).ToArray();

        /// <summary>
        /// The local system goes away: the port closes and so does every connection to it.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            while (_clients.TryTake(out var client)) client.Close();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
