/*
 * Lower-level contract that returns raw RestSharp responses for tenant, user, access-point and
 * door-command requests, plus request building and token setup.
 */
using RestSharp;
using System.Collections.Generic;

namespace Melravia.PureAccess.ADPod.Data
{
    public interface IPureAccessDao
    {
        RestRequest GenerateRequest(string restEndPoint, Dictionary<string, string> parameters, Method method);

        IRestResponse GetTenant(bool invalidateCache = false);

        IRestResponse GetUser(long userId, bool invalidateCache = false);
        IRestResponse GetUserAndImage(long userId, bool invalidateCache = false);
        /// <summary>
        /// List calls take an offset and an optional id list alongside the cache flag.
        /// </summary>
        IRestResponse GetUsers(int offset, List<long> userIds, bool invalidateCache = false);
        IRestResponse GetUsersAndImages(int offset, List<long> userIds, bool invalidateCache = false);

        IRestResponse GetAccessPoint(long accessPointId, bool invalidateCache = false);
        IRestResponse GetAccessPoints(int offset, List<long> accessPointIds, bool invalidateCache = false);

        IRestResponse Admit(long accessPointId);
        IRestResponse Unlock(long accessPointId);
        IRestResponse LockDown(long accessPointId);
        IRestResponse SetNormal(long accessPointId);
        /// <summary>
        /// Takes a list of ids and no cache flag, unlike the other reads.
        /// </summary>
        IRestResponse GetAccessPointStatuses(List<long> accessPointIds);

        /// <summary>
        /// Returns a bool instead of a response and takes a caller id tag.
        /// </summary>
        bool SetRequestTokens(string callerIdTag, bool invalidateCache = false);
    }
}
