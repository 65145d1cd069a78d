/*
 * Builds PureAccessService through BaseTest with its DAO replaced by ListDao. RegisterInterfaces
 * puts ListDao in the Unity container, so InitializeService resolves the service over plain lists.
 * ListDao answers with OK responses whose JSON bodies are slices of its lists. It also records
 * page offsets, id-slice sizes and status requests, so the tests can check how the service pages
 * and chunks its calls. ListDao members the tests don't reach throw NotSupportedException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Service.PureAccess;
using Newtonsoft.Json;
using RestSharp;
using Test;
using Unity;
using Xunit;

namespace PANRServ.Tests
{
    /// <summary>
    /// PureAccessService built by BaseTest over a DAO that answers from lists, as the service's
    /// REST endpoints would.
    /// </summary>
    public class PureAccessServiceTests : BaseTest<PureAccessService>
    {
        private readonly ListDao _dao = new ListDao();

        public override void RegisterInterfaces()
        {
            // Registering the instance makes the service use this very ListDao, so its recorded
            // calls can be read after the service runs.
            Container.RegisterInstance<IPureAccessDao>(_dao);
        }

        [Fact]
        public void GetUsers_RequestsPagesUntilOneIsShort()
        {
            // 503 users in pages of 500: the page at offset 0 is full, and the page at offset 500
            // holds 3. Being shorter than 500, that second page ends the paging.
            _dao.Users = Enumerable.Range(1, 503).Select(i => new { Id = i, FirstName = "F" + i, LastName = "L" + i }).ToList<object>();

            var users = InitializeService().GetUsers();

            Assert.Equal(503, users.Count);
            Assert.Equal(new[] { 0, 500 }, _dao.UserOffsets);
            Assert.Equal("F503", users.Last().FirstName);
        }

        [Fact]
        public void GetUsersAndImages_RequestsEverySliceOfIdsEvenAfterAShortPage()
        {
            // User 3 is left out, so the first 50-id slice returns only 49 users. The service
            // still asks for the slices of 50 and 20 that follow, giving 119 users in all.
            _dao.Users = Enumerable.Range(1, 120).Where(i => i != 3).Select(i => new { Id = i, FirstName = "F" + i }).ToList<object>();

            var users = InitializeService().GetUsersAndImages(Enumerable.Range(1, 120).Select(i => (long)i).ToList());

            Assert.Equal(119, users.Count);
            Assert.Equal(new[] { 50, 50, 20 }, _dao.UserIdSlices);
        }

        [Fact]
        public void GetAccessPoints_KeepsOwnAndWirelessDoorsAndAppliesStatusesInChunks()
        {
            // Of 600 doors, every twelfth is SCHLAGE_RC (50 doors); the other even ones are NDE
            // and the odd ones RC_03.
            _dao.AccessPoints = Enumerable.Range(1, 600)
                .Select(i => new { Id = i, Name = "Door " + i, Model = i % 12 == 0 ? "SCHLAGE_RC" : i % 2 == 0 ? "NDE" : "RC_03" })
                .ToList<object>();

            var accessPoints = InitializeService().GetAccessPoints();

            // 600 doors less the 50 SCHLAGE_RC ones leaves 550.
            Assert.Equal(550, accessPoints.Count);
            Assert.DoesNotContain(accessPoints, ap => ap.Id % 12 == 0);
            // Statuses for the 550 kept doors are asked for in chunks of at most 500: one of 500,
            // then one of 50.
            Assert.Equal(new[] { 500, 50 }, _dao.StatusRequests.Select(ids => ids.Count));
            // The LOCKED status that ListDao gives every door is applied to the door's LockStatus.
            Assert.Equal("LOCKED", accessPoints.Single(ap => ap.Id == 599).LockStatus);
            Assert.True(accessPoints.Single(ap => ap.Id == 2).IsConnected);
        }

        private class ListDao : IPureAccessDao
        {
            public List<object> Users = new List<object>();
            public List<object> AccessPoints = new List<object>();
            /// <summary>
            /// These three lists record the calls the service makes, for the assertions.
            /// </summary>
            public readonly List<int> UserOffsets = new List<int>();
            public readonly List<int> UserIdSlices = new List<int>();
            public readonly List<List<long>> StatusRequests = new List<List<long>>();

            private static IRestResponse Ok(object body) =>
                new RestResponse { StatusCode = HttpStatusCode.OK, Content = JsonConvert.SerializeObject(body) };

            /// <summary>
            /// Returns up to 500 items from the offset, which matches the page size the service
            /// steps by.
            /// </summary>
            private static IRestResponse Page(List<object> items, int offset) => Ok(items.Skip(offset).Take(500));

            public IRestResponse GetUsers(int offset, List<long> userIds, bool invalidateCache = false)
            {
                UserOffsets.Add(offset);
                return Page(Users, offset);
            }

            public IRestResponse GetUsersAndImages(int offset, List<long> userIds, bool invalidateCache = false)
            {
                UserIdSlices.Add(userIds.Count);
                // The items are anonymous objects, so each Id is read through a JObject to match
                // it against the requested slice.
                return Ok(Users.Where(user => userIds.Contains((long)Newtonsoft.Json.Linq.JObject.FromObject(user)["Id"])));
            }

            public IRestResponse GetAccessPoints(int offset, List<long> accessPointIds, bool invalidateCache = false) => Page(AccessPoints, offset);

            public IRestResponse GetAccessPointStatuses(List<long> accessPointIds)
            {
                StatusRequests.Add(accessPointIds.ToList());
                // Every requested id gets the same LOCKED, CLOSED, connected status.
                return Ok(accessPointIds.Select(id => new { AccessPointId = id, LockStatus = "LOCKED", OpenStatus = "CLOSED", IsConnected = true }));
            }

            public RestRequest GenerateRequest(string restEndPoint, Dictionary<string, string> parameters, Method method) => throw new System.NotSupportedException();
            public IRestResponse GetTenant(bool invalidateCache = false) => throw new System.NotSupportedException();
            public IRestResponse GetUser(long userId, bool invalidateCache = false) => throw new System.NotSupportedException();
            public IRestResponse GetUserAndImage(long userId, bool invalidateCache = false) => throw new System.NotSupportedException();
            public IRestResponse GetAccessPoint(long accessPointId, bool invalidateCache = false) => throw new System.NotSupportedException();
            public IRestResponse Admit(long accessPointId) => throw new System.NotSupportedException();
            public IRestResponse Unlock(long accessPointId) => throw new System.NotSupportedException();
            public IRestResponse LockDown(long accessPointId) => throw new System.NotSupportedException();
            public IRestResponse SetNormal(long accessPointId) => throw new System.NotSupportedException();
            public bool SetRequestTokens(string callerIdTag, bool invalidateCache = false) => throw new System.NotSupportedException();
        }
    }
}
