/*
 * Contract for creating a RestSharp client and building requests that carry a user cookie and a
 * token cookie.
 */
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using RestSharp;

namespace Melravia.PureAccess.ADPod.Service.PureAccess
{
    public interface IRestService
    {
        RestClient BuildRestClient();
        RestRequest BuildRequest(string resource, Method method, string userCookie, string tokenCookie);
    }
}
