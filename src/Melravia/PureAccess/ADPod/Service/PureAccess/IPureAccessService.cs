/*
 * Service contract that returns typed entities where IPureAccessDao returns raw responses; door
 * commands still return IRestResponse.
 */
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using RestSharp;
using System.Collections.Generic;

namespace Melravia.PureAccess.ADPod.Service.PureAccess
{
    public interface IPureAccessService
    {
        /// <summary>
        /// Returns only a bool; the facade's TestConnection calls this with invalidateCache set to
        /// true.
        /// </summary>
        bool Authenticate(bool invalidateCache = false);

        Tenant GetTenant(bool invalidateCache = false);

        User GetUser(long userId, bool invalidateCache = false);
        User GetUserAndImage(long userId, bool invalidateCache = false);
        /// <summary>
        /// Takes no offset or id list, unlike the DAO's GetUsers.
        /// </summary>
        List<User> GetUsers(bool invalidateCache = false);
        List<User> GetUsersAndImages(List<long> userIds = null, bool invalidateCache = false);

        AccessPoint GetAccessPoint(long accessPointId, bool invalidateCache = false);
        List<AccessPoint> GetAccessPoints(bool invalidateCache = false);

        IRestResponse Admit(long accessPointId);
        IRestResponse Unlock(long accessPointId);
        IRestResponse LockDown(long accessPointId);
        IRestResponse SetNormal(long accessPointId);
    }
}
