using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Common.Extensions;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Polly;
using RestSharp;

namespace PANRServ.Service.PureAccess
{
    /// <summary>
    /// The one response cache that every service shares. Entries stay until they are removed or the
    /// cache is cleared; only successful responses are kept.
    /// </summary>
    public class HttpCacheService
    {
        public static HttpCacheService Instance { get; } = new HttpCacheService();

        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// Retries a call that throws, gets no answer (status 0) or a 5xx status, three times after
        /// 200, 400 and 600 ms.
        /// </summary>
        private readonly Policy<IRestResponse> _retryPolicy = Policy
            .Handle<Exception>()
            .OrResult<IRestResponse>(response => response.StatusCode == 0 || (int)response.StatusCode >= 500)
            .WaitAndRetry(3, attempt => TimeSpan.FromMilliseconds(200 * attempt));

        /// <summary>
        /// Returns the response cached under cacheKey, or runs the request through the retry policy
        /// and caches its response when it is 200 or 202.
        /// </summary>
        public IRestResponse ExecuteWithPolicies(Func<IRestResponse> request, string cacheKey)
        {
            if (_cache.TryGetValue(cacheKey, out IRestResponse cachedResponse))
            {
                return cachedResponse;
            }

            var response = _retryPolicy.Execute(request);
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted)
            {
                _cache.Set(cacheKey, response);
            }
            return response;
        }

        public void RemoveCacheEntry(string cacheKey)
        {
            _cache.Remove(cacheKey);
        }

        public void ClearCache()
        {
            _cache.Compact(1.0);
        }

        /// <summary>
        /// All cached access point pages joined, or null when none is cached.
        /// </summary>
        public List<AccessPoint> GetAccessPointsFromCache()
        {
            return GetPagesFromCache<AccessPoint>(Constants.CacheKeys.GET_ACCESS_POINTS_CACHE_KEY_PREFIX);
        }

        /// <summary>
        /// All cached user pages joined, or null when none is cached.
        /// </summary>
        public List<User> GetUsersFromCache()
        {
            return GetPagesFromCache<User>(Constants.CacheKeys.GET_USERS_CACHE_KEY_PREFIX);
        }

        public Tenant GetTenantFromCache()
        {
            return _cache.TryGetValue(Constants.CacheKeys.GET_TENANT_CACHE_KEY_PREFIX, out IRestResponse response)
                ? JsonConvert.DeserializeObject<Tenant>(response.Content)
                : null;
        }

        /// <summary>
        /// The id of the signed-in user, whom the cached sign-in ping answered with; 0 when not
        /// signed in.
        /// </summary>
        public long GetUserIdFromCache()
        {
            return _cache.TryGetValue(Constants.CacheKeys.PING_PURE_ACCESS_CACHE_KEY_PREFIX, out IRestResponse response)
                ? JsonConvert.DeserializeObject<User>(response.Content)?.Id ?? 0
                : 0;
        }

        private List<T> GetPagesFromCache<T>(string cacheKeyPrefix)
        {
            var pages = _cache.GetKeys<string>()
                .Where(key => key.StartsWith(cacheKeyPrefix, StringComparison.Ordinal))
                .Select(key => _cache.Get<IRestResponse>(key))
                .Where(response => response != null)
                .ToList();
            if (pages.Count == 0)
            {
                return null;
            }
            return pages.SelectMany(response => JsonConvert.DeserializeObject<List<T>>(response.Content)).ToList();
        }
    }
}
