/*
 * Guards calls to IPureAccessService with a credentials check from ILocalConfigDao and reports
 * failures both to the log and to the main form's status line. When credentials are absent, the
 * tenant, user-list and access-point lookups throw, while the two single-user lookups log and
 * return null. Door commands skip the check and pass the service's response straight back. The
 * constructor subscribes a static logging handler and, once the main service has started, makes an
 * initial tenant request.
 */
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Melravia.PureAccess.ADPod.Service.PureAccess;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PANRServ;

namespace Melravia.PureAccess.ADPod.Core.PureAccess
{
    public class PureAccessFacade : IPureAccessFacade
    {
        /// <summary>
        /// When the facade is resolved through Creator, this is a PureAccessService and the DAO
        /// below is a LocalConfigDao.
        /// </summary>
        private readonly IPureAccessService _pureAccessService;
        private readonly ILocalConfigDao _localConfigDao;

        public PureAccessFacade(IPureAccessService pureAccessService, ILocalConfigDao localConfigDao)
        {
            try
            {
                // The fields are set before InitializeFacade runs, so a failing tenant request
                // still leaves a facade with both dependencies in place.
                _pureAccessService = pureAccessService;
                _localConfigDao = localConfigDao;
                // The handler is static and is removed before it is added, so the static event
                // holds it once however many instances are built.
                LogUtil.AppExceptionThrown -= AppExceptionThrown;
                LogUtil.AppExceptionThrown += AppExceptionThrown;

                InitializeFacade();
            }
            catch (Exception ex)
            {
                // Setup exceptions stop here instead of escaping the constructor. The status line
                // is only updated once the form has finished loading.
                LogUtil.Error(ex.Message, ex);
                if (FrmMain.FormLoadComplete)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, "Url probably not valid. PureAccessFacade Exception: " + ex.Message);
                }
            }
        }

        public bool TestConnection()
        {
            // Always passes invalidateCache as true.
            return _pureAccessService.Authenticate(true);
        }

        public Tenant GetTenant(bool invalidateCache = false)
        {
            Tenant tenant = null;
            if (_localConfigDao.CredentialsArePresent())
            {
                tenant = _pureAccessService.GetTenant(invalidateCache);
            }
            else
            {
                // Missing credentials are reported to the status line and the log and then thrown,
                // so this path never hands the caller a null tenant.
                LogErrorMessage($"Cannot retrieve tenant from Pure Access because credentials are not defined in config.");
                throw new Exception($"Cannot retrieve tenant from Pure Access because credentials are not defined in config.");
            }
            return tenant;
        }

        public User GetUser(long userId, bool invalidateCache = false)
        {
            User user = null;
            if (_localConfigDao.CredentialsArePresent())
            {
                user = _pureAccessService.GetUser(userId, invalidateCache);
            }
            else
            {
                // Unlike GetTenant, no exception follows; the caller receives null and must check
                // for it.
                LogErrorMessage($"Cannot retrieve user from Pure Access because credentials are not defined in config.");
            }
            return user;
        }

        public User GetUserAndImage(long userId, bool invalidateCache = false)
        {
            User user = null;
            if (_localConfigDao.CredentialsArePresent())
            {
                user = _pureAccessService.GetUserAndImage(userId, invalidateCache);
            }
            else
            {
                // Returns null in the same way as GetUser.
                LogErrorMessage($"Cannot retrieve user from Pure Access because credentials are not defined in config.");
            }
            return user;
        }

        public List<User> GetUsers(bool invalidateCache = false)
        {
            try
            {
                // The wait cursor covers the whole call, and the finally block resets it even when
                // the credentials check or the service throws.
                Cursor.Current = Cursors.WaitCursor;
                var users = new List<User>();

                if (_localConfigDao.CredentialsArePresent())
                {
                    // The empty list created above is replaced by whatever the service returns.
                    users = _pureAccessService.GetUsers(invalidateCache);
                }
                else
                {
                    LogErrorMessage("Cannot retrieve Users from Pure Access because credentials are not defined in config.");
                    throw new Exception($"Cannot retrieve Users from Pure Access because credentials are not defined in config.");
                }

                return users;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public List<User> GetUsersAndImages(List<long> userIds = null, bool invalidateCache = false)
        {
            var users = new List<User>();
            if (_localConfigDao.CredentialsArePresent())
            {
                // A null userIds is passed through unchanged for the service to interpret.
                users = _pureAccessService.GetUsersAndImages(userIds, invalidateCache);
            }
            else
            {
                var message = "Could not get Users from Pure Access because credentials are not defined in config.";
                // Logs only; unlike LogErrorMessage, this path does not update the form's status
                // line.
                LogUtil.Error(message);
                throw new Exception(message);
            }

            return users;
        }

        public AccessPoint GetAccessPoint(long doorId, bool invalidateCache = false)
        {
            // No default value is needed, because every path that reaches the return assigns it.
            AccessPoint door;
            if (_localConfigDao.CredentialsArePresent())
            {
                door = _pureAccessService.GetAccessPoint(doorId, invalidateCache);
            }
            else
            {
                var message = "Could not get Access Point from Pure Access because credentials are not defined in config.";
                LogUtil.Error(message);
                throw new Exception(message);
            }
            return door;
        }

        /// <summary>
        /// Restores Cursors.Default, as GetUsers does.
        /// </summary>
        public List<AccessPoint> GetAccessPoints(bool invalidateCache = false)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (_localConfigDao.CredentialsArePresent())
                {
                    // Returning inside the try still runs the finally block before the caller gets
                    // the list.
                    return _pureAccessService.GetAccessPoints(invalidateCache);
                }

                var message = "Could not get Access Points from Pure Access because credentials are not defined in config.";
                LogUtil.Error(message);
                throw new Exception(message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public IRestResponse Admit(long doorId)
        {
            // There is no credentials check here or in the other door commands; the service call
            // runs regardless.
            return _pureAccessService.Admit(doorId);
        }

        public IRestResponse Unlock(long doorId)
        {
            return _pureAccessService.Unlock(doorId);
        }

        public IRestResponse LockDown(long doorId)
        {
            return _pureAccessService.LockDown(doorId);
        }

        public IRestResponse SetNormal(long doorId)
        {
            return _pureAccessService.SetNormal(doorId);
        }

        /// <summary>
        /// Public static with the EventHandler signature. Its LogUtil.Error call swallows logger
        /// exceptions, so a failure here is not rethrown.
        /// </summary>
        public static void AppExceptionThrown(object sender, EventArgs e)
        {
            LogUtil.Error($"LogUtil encountered an error");
        }

        private void InitializeFacade()
        {
            // Skipped until the main form reports that the service has started, so building the
            // facade earlier makes no service call.
            if (!FrmMain.PanrServStarted)
            {
                return;
            }

            if (_localConfigDao.CredentialsArePresent())
            {
                // The returned tenant is discarded; only the effects of the call inside the
                // service matter here.
                _pureAccessService.GetTenant();
            }
            else
            {
                // Unlike the constructor's catch block, this does not check FormLoadComplete
                // before invoking on the form.
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, $"Cannot retrieve Tenant from Pure Access because credentials are not defined in config.");
                LogUtil.Error("Cannot retrieve Tenant from Pure Access because credentials are not defined in config.");
            }
        }

        private static void LogErrorMessage(string tenantLogMessage)
        {
            // Control.Invoke runs UpdateStatusLine on the form's UI thread and blocks the caller
            // until it finishes, so the form's handle must already exist.
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, LogType.Info, tenantLogMessage);
            LogUtil.Error(tenantLogMessage);
        }
    }
}
