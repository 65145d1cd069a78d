/*
 * Tests the HttpCacheService singleton's ExecuteWithPolicies with fake requests. Answers builds a
 * request delegate that returns scripted responses in turn and appends to a list on every run, so
 * a test can count how many times the cache and retry policies let the request through. Keys such
 * as "/users/0", "GetTenant" and "PingPureAccess" decide which FromCache reader later sees a kept
 * response. The instance is process-wide, so it is cleared both when each test starts and when it
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using PANRServ.Service.PureAccess;
using RestSharp;
using Xunit;

namespace PANRServ.Tests
{
    public class HttpCacheServiceTests : IDisposable
    {
        /// <summary>
        /// Instance is one object shared by every test, which is why it is cleared at both ends.
        /// </summary>
        private readonly HttpCacheService _cache = HttpCacheService.Instance;

        public HttpCacheServiceTests()
        {
            _cache.ClearCache();
        }

        public void Dispose()
        {
            _cache.ClearCache();
        }

        /// <summary>
        /// Content defaults to "[]", an empty JSON list, for responses whose body a test doesn't
        /// read.
        /// </summary>
        private static IRestResponse Response(HttpStatusCode status, string content = "[]") =>
            new RestResponse { StatusCode = status, Content = content };

        /// <summary>
        /// A request that gives the answers in turn and counts how often it ran.
        /// </summary>
        private static Func<IRestResponse> Answers(List<int> calls, params Func<IRestResponse>[] answers) =>
            () =>
            {
                // Appends the current count, so after the add, Count is the number of runs so far.
                calls.Add(calls.Count);
                // The index is clamped to the last scripted answer: with four answers the fifth
                // run repeats the fourth, and with one answer every run gets it.
                return answers[Math.Min(calls.Count - 1, answers.Length - 1)].Invoke();
            };

        [Fact]
        public void ExecuteWithPolicies_AnswersFromTheCacheOnceASuccessIsKept()
        {
            var calls = new List<int>();
            var request = Answers(calls, () => Response(HttpStatusCode.OK, "[1]"));

            var first = _cache.ExecuteWithPolicies(request, "/users/0");
            var second = _cache.ExecuteWithPolicies(request, "/users/0");

            // The second call never ran the request and returned the very same response object
            // from the cache.
            Assert.Single(calls);
            Assert.Same(first, second);

            // Removing the entry for the key forces the next call to run the request again, making
            // two runs in all.
            _cache.RemoveCacheEntry("/users/0");
            _cache.ExecuteWithPolicies(request, "/users/0");
            Assert.Equal(2, calls.Count);
        }

        [Fact]
        public void ExecuteWithPolicies_RetriesServerErrorsNoAnswerAndExceptions()
        {
            var calls = new List<int>();
            // Scripts a 503, a status of 0 (no answer at all), a thrown WebException, and then a
            // 202.
            var request = Answers(calls,
                () => Response(HttpStatusCode.ServiceUnavailable),
                () => Response(0),
                () => throw new WebException("reset"),
                () => Response(HttpStatusCode.Accepted));

            var response = _cache.ExecuteWithPolicies(request, "GetTenant");

            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
            // All four runs happened, so each of the first three outcomes led to a retry and the
            // 202 was returned.
            Assert.Equal(4, calls.Count);
        }

        [Fact]
        public void ExecuteWithPolicies_NeitherRetriesNorKeepsARefusal()
        {
            var calls = new List<int>();
            var request = Answers(calls, () => Response(HttpStatusCode.Unauthorized));

            _cache.ExecuteWithPolicies(request, "PingPureAccess");
            var second = _cache.ExecuteWithPolicies(request, "PingPureAccess");

            Assert.Equal(HttpStatusCode.Unauthorized, second.StatusCode);
            // Two runs for two calls: the 401 was neither retried nor kept in the cache.
            Assert.Equal(2, calls.Count);
            // A refused PingPureAccess response gives no signed-in user id, so the reader returns
            // 0.
            Assert.Equal(0, _cache.GetUserIdFromCache());
        }

        [Fact]
        public void FromCacheReaders_JoinListPagesAndReadTenantAndSignedInUser()
        {
            // With nothing cached, the list and tenant readers return null rather than empty
            // values.
            Assert.Null(_cache.GetAccessPointsFromCache());
            Assert.Null(_cache.GetUsersFromCache());
            Assert.Null(_cache.GetTenantFromCache());

            // Two access point pages under the offset keys 0 and 500 are joined into one list.
            _cache.ExecuteWithPolicies(() => Response(HttpStatusCode.OK, "[{\"Id\":1,\"Name\":\"Front\",\"Model\":\"RC_03\"}]"), "/accessPoints/0");
            _cache.ExecuteWithPolicies(() => Response(HttpStatusCode.OK, "[{\"Id\":2,\"Name\":\"Back\",\"Model\":\"NDE\"}]"), "/accessPoints/500");
            // Single-item keys such as "/accessPoint/3" and "/user/12" are not part of the joined
            // lists, as the ids {1, 2} and the one user below show.
            _cache.ExecuteWithPolicies(() => Response(HttpStatusCode.OK, "{\"Id\":3,\"Name\":\"Single\"}"), "/accessPoint/3");
            _cache.ExecuteWithPolicies(() => Response(HttpStatusCode.OK, "[{\"Id\":11,\"FirstName\":\"Ann\"}]"), "/users/0");
            _cache.ExecuteWithPolicies(() => Response(HttpStatusCode.OK, "{\"Id\":12,\"FirstName\":\"Single\"}"), "/user/12");
            _cache.ExecuteWithPolicies(() => Response(HttpStatusCode.OK, "{\"Id\":42,\"Name\":\"Tenant A\"}"), "GetTenant");
            _cache.ExecuteWithPolicies(() => Response(HttpStatusCode.OK, "{\"Id\":7,\"FirstName\":\"Signed\"}"), "PingPureAccess");

            var accessPoints = _cache.GetAccessPointsFromCache();
            // The ids are sorted before comparing, so the order in which pages are joined doesn't
            // matter.
            Assert.Equal(new long[] { 1, 2 }, accessPoints.ConvertAll(ap => ap.Id).OrderedArray());
            Assert.Equal("Ann", Assert.Single(_cache.GetUsersFromCache()).FirstName);
            Assert.Equal("Tenant A", _cache.GetTenantFromCache().Name);
            // The signed-in user's id, 7, is read from the body kept under "PingPureAccess".
            Assert.Equal(7, _cache.GetUserIdFromCache());

            // Clearing returns every reader to its empty answer: null for lists and 0 for the user
            // id.
            _cache.ClearCache();
            Assert.Null(_cache.GetAccessPointsFromCache());
            Assert.Equal(0, _cache.GetUserIdFromCache());
        }
    }

    internal static class TestExtensions
    {
        /// <summary>
        /// Sorts the list in place, so the caller's list is changed as well as copied to the
        /// returned array.
        /// </summary>
        public static long[] OrderedArray(this List<long> values)
        {
            values.Sort();
            return values.ToArray();
        }
    }
}
