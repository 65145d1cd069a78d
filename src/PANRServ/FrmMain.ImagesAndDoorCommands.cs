/*
 * Serves user images and door commands to the Pure Access connection and to the form's test
 * buttons. Each path saves the current configuration, creates the Pure Access facade on first use
 * and keeps it in _pureAccessFacade, then calls it. The public door commands answer with protocol
 * strings: <ACK>| when the call returns, <?>| on an exception. Images are cached as <userId>.jpg
 * in ThBasicInput.InputImgPath, and GetUserAndImages fetches one only when that file is missing.
 * The test buttons prompt for a door id, call the same facade methods and report the checked REST
 * response in the output box.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using log4net;
using System.IO;
using System.Drawing.Imaging;
using System.Text;
using System.Net.Sockets;
using System.Linq;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Unity;
using MXPBridgeSrvc;
using PANRServ.PaBasic;
using PANRServ.PaSrvrConn;
using Polly;
using RestSharp;
using Formatting = Newtonsoft.Json.Formatting;
using Timer = System.Windows.Forms.Timer;

namespace PANRServ
{
    public partial class FrmMain
    {
        public string GetUserAndImages(long userId)
        {
            // _lockGetUserImages serialises calls, so one call's file check and download are not
            // interleaved with another's.
            lock (_lockGetUserImages)
            {
                try
                {
                    var buf = new StringBuilder();
                    var now = DateTime.Now;
                    var date = now.ToShortDateString();
                    // H:m:s has no zero padding, so 09:05:07 is written as 9:5:7. The date uses
                    // the current culture's short pattern.
                    var time = now.ToString("H:m:s");

                    // Example reply for user 42 with the image cached: <date><time><LOGON
                    // ACCEPTED>||<date><time><IDFILE IMAGES><42><42.jpg><><><><><><><><>|<END
                    // IDFILE>|<ACK>|.
                    buf.Append("<" + date + "><" + time + "><LOGON ACCEPTED>||");
                    var img = $"{userId}.jpg";

                    LogUtil.Info($"Getting user image for user {userId}");

                    if (!Directory.Exists(ThBasicInput.InputImgPath))
                    {
                        UpdateStatLine(LogType.Pending, "IMAGE PATH DOES NOT EXIST: " + ThBasicInput.InputImgPath + ".  doGetUserImages() FAILED.");
                        // A missing image folder returns an empty string, not the <?>| reply.
                        return "";
                    }

                    var imagePath = Path.Combine(ThBasicInput.InputImgPath, img);
                    LogUtil.Info("User image file name " + imagePath);

                    // An existing file is never refreshed; deleting it forces a new fetch on the
                    // next call.
                    if (!File.Exists(imagePath))
                    {
                        LogUtil.Info("File does not exist, getting and creating file");
                        // only request image from Pure Access when we don't have a file on device.
                        try
                        {
                            SaveCurrentConfiguration(true);
                            if (_pureAccessFacade == null)
                            {
                                _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                            }
                            var user = _pureAccessFacade.GetUserAndImage(userId, false);
                            LogUtil.Info("Retrieved user successfully " + user.FirstName + " - Image " + user.UserImage);
                            // A user with no image gets no file, but the reply still names
                            // <id>.jpg.
                            if (!string.IsNullOrEmpty(user.UserImage))
                            {
                                // The decoded image is disposed as soon as it has been saved as a
                                // JPEG to the cached path.
                                using (var image = Base64ToImage(user.UserImage)) image.Save(imagePath, ImageFormat.Jpeg);
                                LogUtil.Info("Saved user image successfully to " + imagePath);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed fetch or save clears the name, so the reply carries an
                            // empty <> for the file but still ends in <ACK>|.
                            img = "";
                            LogUtil.Error(ex.Message, ex);
                        }
                    }
                    buf.Append($"<{date}><{time}><IDFILE IMAGES><{userId}><{img}><><><><><><><><>|");
                    buf.Append("<END IDFILE>|<ACK>|");
                    return buf.ToString();
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    WriteTxtOutputThreadSafe("Get Access points failed - " + e.Message);
                }
            }
            // Reached only when an exception escapes the outer try, since every other path returns
            // inside the lock.
            return "<?>|";
        }

        /// <summary>
        /// Returns &lt;id&gt;.jpg when the file was written or the user has no image. Returns an
        /// empty string when the folder is missing or the save fails, and &lt;?&gt;| if anything
        /// outside the inner try throws. Unlike GetUserAndImages, it takes no lock, makes no facade
        /// call and writes whether or not the file exists.
        /// </summary>
        public string SaveUserImage(User user, bool saveConfiguration)
        {
            try
            {
                LogUtil.Info("Saving user image");
                var img = $"{user.Id}.jpg";
                var imagePath = Path.Combine(ThBasicInput.InputImgPath, img);
                LogUtil.Info("Image path " + imagePath);

                if (!Directory.Exists(ThBasicInput.InputImgPath))
                {
                    UpdateStatLine(LogType.Pending, "IMAGE PATH DOES NOT EXIST: " + ThBasicInput.InputImgPath + ".  getUserImage() FAILED.");
                    return "";
                }
                try
                {
                    // saveConfiguration lets a caller skip the save; the image data comes in on
                    // the user object.
                    if (saveConfiguration)
                    {
                        SaveCurrentConfiguration(true);
                    }

                    if (!string.IsNullOrEmpty(user.UserImage))
                    {
                        var image = Base64ToImage(user.UserImage);
                        LogUtil.Info($"Saving user image for user {user.Id} img {user.UserImage}");
                        image.Save(imagePath, ImageFormat.Jpeg);
                        image.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    img = "";
                    LogUtil.Error(ex.Message, ex);
                }

                return img;
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                WriteTxtOutputThreadSafe("Get Access points failed - " + e.Message);
            }
            return "<?>|";
        }

        public static Image Base64ToImage(string base64String)
        {
            // Everything up to and including the first comma is removed, so a prefix such as
            // data:image/jpeg;base64, is dropped. With no comma, IndexOf gives -1 and the whole
            // string is decoded.
            var bytes = Convert.FromBase64String(base64String.Substring(base64String.IndexOf(",", StringComparison.Ordinal) + 1));
            // The stream is not disposed here, because System.Drawing needs the source stream to
            // stay open for the lifetime of the returned Image.
            var ms = new MemoryStream(bytes, 0, bytes.Length);
            ms.Write(bytes, 0, bytes.Length);
            // The true argument lets colour management data embedded in the image be used.
            var image = Image.FromStream(ms, true);
            return image;
        }

        /// <summary>
        /// Door commands return "&lt;ACK&gt;|" once the facade call returns without throwing, which
        /// it does only for HTTP status 200 or 202. An exception gives "&lt;?&gt;|". Each command has its own
        /// lock, so different commands can run at the same time, while repeats of one command queue
        /// up.
        /// </summary>
        public string SendAdmitCommand(long doorId)
        {
            lock (_lockAdmit)
            {
                try
                {
                    // The facade's return value is ignored here. <ACK>| means only that Admit
                    // returned without throwing, unlike the test button, which checks the REST
                    // response.
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    _pureAccessFacade.Admit(doorId);
                    return "<ACK>|";
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    WriteTxtOutputThreadSafe("Admit failed - " + e.Message);
                }
            }
            return "<?>|";
        }

        public string SendUnlockCommand(long doorId)
        {
            // Same pattern as SendAdmitCommand, guarded by its own lock, _lockUnlock.
            lock (_lockUnlock)
            {
                try
                {
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    _pureAccessFacade.Unlock(doorId);
                    return "<ACK>|";
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    WriteTxtOutputThreadSafe("Unlock failed - " + e.Message);
                }
            }
            return "<?>|";
        }

        public string SendLockDownCommand(long doorId)
        {
            // Same pattern as SendAdmitCommand, guarded by _lockLockdown.
            lock (_lockLockdown)
            {
                try
                {
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    _pureAccessFacade.LockDown(doorId);
                    return "<ACK>|";
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    WriteTxtOutputThreadSafe("LockDown failed - " + e.Message);
                }
            }
            return "<?>|";
        }

        public string SendSetNormalCommand(long doorId)
        {
            // Same pattern as SendAdmitCommand, guarded by _lockSetnormal.
            lock (_lockSetnormal)
            {
                try
                {
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    _pureAccessFacade.SetNormal(doorId);
                    return "<ACK>|";
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    WriteTxtOutputThreadSafe("SetNormal failed - " + e.Message);
                }
            }

            return "<?>|";
        }

        private string GetCurrentTenant()
        {
            // Returns the tenant id as text, or "-1" when the facade returns no tenant or any step
            // throws.
            long tenantId = -1;
            try
            {
                try
                {
                    // The configuration is saved only while _needToSaveConfigOnce is true. A
                    // failed save is logged and leaves the flag set, so the next call tries again.
                    if (_needToSaveConfigOnce)
                    {
                        SaveCurrentConfiguration(true);
                        _needToSaveConfigOnce = false;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    //swallow this exception, don't care about config
                }
                if (_pureAccessFacade == null)
                {
                    _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                }
                var tenant = _pureAccessFacade.GetTenant(false);
                if (tenant != null)
                {
                    tenantId = tenant.Id;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                UpdateStatLine(LogType.Info, "Get Tenant failed - " + e.Message);
            }
            return tenantId.ToString();
        }

        private void buttonTestAdmit_Click(object sender, EventArgs e)
        {
            // The last entered id is offered as the default and kept in StringPromptedFor. Input
            // that is not a whole number does nothing.
            StringPromptedFor = PromptForString.ShowDialog("Door id", "id", StringPromptedFor);

            if (long.TryParse(StringPromptedFor, out long result))
            {
                try
                {
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    IRestResponse response = _pureAccessFacade.Admit(result);
                    // The response is checked with IsResponseSuccess; on failure, its content and
                    // error exception are written out.
                    WriteTxtOutputThreadSafe(PureAccessDao.IsResponseSuccess(response, nameof(this.buttonTestAdmit_Click)) ? "Successful 'Admit' of " + StringPromptedFor : $"Error durring Admit{response.Content} : {response.ErrorException}");
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("'Admit' failed - " + ex.Message);
                }
            }
        }

        private void buttonTestUnlock_Click(object sender, EventArgs e)
        {
            // Same prompt and response check as buttonTestAdmit_Click, calling Unlock.
            StringPromptedFor = PromptForString.ShowDialog("Door id", "id", StringPromptedFor);

            if (long.TryParse(StringPromptedFor, out long result))
            {
                try
                {
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    IRestResponse response = _pureAccessFacade.Unlock(result);
                    WriteTxtOutputThreadSafe(PureAccessDao.IsResponseSuccess(response, nameof(this.buttonTestUnlock_Click)) ? "Successful 'Unlock' of " + StringPromptedFor : $"Error during Unlock{response.Content} : {response.ErrorException}");
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("'Unlock' failed - " + ex.Message);
                }
            }
        }

        private void buttonTestLockdown_Click(object sender, EventArgs e)
        {
            // Same prompt and response check as buttonTestAdmit_Click, calling LockDown, with the
            // result reported through an if/else.
            StringPromptedFor = PromptForString.ShowDialog("Door id", "id", StringPromptedFor);

            if (long.TryParse(StringPromptedFor, out long result))
            {
                try
                {
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    IRestResponse response = _pureAccessFacade.LockDown(result);
                    if (!PureAccessDao.IsResponseSuccess(response, nameof(this.buttonTestLockdown_Click)))
                    {
                        WriteTxtOutputThreadSafe($"Error during LockDown{response.Content} : {response.ErrorException}");
                    }
                    else
                    {
                        WriteTxtOutputThreadSafe("Successful 'LockDown' of " + StringPromptedFor);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("'LockDown' failed - " + ex.Message);
                }
            }
        }

        private void buttonTestSetNormal_Click(object sender, EventArgs e)
        {
            // Same prompt and response check as buttonTestAdmit_Click, calling SetNormal.
            StringPromptedFor = PromptForString.ShowDialog("Door id", "id", StringPromptedFor);

            if (long.TryParse(StringPromptedFor, out long result))
            {
                try
                {
                    SaveCurrentConfiguration(true);
                    if (_pureAccessFacade == null)
                    {
                        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
                    }
                    IRestResponse response = _pureAccessFacade.SetNormal(result);
                    WriteTxtOutputThreadSafe(PureAccessDao.IsResponseSuccess(response, "buttonTestSetnormal_Click") ? "Successful 'SetNormal' of " + StringPromptedFor : $"Error durring SetNormal{response.Content} : {response.ErrorException}");
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    WriteTxtOutputThreadSafe("'SetNormal' failed - " + ex.Message);
                }
            }
        }
    }
}
