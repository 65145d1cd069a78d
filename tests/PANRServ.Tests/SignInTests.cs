/*
 * Checks what the app's start-up sign-in leaves in the cache and the log, and how sign-in reacts
 * to bad settings. Tests that need other settings build their own Creator, put an altered
 * ILocalConfigDao into its Unity container and resolve the facade or DAO from it. This leaves the
 * shared app's configuration untouched.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Melravia.PureAccess.ADPod.Core;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Data;
using PANRServ.Service.PureAccess;
using Unity;
using Xunit;

namespace PANRServ.Tests
{
    [Collection("App")]
    public class SignInTests
    {
        private readonly RunningApp _app;

        public SignInTests(RunningApp app)
        {
            _app = app;
        }

        [Fact]
        public void Start_SignsInPreloadsTenantDoorsAndUsersAndOpensTheWebsocket()
        {
            // User 7 and tenant 42 come from the start-up sign-in. The start log must show the
            // tenant, door-status and user requests and the websocket connection.
            Assert.Equal(7, HttpCacheService.Instance.GetUserIdFromCache());
            Assert.Equal(42, HttpCacheService.Instance.GetTenantFromCache().Id);
            Assert.Equal(5, HttpCacheService.Instance.GetAccessPointsFromCache().Count);
            Assert.Equal(4, HttpCacheService.Instance.GetUsersFromCache().Count);
            var log = _app.StartLog;
            Assert.Contains("GET Request.Resource: /api/v0/activedirectory/getTenantForActiveDirectoryByUser", log);
            Assert.Contains("GET Request.Resource: /api/v2/accesspoints/status", log);
            Assert.Contains("GET Request.Resource: /api/v2/users", log);
            Assert.Contains("WebSocket (for events) CONNECTING to wss://localhost:", log);
            // The second item of the status strip must end with On. A missing control, or one of
            // another type, yields an empty string and fails the check.
            Assert.EndsWith(" On", _app.OnUi(() => _app.Form.Controls.Find("statusStrip1", true)[0] is System.Windows.Forms.StatusStrip strip ? strip.Items[1].Text : ""));
        }

        [Fact]
        public void WrongPassword_IsRefusedAndTheLogTabShowsIt()
        {
            var creator = new Creator();
            var wrongConfig = creator.Create<ILocalConfigDao>();
            wrongConfig.LocalConfig.PaPassword = "not-the-password";
            // RegisterInstance makes Unity resolve this altered config from this container, so
            // only objects created through this creator use the wrong password.
            creator.Container.RegisterInstance(wrongConfig);
            try
            {
                // TestConnection must return false, and the text returned by LogOf must contain
                // the refused token request.
                var log = _app.LogOf(() => Assert.False(creator.Create<IPureAccessFacade>().TestConnection()));

                Assert.Contains("[SetRequestTokens] Response FAILED: \"Bad credentials", log);
            }
            finally
            {
                // Signing in again with the unaltered config must succeed, and afterwards the
                // cached user id is still 7.
                Assert.True(new Creator().Create<IPureAccessFacade>().TestConnection());
            }
            Assert.Equal(7, HttpCacheService.Instance.GetUserIdFromCache());
        }

        [Fact]
        public void PlainHttpUrl_IsRefusedAndLaterRequestsCarryNoCredentials()
        {
            var listener = new HttpListener();
            // A plain HTTP listener on a free port acts as the server, so the test can inspect
            // what the DAO sends.
            var port = RunningApp.FreePort();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            try
            {
                var creator = new Creator();
                var httpConfig = creator.Create<ILocalConfigDao>();
                httpConfig.LocalConfig.PaUrl = $"http://localhost:{port}";
                creator.Container.RegisterInstance(httpConfig);
                var dao = creator.Create<IPureAccessDao>();
                // Token setup against an http URL must fail.
                Assert.False(dao.SetRequestTokens("test"));

                // Admit runs on another task so the test can answer it from the listener. The
                // 20-second bound keeps the test from hanging if no request arrives.
                var admit = Task.Run(() => dao.Admit(1));
                var context = listener.GetContextAsync();
                Assert.True(context.Wait(TimeSpan.FromSeconds(20)));
                // The request must carry no Authorization header, and the 404 reply then makes
                // Admit throw.
                Assert.Null(context.Result.Request.Headers["Authorization"]);
                context.Result.Response.StatusCode = 404;
                context.Result.Response.Close();
                Assert.ThrowsAny<Exception>(() => admit.GetAwaiter().GetResult());
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
