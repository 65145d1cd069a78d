/*
 * Wraps a REST access-control server: it reads users, access points and the tenant, and sends door
 * commands, over one RestSharp client that uses HTTP basic authentication from local config. Most
 * reads build a request, pass it to HttpCacheService.ExecuteWithPolicies under a per-resource key
 * (some calls execute directly), optionally echo the request to the main form's status line, and
 * throw unless the status is 200 or 202. Construction builds the client, pings the server once
 * through SetRequestTokens, then starts a 12-hour timer that repeats the ping and removes the
 * ping's stored entry. Each request builder and failure check reports to the static main form
 * through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using PANRServ;
using PANRServ.Service.PureAccess;
using RestSharp;
using RestSharp.Authenticators;

namespace Melravia.PureAccess.ADPod.Data
{
    /// <summary>
    /// Each API method builds a new RestRequest per call; the only state kept between calls is the
    /// client, the cache service and the re-auth timer.
    /// </summary>
    public class PureAccessDao : IPureAccessDao
    {
        #region Rate Limiting

        /// <summary>
        /// Sent as limit on image pages; a caller paging users with images steps offset 0, 50, 100
        /// and so on.
        /// </summary>
        internal static readonly int MaxItemsPerPageWithImages = 50;
        /// <summary>
        /// Also the limit for access-point pages, so those offsets step by 500 as well.
        /// </summary>
        internal static readonly int MaxItemsPerPage = 500;
        /// <summary>
        /// Prefix for the v2 resources only; the tenant and ping calls spell out their own v0
        /// paths.
        /// </summary>
        private static readonly string Apiv2Url = "/api/v2";

        #endregion

        #region Fields, Constructors & Init

        private readonly ILocalConfigDao _localConfigDao;
        /// <summary>
        /// 12 × 60 × 60 × 1000 = 43,200,000 ms, well inside int range, and it is used directly as
        /// Timer.Interval.
        /// </summary>
        private const int Hours12 = 12 * 60 * 60 * 1000;  // milliseconds
        private readonly HttpCacheService _httpCacheService;
        private readonly RestClient _restClient;

        /// <summary>
        /// Created in SetReAuthTimer and toggled by ReAuthenticate around each re-authentication.
        /// </summary>
        private System.Timers.Timer _aTimer;

        /// <summary>
        /// Constructor for PureAccess Dao
        /// </summary>
        /// <param name="localConfigDao"></param>
        /// <param name="httpCacheService"></param>
        public PureAccessDao(ILocalConfigDao localConfigDao, HttpCacheService httpCacheService)
        {
            // The assignment order matters: BuildClient reads _localConfigDao, and
            // SetRequestTokens uses both _localConfigDao and _httpCacheService.
            try
            {
                _httpCacheService = httpCacheService;
                _localConfigDao = localConfigDao;
                _restClient = BuildClient();

                //Authenticate with PureAccess
                SetRequestTokens("Authenticating");
                // Started only after the first ping has returned, so the first repeat comes 12
                // hours after construction.
                SetReAuthTimer(); //Re authenticate with PureAccess every 12 hours
                // Set whenever SetRequestTokens returns, including when it returns false; only an
                // exception skips this line.
                FrmMain.PanrServStarted = true;
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                // Exceptions are rethrown only once the form has finished loading; before that
                // they are only logged, and the object is still built with whatever fields were
                // assigned before the failure.
                if (FrmMain.FormLoadComplete)
                {
                    // The message records whether the injected config DAO was null, which
                    // separates a wiring failure from a failure in the config's contents.
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "PureAccessDao()(" + (localConfigDao == null ? "Null" : "NotNull") +  ") Exception: " + e.Message);
                    throw;
                }
            }
        }

        #endregion

        #region API Methods

        /// <summary>
        /// includeImages is added only when true, so a false value leaves the parameter out
        /// entirely rather than sending false.
        /// </summary>
        public RestRequest GenerateGetUserRequest(long userId, bool includeImages = false)
        {
            var request = GenerateRequest($"{Apiv2Url}/users/{userId}", Method.GET);
            if (includeImages)
            {
                request.AddParameter("includeImages", true);
            }
            return request;                       
        }

        /// <summary>
        /// The limit follows includeImages, so the offset step a caller uses must match: 50 with
        /// images, 500 without. userIds is sent, joined with commas, only when it has at least one
        /// element.
        /// </summary>
        public RestRequest GenerateGetUsersRequest(int offset, bool includeImages = false, List<long> userIds = null)
        {
            var request = GenerateRequest($"{Apiv2Url}/users", Method.GET);
            if (includeImages)
            {
                request.AddParameter("includeImages", true);
                request.AddParameter("limit", MaxItemsPerPageWithImages);
            }
            else
            {
                request.AddParameter("limit", MaxItemsPerPage);
            }

            if (userIds != null && userIds.Count > 0)
            {
                request.AddParameter("userIds", string.Join(",", userIds));
            }
            // Offset is always sent, including 0 for the first page.
            request.AddParameter("offset", offset);

            return request;
        }

        /// <summary>
        /// Fetches one user without images through ExecuteWithPolicies under "/user/{id}". When
        /// invalidateCache is set, that key's entry is removed first, so no entry for it exists
        /// when the call runs.
        /// </summary>
        public IRestResponse GetUser(long userId, bool invalidateCache = false)
        {
            var request = GenerateGetUserRequest(userId);

            var cacheKey = "/user/" + userId;
            if (invalidateCache)
            {
                _httpCacheService.RemoveCacheEntry(cacheKey);
            }

            // The lambda is deferred; ExecuteWithPolicies receives it with the key and controls
            // when _restClient.Execute runs.
            var response = _httpCacheService.ExecuteWithPolicies(() => _restClient.Execute(request), cacheKey);

            // Echoes base URL, resource and parameter values to the status line; the same block
            // recurs in most API methods.
            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
            }

            // A failed status throws; the message is fixed text followed directly by the response
            // body, and ErrorException becomes the inner exception.
            if (!IsResponseSuccess(response, "User"))
            {
                throw new Exception("Error getting user for user" + response.Content, response.ErrorException);
            }

            // Pretty-prints the JSON body only when the detail checkbox is set.
            if (FrmMain.CheckBoxShowPaDetailChecked)
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "User: " + PANRServ.PaSrvrConn.TcpClientThreadClass.PrettifyJson(response.Content));
            return response;
        }

        /// <summary>
        /// Requests the user with includeImages. The request goes straight to _restClient rather
        /// than through ExecuteWithPolicies; invalidateCache only removes the entry under
        /// "/userAndImage/{id}".
        /// </summary>
        public IRestResponse GetUserAndImage(long userId, bool invalidateCache = false)
        {
            var request = GenerateGetUserRequest(userId, true);

            var cacheKey = "/userAndImage/" + userId;
            if (invalidateCache)
            {
                _httpCacheService.RemoveCacheEntry(cacheKey);
            }

            var response = _restClient.Execute(request);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, nameof(GetUserAndImage)))
            {
                throw new Exception("Error getting user for user and image" + response.Content, response.ErrorException);
            }

            return response;
        }

        /// <summary>
        /// Cached per page under "/users/{offset}", which the cached user list is read from. A page
        /// for given ids is cached apart, under "/usersByIds/{offset}/{ids}".
        /// </summary>
        public IRestResponse GetUsers(int offset, List<long> userIds, bool invalidateCache = false)
        {
            // includeImages is false here, so the page limit is 500.
            var request = GenerateGetUsersRequest(offset, false, userIds);

            // For offset 0 and ids [5, 7] the key is "/usersByIds/0/5,7"; with a null or empty
            // list it is "/users/0".
            var cacheKey = userIds != null && userIds.Count > 0 ? "/usersByIds/" + offset + "/" + string.Join(",", userIds) : "/users/" + offset;
            if (invalidateCache)
            {
                _httpCacheService.RemoveCacheEntry(cacheKey);
            }

            var response = _httpCacheService.ExecuteWithPolicies(() => _restClient.Execute(request), cacheKey);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, nameof(GetUsers)))
            {
                throw new Exception("Error getting users for tenant" + response.Content, response.ErrorException);
            }

            return response;
        }

        /// <summary>
        /// Pages of up to 50 users with images, executed directly on _restClient. The removed key
        /// depends on offset only, for example "/usersAndImages/50".
        /// </summary>
        public IRestResponse GetUsersAndImages(int offset, List<long> userIds, bool invalidateCache = false)
        {
            var request = GenerateGetUsersRequest(offset, true, userIds);

            var cacheKey = "/usersAndImages/" + offset;
            if (invalidateCache)
            {
                _httpCacheService.RemoveCacheEntry(cacheKey);
            }

            var response = _restClient.Execute(request);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, nameof(GetUsersAndImages)))
            {
                throw new Exception("Error getting users and images for tenant" + response.Content, response.ErrorException);
            }

            return response;
        }

        /// <summary>
        /// Fetches one access point through ExecuteWithPolicies under "/accessPoint/{id}";
        /// invalidateCache removes that entry first.
        /// </summary>
        public IRestResponse GetAccessPoint(long accessPointId, bool invalidateCache = false)
        {
            var request = GenerateRequest($"{Apiv2Url}/accesspoints/{accessPointId}", Method.GET);

            var cacheKey = "/accessPoint/" + accessPointId;
            if (invalidateCache)
            {
                _httpCacheService.RemoveCacheEntry(cacheKey);
            }

            var response = _httpCacheService.ExecuteWithPolicies(() => _restClient.Execute(request), cacheKey);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
            }
            if (!IsResponseSuccess(response, nameof(GetAccessPoint)))
            {
                throw new Exception("Error getting access point for tenant and id: " + response.Content, response.ErrorException);
            }

            return response;
        }

        /// <summary>
        /// One page of up to 500 access points, run through ExecuteWithPolicies under a per-offset
        /// key; the second page uses "/accessPoints/500".
        /// </summary>
        public IRestResponse GetAccessPoints(int offset, List<long> accessPointIds, bool invalidateCache = false)
        {
            var request = GenerateRequest($"{Apiv2Url}/accesspoints", Method.GET);
            // AddQueryParameter puts limit and offset in the query string whatever the method, and
            // takes them as strings, hence ToString.
            request.AddQueryParameter("limit", MaxItemsPerPage.ToString());
            request.AddQueryParameter("offset", offset.ToString());

            var cacheKey = "/accessPoints/" + offset;
            if (invalidateCache)
            {
                _httpCacheService.RemoveCacheEntry(cacheKey);
            }

            var response = _httpCacheService.ExecuteWithPolicies(() => _restClient.Execute(request), cacheKey);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, nameof(GetAccessPoints)))
            {
                throw new Exception("Error getting Access points for tenant: " + response.Content, response.ErrorException);
            }
            
            return response;
        }

        /// <summary>
        /// Asks for the statuses of many access points in one GET. It is not cached and not echoed
        /// to the status line, and it throws on any status other than 200 or 202.
        /// </summary>
        public IRestResponse GetAccessPointStatuses(List<long> accessPointIds)
        {
            var request = GenerateRequest($"{Apiv2Url}/accesspoints/status", Method.GET);

            // For ids [3, 8, 12] Aggregate builds "3,8,12," and TrimEnd drops the final comma to
            // give "3,8,12"; an empty list gives "". LINQ's Aggregate throws ArgumentNullException
            // for a null list.
            var accessPointIdsSeparatedByComma = accessPointIds.Aggregate(string.Empty, (current, accessPointId) => $"{current}{accessPointId},")
                .TrimEnd(',');
            request.AddParameter("accessPointIds", accessPointIdsSeparatedByComma);

            var response = _restClient.Execute(request);

            if (!IsResponseSuccess(response, nameof(GetAccessPoints)))
            {
                throw new Exception("Error getting Access point statuses for tenant: " + response.Content, response.ErrorException);
            }

            return response;
        }

        /// <summary>
        /// Looks up the tenant through a v0 resource. With no argument, a single fixed key
        /// "GetTenant" covers every call.
        /// </summary>
        public IRestResponse GetTenant(bool invalidateCache = false)
        {
            try
            {
                var request = GenerateRequest("/api/v0/activedirectory/getTenantForActiveDirectoryByUser", Method.GET);

                if (invalidateCache)
                {
                   HttpCacheService.Instance.RemoveCacheEntry("GetTenant");
                }

                var response = _httpCacheService.ExecuteWithPolicies(() => _restClient.Execute(request), "GetTenant");

                if (FrmMain.CheckBoxShowReqBaseUrl)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
                }

                if (!IsResponseSuccess(response, "GetTenant"))
                {
                    throw new Exception("Error getting Tenant: " + response.Content, response.ErrorException);
                }
                return response;
            }
            catch (Exception ex)
            {
                // This catch also receives the failure exception thrown above, so every failure is
                // logged and shown once, then rethrown with throw; to keep the original stack
                // trace.
                LogUtil.Error(ex.Message, ex);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Error, "GetTenant() EXCEPTION: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends an admit command for one access point as a PUT to the shared commands resource. It
        /// is never cached, so each call reaches the server.
        /// </summary>
        public IRestResponse Admit(long accessPointId)
        {
            var restRequest = GenerateRequest($"{Apiv2Url}/accesspoints/commands", Method.PUT);
            restRequest.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.admit));
            var restResponse = _restClient.Execute(restRequest);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + restRequest.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(restRequest, ", "));
            }

            if (!IsResponseSuccess(restResponse, nameof(Admit)))
            {
                throw new Exception("Error during admit" + restResponse.Content, restResponse.ErrorException);
            }
            return restResponse;
        }

        /// <summary>
        /// The body is a JSON array holding one command. Command carries the enum member's name as
        /// text, for example "unlock".
        /// </summary>
        private static List<AccessPointCommand> BuildAccessPointCommands(long accessPointId, CommandType commandType)
        {
            var accessPointCommand = new AccessPointCommand {Command = commandType.ToString(), Id = accessPointId};
            return new List<AccessPointCommand> { accessPointCommand }; 
        }

        /// <summary>
        /// Same PUT as Admit, with the unlock command.
        /// </summary>
        public IRestResponse Unlock(long accessPointId)
        {
            var restRequest = GenerateRequest($"{Apiv2Url}/accesspoints/commands", Method.PUT);
            restRequest.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.unlock));
            var restResponse = _restClient.Execute(restRequest);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + restRequest.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(restRequest, ", "));
            }

            if (!IsResponseSuccess(restResponse, nameof(Unlock)))
            {
                throw new Exception("Error during unlock" + restResponse.Content, restResponse.ErrorException);
            }
            return restResponse;
        }

        /// <summary>
        /// Same PUT as Admit, with the lockdown command.
        /// </summary>
        public IRestResponse LockDown(long accessPointId)
        {
            var restRequest = GenerateRequest($"{Apiv2Url}/accesspoints/commands", Method.PUT);
            restRequest.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.lockdown));
            var restResponse = _restClient.Execute(restRequest);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + restRequest.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(restRequest, ", "));
            }

            if (!IsResponseSuccess(restResponse, nameof(LockDown)))
            {
                throw new Exception("Error during lock-down" + restResponse.Content, restResponse.ErrorException);
            }
            return restResponse;
        }

        /// <summary>
        /// Sends the schedule command, so this method's name maps to the "schedule" text in the
        /// body.
        /// </summary>
        public IRestResponse SetNormal(long accessPointId)
        {
            var restRequest = GenerateRequest($"{Apiv2Url}/accesspoints/commands", Method.PUT);
            restRequest.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.schedule));
            var restResponse = _restClient.Execute(restRequest);

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{_restClient.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + restRequest.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(restRequest, ", "));
            }

            if (!IsResponseSuccess(restResponse, nameof(SetNormal)))
            {
                throw new Exception("Error during setnormal" + restResponse.Content, restResponse.ErrorException);
            }
            return restResponse;
        }

        /// <summary>
        /// Builds the shared client from the configured URL; the URL must parse as a Uri, or the
        /// constructor fails.
        /// </summary>
        private RestClient BuildClient()
        {
            // ServicePointManager.SecurityProtocol is process-wide, so this limits every
            // ServicePointManager-based connection in the process to TLS 1.2, not just this
            // client.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // As at sign-in, the credentials go only to an https URL.
            return new RestClient
            {
                BaseUrl = new Uri(_localConfigDao.LocalConfig.PaUrl),
                Authenticator = _localConfigDao.LocalConfig.PaUrl.StartsWith("https") ? new HttpBasicAuthenticator(_localConfigDao.LocalConfig.PaUsername,_localConfigDao.LocalConfig.PaPassword) : null
            };
        }

        #endregion

        #region Authentication                    

        /// <summary>
        /// Pings the server with basic authentication and returns true only for a 200 or 202
        /// answer. It returns false, without throwing for these cases, when credentials are absent,
        /// the URL is empty or not https, or the ping fails. No state of this object is changed
        /// beyond the stored ping entry.
        /// </summary>
        public bool SetRequestTokens(String callerIdTag, bool invalidateCache=false)
        {
            // Checked before any logging or network use, so missing credentials give a silent
            // false.
            if (!_localConfigDao.CredentialsArePresent())
            {
                return false;
            }

            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12; //TLS 1.2

            // Diagnostics only. The login line is written only when the form's handle exists,
            // because WinForms Invoke throws without a handle. The password is shown as asterisks
            // or "null", never as its value.
            if (_localConfigDao == null)
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ATTENTION: localConfigDao == null");
            else if (_localConfigDao.LocalConfig == null)
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ATTENTION: localConfigDao.LocalConfig == null");
            else if (FrmMain.PanrServForm.IsHandleCreated)
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 5, callerIdTag + ": /login (User='" + (_localConfigDao.LocalConfig.PaUsername ?? "null") + "'), (Pass='" + (_localConfigDao.LocalConfig.PaPassword == null ? "null" : "********") + "').");

            var request = new RestRequest
            {
                Resource = "api/v0/authentication/pingPureAccessForPanrServ",
                Method = Method.POST
            };

            var paUrl = _localConfigDao?.LocalConfig?.PaUrl;
            if (string.IsNullOrEmpty(paUrl))
            {
                LogUtil.Error("Pure Access Url cannot be null or empty.");
                return false;
            }
            if (!paUrl.StartsWith("https"))
            {
                LogUtil.Error("Pure Access Url must use https.");
                return false;
            }

            // A separate client, so the ping uses the credentials in config at call time rather
            // than those captured when _restClient was built.
            var client = new RestClient
            {
                BaseUrl = new Uri(_localConfigDao?.LocalConfig?.PaUrl),
                Authenticator = GetBasicHttpAuthentication()
            };

            if (invalidateCache)
            {
                _httpCacheService.RemoveCacheEntry("PingPureAccess");
            }

            // The key "PingPureAccess" is shared with ReAuthenticate, which removes it after each
            // timed ping.
            var response = _httpCacheService.ExecuteWithPolicies(() => client.Execute(request), "PingPureAccess");

            if (FrmMain.CheckBoxShowReqBaseUrl)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"ReqBaseURL = \"{client.BaseUrl}\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, "SetRequestTokens"))
            {
                LogUtil.Error("Authentication failed: " + response.Content);
                return false;
            }

            LogUtil.Info("Authentication Succeeded");
            return true;
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Overload for requests with no extra parameters; all API methods in this class use it.
        /// </summary>
        private RestRequest GenerateRequest(string restEndpoint, Method method)
        {
            return GenerateRequest(restEndpoint, null, method);
        }

        /// <summary>
        /// Builds a request with a JSON content-type header and optional extra parameters, and logs
        /// it at Debug level. Because Invoke runs synchronously on the UI thread, each request
        /// build waits for the form to process the log line.
        /// </summary>
        public RestRequest GenerateRequest(string restEndPoint, Dictionary<string, string> parameters, Method method)
        {
            var retVal = new RestRequest
            {
                Resource = restEndPoint,
                Method = method
            };

            retVal.AddHeader("Content-Type", "application/json");

            // AddParameter with no type lets RestSharp decide placement: the query string for GET,
            // the body for POST or PUT.
            if (parameters != null)
            {
                foreach (var kvp in parameters)
                {
                    retVal.AddParameter(kvp.Key, kvp.Value);
                }
            }

            // sb stays null without parameters, so the log line then ends after the resource path.
            StringBuilder sb = null;
            if (parameters != null)
            {
                sb = new StringBuilder();
                foreach(var kvp in parameters)
                    sb.Append("___ Parameter(" + kvp.Key + "): '" + kvp.Value + "'" + Environment.NewLine);
            }

            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatus, LogType.Debug, $"___ {method} Request.Resource: {restEndPoint}{Environment.NewLine}{(sb != null ? sb.ToString() : "")}");

            return retVal;
        }

        /// <summary>
        /// Counts only 200 and 202 as success; 201 or 204 count as failures, as does a response
        /// with no HTTP status. Failures write two status lines, the extracted errorMessage and the
        /// raw body.
        /// </summary>
        public static bool IsResponseSuccess(IRestResponse response, string idTag)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.OK ||
                response.StatusCode == System.Net.HttpStatusCode.Accepted)
            {
                return true;
            }

            //Error since status was not ok
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "[" + idTag + "] Response FAILED: " + GetResponseValue(response, "errorMessage"));
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Pending, "[" + idTag + "] RESPONSE: " + response.Content);
            return false;
        }

        /// <summary>
        /// Finds a value by text search, not by JSON parsing. For content {"errorMessage":"Bad id"}
        /// the target "errorMessage": gives posStart 1, substringStart 16, and the next quote
        /// searched from 17 is at 23, so Substring(16, 7) returns "Bad id with its opening quote.
        /// </summary>
        public static string GetResponseValue(IRestResponse response, String parameterName)
        {
            // Returns the text "null" so callers can concatenate the result without a null check.
            if (response.Content == null)
            {
                return ("null");
            }

            string target = "\"" + parameterName + "\":";
            int posStart = response.Content.IndexOf(target, StringComparison.Ordinal);

            if (posStart >= 0)
            {
                int substringStart = posStart + target.Length;
                // For an unquoted value such as "errorMessage":5,"x":"y" the search runs to the
                // next quote and returns 5,.
                int posEnd = response.Content.IndexOf("\"", substringStart + 1, StringComparison.Ordinal);
                if (posEnd >= substringStart)
                {
                    return response.Content.Substring(substringStart, posEnd - substringStart);
                }
            }

            // An absent key yields a readable message instead of null, for example "errorMessage
            // not found.".
            return (parameterName + " not found.");
        }

        #endregion

        #region Re Authenticate Methods

        /// <summary>
        /// System.Timers.Timer repeats by default, so once enabled it raises Elapsed every 12 hours
        /// on a pool thread until disabled.
        /// </summary>
        private void SetReAuthTimer()
        {
            _aTimer = new System.Timers.Timer();
            _aTimer.Elapsed += ReAuthenticate;
            // 12 hours from now
            _aTimer.Interval = Hours12;
            _aTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a timer thread and calls SetRequestTokens, which also uses Invoke to reach the
        /// form.
        /// </summary>
        private void ReAuthenticate(Object source, ElapsedEventArgs args)
        {
            if (_aTimer != null)
            {
                // Disabled while working, so no new interval runs during the ping. Re-enabling in
                // finally starts a full 12 hours after this run ends, even when the ping throws.
                _aTimer.Enabled = false;
            }
            try
            {
                LogUtil.Info($"Re Authenticating");
                //Re authenticate with pure access
                SetRequestTokens("ReAuthenticate");

                //invalidate the cached ping as we have re authenticated
                _httpCacheService.RemoveCacheEntry("PingPureAccess");

                LogUtil.Info($"Done Re Authenticating");
            }
            finally
            {
                if (_aTimer != null)
                {
                    _aTimer.Enabled = true;
                }
            }
        }

        #endregion

        #region Private Support Methods

        /// <summary>
        /// Joins parameter values only, without names; values true, 50 and 0 with ", " give "true,
        /// 50, 0". The first value has no separator before it.
        /// </summary>
        private static string ReqParameters(RestRequest request, String outputBetweenParameters)
        {
            string strParam = "";
            for (var i = 0; i < request.Parameters.Count; i++)
            {
                var parameter = request.Parameters[i];
                if (i == 0)
                {
                    strParam += parameter.Value.ToString();
                }
                else
                {
                    strParam += (outputBetweenParameters + parameter.Value);
                }
            }

            return strParam;
        }

        /// <summary>
        /// Reads the username and password at call time, so config changes apply to the next ping.
        /// </summary>
        private HttpBasicAuthenticator GetBasicHttpAuthentication()
        {
            return new HttpBasicAuthenticator(_localConfigDao.LocalConfig.PaUsername, _localConfigDao.LocalConfig.PaPassword);
        }

        #endregion
    }
}
