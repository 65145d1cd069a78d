/*
 * Contract for the facade: a connection test, lookups of tenant, users and access points that take
 * an invalidateCache flag, and door commands.
 */
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using RestSharp;
using System.Collections.Generic;

namespace Melravia.PureAccess.ADPod.Core.PureAccess
{
    public interface IPureAccessFacade
    {
        bool TestConnection();
        Tenant GetTenant(bool invalidateCache = false);
        User GetUser(long userId, bool invalidateCache = false);
        User GetUserAndImage(long userId, bool invalidateCache = false);
        List<User> GetUsers(bool invalidateCache = false);
        List<User> GetUsersAndImages(List<long> userIds = null, bool invalidateCache = false);
        AccessPoint GetAccessPoint(long doorId, bool invalidateCache = false);
        List<AccessPoint> GetAccessPoints(bool invalidateCache = false);
        /// <summary>
        /// Door commands return the raw RestSharp response and take no cache flag.
        /// </summary>
        IRestResponse Admit(long doorId);
        IRestResponse Unlock(long doorId);
        IRestResponse LockDown(long doorId);
        IRestResponse SetNormal(long doorId);
    }
}
