/*
 * Drives the Test service tab of the running app through its buttons and checks the text each one
 * leaves in the output box. Every test shares one RunningApp through the App collection, so door
 * states and cache contents changed here stay changed for later tests. For that reason the
 * cache-clearing test ends by signing in again.
 */
using PANRServ.Service.PureAccess;
using Xunit;

namespace PANRServ.Tests
{
    /// <summary>
    /// The buttons of the Test service tab, each showing the service's answer in the output box.
    /// </summary>
    [Collection("App")]
    public class ServiceTabTests
    {
        /// <summary>
        /// Shared app fixture, which xUnit hands to every class in the App collection.
        /// </summary>
        private readonly RunningApp _app;

        public ServiceTabTests(RunningApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Read again on each access, so each assertion sees the output left by the most recent
        /// click.
        /// </summary>
        private string Output => _app.Text("txtPureAccessOutput");

        [Fact]
        public void GetTenant_ShowsTheTenant()
        {
            _app.Click("btnGetTenant");

            Assert.Contains("Tenant Id: 42", Output);
            Assert.Contains("Tenant Name: Stand-in Tenant", Output);
        }

        [Fact]
        public void GetUser_ShowsTheUserAnUnknownIdFailsAndAnEmptyOrCancelledPromptDoesNothing()
        {
            // ClickAndAnswer also supplies the answer to the prompt the button opens; 101 is a
            // known user and 999 is not.
            _app.ClickAndAnswer("buttonPATestGetUser", "101");
            Assert.Contains("FirstName....: Ann", Output);

            _app.ClickAndAnswer("buttonPATestGetUser", "999");
            Assert.StartsWith("Get User failed - Error getting user", Output);

            // An empty answer and a cancelled prompt (null) both leave the output box empty, so
            // the earlier failure text does not remain.
            _app.ClickAndAnswer("buttonPATestGetUser", "");
            Assert.Equal("", Output);
            _app.ClickAndAnswer("buttonPATestGetUser", (string)null);
            Assert.Equal("", Output);
        }

        [Fact]
        public void GetUsersAndGetAccessPoints_ListWhatTheServiceHolds()
        {
            _app.Click("buttonPATestGetUsers");
            Assert.Contains("Users = 4", Output);
            Assert.Contains("LastName.....: Cole", Output);

            _app.Click("buttonTestGetAccesspoints");
            // The listing counts 4 access points and leaves out Gate Reader, while the cache test
            // below finds 5 in the cache.
            Assert.Contains("Access Points = 4", Output);
            Assert.DoesNotContain("Gate Reader", Output);
        }

        [Fact]
        public void GetAccessPoint_ShowsTheDoorWithItsStatusAndAnUnknownIdFails()
        {
            _app.ClickAndAnswer("buttonTestGetAccesspoint", "4");
            Assert.Contains("Name.......: Server Room", Output);
            Assert.Contains("LockStatus.: UNLOCKED", Output);
            Assert.Contains("IsConnected: False", Output);

            _app.ClickAndAnswer("buttonTestGetAccesspoint", "99");
            Assert.StartsWith("Get Access point failed - ", Output);
        }

        [Fact]
        public void DoorCommandButtons_ChangeTheDoorAndAnUnknownDoorFails()
        {
            // These steps run in order on door 2, and DoorStatus checks each one: Unlock gives
            // UNLOCKED, LockDown gives LOCKDOWN and SetNormal returns the door to LOCKED. Admit
            // reports success, but its status is not checked.
            _app.ClickAndAnswer("buttonTestUnlock", "2");
            Assert.Equal("Successful 'Unlock' of 2", Output);
            Assert.Equal("UNLOCKED", _app.DoorStatus(2));

            _app.ClickAndAnswer("buttonTestLockdown", "2");
            Assert.Equal("Successful 'LockDown' of 2", Output);
            Assert.Equal("LOCKDOWN", _app.DoorStatus(2));

            _app.ClickAndAnswer("buttonTestSetnormal", "2");
            Assert.Equal("Successful 'SetNormal' of 2", Output);
            Assert.Equal("LOCKED", _app.DoorStatus(2));

            _app.ClickAndAnswer("buttonTestAdmit", "2");
            Assert.Equal("Successful 'Admit' of 2", Output);

            // Door 99 is unknown, so the failure message replaces the success text.
            _app.ClickAndAnswer("buttonTestAdmit", "99");
            Assert.StartsWith("'Admit' failed - Error during admit", Output);
        }

        [Fact]
        public void ClearCache_EmptiesTheCacheAndLoadsDoorsAndUsersAgain()
        {
            try
            {
                _app.Click("btnClearCache");

                // After clearing, the tenant stays empty while doors and users are loaded again,
                // with the same counts the sign-in test expects.
                Assert.Null(HttpCacheService.Instance.GetTenantFromCache());
                Assert.Equal(5, HttpCacheService.Instance.GetAccessPointsFromCache().Count);
                Assert.Equal(4, HttpCacheService.Instance.GetUsersFromCache().Count);
            }
            finally
            {
                // The relay needs the tenant and the signed-in user, which only a new sign-in loads again.
                _app.Click("btnGetTenant");
                // A fresh Creator must connect again, so later tests in the collection run against
                // a signed-in app.
                Assert.True(new Melravia.PureAccess.ADPod.Core.Creator().Create<Melravia.PureAccess.ADPod.Core.PureAccess.IPureAccessFacade>().TestConnection());
            }
        }
    }
}
