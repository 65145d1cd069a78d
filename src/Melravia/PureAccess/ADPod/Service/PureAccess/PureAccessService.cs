/*
 * Exposes PureAccess operations by calling IPureAccessDao and turning its JSON responses into
 * entities. Single-item reads deserialize one response. List reads go through GetPagedItems, which
 * requests one page after another with a one-second pause between them. GetAccessPoint asks for
 * one status, while GetAccessPoints filters by device category, fetches statuses in chunks and
 * copies connection, lock and open state onto each matching point. Door commands such as Admit and
 * Unlock return the raw REST response unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using RestSharp;
using RestSharp.Serialization.Json;
using Melravia.PureAccess.ADPod.Data;
using Newtonsoft.Json;
using Melravia.PureAccess.ADPod.Entity.ExtensionMethods;

namespace Melravia.PureAccess.ADPod.Service.PureAccess
{
    public class PureAccessService : IPureAccessService
    {
        private readonly IPureAccessDao _pureAccessDao;
        /// <summary>
        /// Caps how many access point ids are sent in one status request in GetAccessPoints.
        /// </summary>
        private static readonly int ChunkSize = 500;

        public PureAccessService(IPureAccessDao pureAccessDao)
        {
            _pureAccessDao = pureAccessDao;
        }

        public bool Authenticate(bool invalidateCache = false)
        {
            return _pureAccessDao.SetRequestTokens("Authenticate", invalidateCache);
        }

        public Tenant GetTenant(bool invalidateCache = false)
        {
            try
            {
                var response = _pureAccessDao.GetTenant(invalidateCache);
                // Any failure, whether in the DAO call or in parsing, is logged and then rethrown
                // unchanged to the caller.
                return new JsonDeserializer().Deserialize<Tenant>(response);
            }
            catch (Exception exception)
            {
                LogUtil.Error(exception.Message, exception);
                throw;
            }
        }

        public User GetUser(long userId, bool invalidateCache = false)
        {
            var preferences = JsonConvert.DeserializeObject<User>(_pureAccessDao.GetUser(userId, invalidateCache).Content);
            return preferences;
        }

        public User GetUserAndImage(long userId, bool invalidateCache = false)
        {
            var preferences = JsonConvert.DeserializeObject<User>(_pureAccessDao.GetUserAndImage(userId, invalidateCache).Content);
            return preferences;
        }

        public List<User> GetUsers(bool invalidateCache = false)
        {
            return GetPagedItems<User>(PureAccessDao.MaxItemsPerPage, null, invalidateCache, _pureAccessDao.GetUsers);
        }

        /// <summary>
        /// Fetches pages until one comes back shorter than maxItemsPerPage, so an exact multiple
        /// costs one extra request that returns an empty page. When ids are given, each page sends
        /// only its own slice of them, and every slice is requested.
        /// </summary>
        private List<T> GetPagedItems<T>(int maxItemsPerPage, List<long> ids, bool invalidateCache, Func<int, List<long>, bool, IRestResponse> request)
        {
            var items = new List<T>();
            var range = 1;

            bool shouldRequestNextPageBasedOnCount;
            do
            {
                // Gives the zero-based offset of the current page. With 100 items per page, range
                // 1, 2 and 3 give skip 0, 100 and 200.
                var skip = maxItemsPerPage * range - maxItemsPerPage;
                var subIds = new List<long>();

                // Without ids, subIds stays an empty list rather than null, so the request always
                // receives a list.
                if (ids != null && ids.Count > 0)
                    subIds = ids.Skip(skip).Take(maxItemsPerPage).ToList();

                var response = request(skip, subIds, invalidateCache);
                var entities = JsonConvert.DeserializeObject<List<T>>(response.Content);
                // The pause runs after every page, including the last one, so a call that needs n
                // pages takes at least n seconds.
                Thread.Sleep(1000);  // amount in milliseconds which is 1 second
                // Trace with 250 ids and 100 per page: skip 0 gives 100 < 250, skip 100 gives 200
                // < 250, and skip 200 gives 300 < 250, which is false. That makes three requests
                // with slices of 100, 100 and 50.
                shouldRequestNextPageBasedOnCount = ids != null && ids.Count > 0 ? skip + maxItemsPerPage < ids.Count : entities.Count == maxItemsPerPage;
                items.AddRange(entities);
                range++;
            } while (shouldRequestNextPageBasedOnCount);

            return items;
        }

        public List<User> GetUsersAndImages(List<long> userIds = null, bool invalidateCache = false)
        {
            return GetPagedItems<User>(PureAccessDao.MaxItemsPerPageWithImages, userIds, invalidateCache, _pureAccessDao.GetUsersAndImages);
        }

        public AccessPoint GetAccessPoint(long accessPointId, bool invalidateCache = false)
        {
            var accessPoint = JsonConvert.DeserializeObject<AccessPoint>(_pureAccessDao.GetAccessPoint(accessPointId, invalidateCache).Content);
            var list = new List<long> { accessPointId };
            // The status request takes a list even for a single id. If it returns no entry, the
            // point keeps the status fields it was deserialized with.
            var accessPointStatus = JsonConvert.DeserializeObject<List<AccessPointStatus>>(_pureAccessDao.GetAccessPointStatuses(list).Content).FirstOrDefault();
            if (accessPointStatus != null)
            {
                accessPoint.IsConnected = accessPointStatus.IsConnected;
                accessPoint.LockStatus = accessPointStatus.LockStatus;
                accessPoint.OpenStatus = accessPointStatus.OpenStatus;
            }
            return accessPoint;
        }

        public List<AccessPoint> GetAccessPoints(bool invalidateCache = false)
        {
            // Only points whose device category is LEGACY_MELRAVIA or ENGAGE_WIRELESS are kept,
            // and statuses are fetched only for those.
            var accessPoints = FilterOutEngageAccessPoints(GetPagedItems<AccessPoint>(PureAccessDao.MaxItemsPerPage, null, invalidateCache, _pureAccessDao.GetAccessPoints));
            var accessPointIds = accessPoints.Select(accessPoint => accessPoint.Id ).ToList();

            var list = new List<long>();
            var statuses = new List<AccessPointStatus>();
            
            //Chunk the list of ids to not choke the backend extension API
            foreach (var accessPointId in accessPointIds)
            {
                list.Add(accessPointId);
                // A request goes out each time the list reaches ChunkSize. For example, 1,234 ids
                // give two 500-id requests here and one 234-id request after the loop, while
                // exactly 1,000 ids give two here and none after.
                if (list.Count % ChunkSize == 0)
                {
                    var statusChunk = JsonConvert.DeserializeObject<List<AccessPointStatus>>(_pureAccessDao.GetAccessPointStatuses(list).Content);
                    statuses.AddRange(statusChunk);
                    list.Clear();
                }
            }

            if (list.Count > 0)
            {
                var statusChunk = JsonConvert.DeserializeObject<List<AccessPointStatus>>(_pureAccessDao.GetAccessPointStatuses(list).Content);
                statuses.AddRange(statusChunk);
            }
            
            foreach (var accessPointStatus in statuses)
            {
                // Find scans the list linearly for each status. A status whose id is not among the
                // filtered points is ignored.
                var accessPoint = accessPoints.Find(ap => ap.Id == accessPointStatus.AccessPointId);
                if (accessPoint != null)
                {
                    accessPoint.IsConnected = accessPointStatus.IsConnected;
                    accessPoint.LockStatus = accessPointStatus.LockStatus;
                    accessPoint.OpenStatus = accessPointStatus.OpenStatus;
                }
            }
            return accessPoints;
        }

        private static List<AccessPoint> FilterOutEngageAccessPoints(List<AccessPoint> accessPoints)
        {
            return accessPoints.Where(accessPoint => accessPoint.DeviceType.GetDeviceCategory() == DeviceCategory.LEGACY_MELRAVIA || accessPoint.DeviceType.GetDeviceCategory() == DeviceCategory.ENGAGE_WIRELESS).ToList();
        }

        /// <summary>
        /// Admit, Unlock, LockDown and SetNormal pass straight through to the DAO and return its
        /// IRestResponse, leaving the status code for the caller to check.
        /// </summary>
        public IRestResponse Admit(long accessPointId)
        {
            return _pureAccessDao.Admit(accessPointId);
        }

        public IRestResponse Unlock(long accessPointId)
        {
            return _pureAccessDao.Unlock(accessPointId);
        }

        public IRestResponse LockDown(long accessPointId)
        {
            return _pureAccessDao.LockDown(accessPointId);
        }

        public IRestResponse SetNormal(long accessPointId)
        {
            return _pureAccessDao.SetNormal(accessPointId);
        }
    }
}
