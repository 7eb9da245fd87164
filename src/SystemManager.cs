/*
 * Base class for platform managers: it holds preference keys and default server settings, keeps
 * the profile URL that ties this device to a user's card, and builds signed card URLs from a card
 * GUID. Signing nests two HMAC-SHA256 calls: the card GUID keys a hash of the server key, and a
 * fixed literal keys a hash of that hex result. Scanned codes are checked, decoded to a GUID and
 * matched to a server through the WebService singleton. Verification is polled with a timer whose
 * state lives in instance fields; subclasses handle app badges and settings reset.
 */
using System;
using System.Timers;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Ixnezo.Droid.logic;
using Ixnezo.Droid.Activities;

namespace Ixnezo
{
    public abstract class SystemManager
    {
        public const string GUID_SETTING_KEY = "GUID";
        public const string NOTIFICATION_SETTING_KEY = "NOTIFICATION_SETTING";
        public const string APP_BADGE_SETTING_KEY = "APP_BADGE_SETTING";
        public const string FEEDBACK_SENT_KEY = "FEEDBACK_SENT";
        public const string FCM_NOTIFICATION_TOKEN = "FCM_NOTIFICATION_TOKEN"; //Google Firebase FCM Device Token after the app has been registered
        public const string WEBSITE_LOAD_KEY = "WEBSITE_LOAD_KEY";
        public const string APP_IDENTIFIER = "APP_IDENTIFIER";
        public const string SERVER_ID_KEY = "SRV_ID_KEY";
        public const string SERVER_ID_EVENT_KEY = "SRV_ID_EVENT_KEY";

        public static bool NotificationsEnabled = true;
        public static bool AppBadgesEnabled = true;

        public const int CAMERA_PROCESS_FPS = 4;

        private WebService mWebService;

        // ** Server address ** //
        public static int DEFAULT_SERVER_ID = 0;
        // Default server is not configurable in app
        public static string DEFAULT_SERVER_ADRESS = "https://server.example";

        // Server info
        // Server public key in modulus(mod) and exponent(exp)
        public static string SERVER_PUBKEY_MOD = "qCdWU3ctSnB5pbh6uKDwc7GtUoveTg1Dpyq5zCFCO/cpFFOxLhW8K5S4i5obhbtSHxVtlqofk6CWJMC26S0koEJWHokyCFkZQpWYMmmVIRZ0t0+fll0xWXmNQGy38trTqXT710bGF4Sxx84rKH+R5xPAfxOESeJPA1tMii14w88=";
        public static string SERVER_PUBKEY_EXP = "AQAB";  // 	65537

        public AppModeEnum AppMode;

        public abstract void SetAppBadge(int amount);

        public abstract void ClearAppBadge();

        public Android.Content.ISharedPreferences mAndroidPreferencesStore { get; set; }

        public string AppIdentifier = "";

        private string AttatchedProfileURL = ""; //The GUID that is in this profileURL is what connects us to the users' card in the database

        /// <summary>
        /// Volatile because the timer handler, the waiting loop and CancelTimer use it from
        /// different threads.
        /// </summary>
        private volatile bool _requestStop = false;
        private System.Timers.Timer timer;
        private string result = "";

        public SystemManager()
        {
            mWebService = WebService.Instance;
        }

        public WebService GetWebService()
        {
            return mWebService;
        }

        /// <summary>
        /// Only the first 31 characters are searched for the validation host; other input gives "".
        /// With "&amp;s=" the server ID comes from it and the GUID from "?c="; otherwise the
        /// query's first character picks server 10 for "d" and 0 for anything else, and its last 32
        /// characters are the encoded GUID. A non-numeric s throws FormatException.
        /// </summary>
        public async Task<string> DecryptUrl(string pUrl)
        {
            if (Globals.Left(pUrl, 31).Contains("validatie.ixnezo.com"))
            {
                string lGUID;
                int lServerID;
                ServerAddress lSender;
                if (pUrl.Contains("&s="))
                {
                    lServerID = Convert.ToInt32(Globals.ReadTag(pUrl, "&s=", "&"));
                    lGUID = Globals.ReadTag(pUrl, "?c=", "&");
                }
                else
                {
                    lGUID = Globals.ReadTag(pUrl, "?", "&");
                    string lServerIDsalt = Globals.Left(lGUID, 1);
                    lGUID = Globals.Right(lGUID, 32);
                    if (lServerIDsalt == "d") {
                        lServerID = 10;
                    }
                    else {
                        lServerID = 0;
                    }
                }
                lSender = await WebService.Instance.RetrieveServerAdressForID(lServerID, GetAppIdentifier());
                return CreateCardProfileURLfromGUID(lSender, DecryptedGuid(lGUID));
            }
            else
            {
                return "";
            }
        }

        public bool IsPersonalCard(string pUrl)
        {
            return Globals.Left(pUrl, 31).Contains("validatie.ixnezo.com");
        }

        //Returns True when the Data is a valid QR code or contains a valid URL
        public bool ValidQR(string Data)
        {
            // Text with a non-empty CWappAction parameter also counts; '?' becomes '&' so the
            // parameter is found even when it is first in the query.
            if (Globals.Left(Data, 31).Contains("validatie.ixnezo.com") || Data.StartsWith(":IXNEZO:"))
            {
                return true;
            }
            else
            {
                Data = Data.Replace("?", "&");
                string AutoDecode = Globals.ReadTag(Data, "&CWappAction=", "&");
                if (AutoDecode != "")
                {
                    return true;
                }
                return false;
            }
        }

        public string CreateCardProfileURLfromGUID(string pCardGUID)
        {
            return CreateCardProfileURLfromGUID(mWebService.LastUsedServerAddress(),pCardGUID);
        }

        /// <summary>
        /// DeviceID comes from GetAppIdentifier, which may create and store a new identifier.
        /// </summary>
        public string CreateCardProfileURLfromGUID(ServerAddress pServerAddress, string pCardGUID)
        {
            return pServerAddress.Address() + "/PolarServer.asp?Screen=GetBlobScript&Script=vCard&WebServiceRequest=1&T=OrganisationPersonRelationship&G=" + pCardGUID + "&DeviceID=" + GetAppIdentifier() +
                "&kx=" + Globals.HMAC_SHA256("HMAC_KEY_PLACEHOLDER", Globals.HMAC_SHA256(pCardGUID, pServerAddress.Key()));
        }

        public string CreatePassportSettingsURLfromGUID(string pCardGUID)
        {
            ServerAddress lServerAddress = mWebService.LastUsedServerAddress();
            return lServerAddress.Address() + "/PolarServer.asp?Screen=GetBlobScript&Script=PassportSettings&WebServiceRequest=1&T=OrganisationPersonRelationship&G=" + pCardGUID + "&DeviceID=" + GetAppIdentifier() +
                "&kx=" + Globals.HMAC_SHA256("HMAC_KEY_PLACEHOLDER", Globals.HMAC_SHA256(pCardGUID, lServerAddress.Key()));
        }

        /// <summary>
        /// XORs each character code with 113; applying it twice gives back the input.
        /// </summary>
        public string DecryptedGuid(string pCode)
        {
            string lAns = "";
            for (int i = 0; i < pCode.Length; i++)
            {
                char lChar = pCode[i];
                lAns = lAns + ((char)(lChar ^ 113)).ToString();
            }
            return lAns;
        }

        /// <summary>
        /// ReadTag ignores case and takes the first "g=" anywhere in the URL.
        /// </summary>
        public string GuidFromDecryptedUrl(string pUrl)
        {
            return Globals.ReadTag(pUrl, "g=", "&");
        }

        /// <summary>
        /// The profile URL is cleared only on success, and settings are reset through the
        /// AndroidSystemManager singleton.
        /// </summary>
        public async Task<bool> DisonnectEmployeeFromPhone(string DeviceID,string OSInfo, string Platform)
        {
            bool DisconnectResult = await WebService.Instance.DisconnectCard(DeviceID,OSInfo,Platform);
            if (DisconnectResult)
            {
                AttatchedProfileURL = ""; //Reset attached profile
                AndroidSystemManager.Instance.ResetUserSettings();
            }

            return DisconnectResult;
        }

        public async Task<bool> SendFeedback(int FeedbackScore)
        {
            string OSInfo = AndroidSystemManager.OSInfo();
            string lDeviceID = AndroidSystemManager.Instance.GetAppIdentifier();
            return await WebService.Instance.SendFeedback(FeedbackScore, lDeviceID, OSInfo,"Android");
        }

        /// <summary>
        /// Set only by SetProfileURLWithoutConnecting and cleared on disconnect.
        /// </summary>
        public bool EmployeeIsRegistered()
        {
            if (AttatchedProfileURL != "")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal abstract void ResetUserSettings();

        public string GetEmployeeUrl()
        {
            return AttatchedProfileURL;
        }

        /// <summary>
        /// The GUID is read from "&amp;G=", else "&amp;CG="; the URL is rebuilt for the last used
        /// server.
        /// </summary>
        public string GetDigiCardURL()
        {
            if (AttatchedProfileURL != "")
            {
                string lCardGuid = "";
                if (lCardGuid == "") lCardGuid = Globals.ReadTag(AttatchedProfileURL, "&G=", "&");
                if (lCardGuid == "") lCardGuid = Globals.ReadTag(AttatchedProfileURL, "&CG=", "&");
                return CreateCardProfileURLfromGUID(lCardGuid) + "&type=Digicard";
            }
            else
            {
                return "";
            }
        }

        public string GetPassportSettingsURL()
        {
            if (AttatchedProfileURL != "")
            {
                string lCardGuid = "";
                if (lCardGuid == "") lCardGuid = Globals.ReadTag(AttatchedProfileURL, "&G=", "&");
                if (lCardGuid == "") lCardGuid = Globals.ReadTag(AttatchedProfileURL, "&CG=", "&");
                return CreatePassportSettingsURLfromGUID(lCardGuid) + "&type=Digicard";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Stores the URL without any server call. Without kx, DeviceID and a signature are
        /// appended, keyed here by the GUID joined with the app identifier rather than the GUID
        /// alone.
        /// </summary>
        public void SetProfileURLWithoutConnecting(string URL)
        {                
            if (!URL.Contains("&kx="))
            {
              URL += "&DeviceID=" + GetAppIdentifier() + "&kx=" + Globals.HMAC_SHA256("HMAC_KEY_PLACEHOLDER", Globals.HMAC_SHA256(Globals.ReadTag(URL, "&G=", "&") + GetAppIdentifier(), mWebService.LastUsedServerAddress().Key()));
            }
            AttatchedProfileURL = URL;
            
        }

        /// <summary>
        /// For the eight-character prefix followed by "1:abc" this returns 1 and leaves the prefix
        /// followed by "abc". Without the prefix or a second colon the default is returned and pUrl
        /// is unchanged; a non-numeric ID throws FormatException.
        /// </summary>
        public static int ServerIDFromURL(ref string pUrl, int pDefaultServerID)
        {
            // ":IXNEZO:1:" wordt gebruikt voor server index of mutation code, de defaultServerID wordt gebruikt als deze onbekend is (0)
            if (Globals.Left(pUrl,8) == ":IXNEZO:" && pUrl.IndexOf(":", 8, StringComparison.Ordinal) >= 0)
            {
                string lUrl = pUrl.Remove(0, 8);
                int lEnd = lUrl.IndexOf(":", 0, StringComparison.Ordinal);
                string lServerIDstring = lUrl.Substring(0, lEnd);
                pUrl = pUrl.Remove(8, lEnd + 1);
                return Convert.ToInt32(lServerIDstring);
            }
            else
                return pDefaultServerID;
        }

        /// <summary>
        /// Returns true for Accepted and false for Denied or after CancelTimer. The interval must
        /// be positive, since Timer rejects zero; with the default 10, each pending round takes 10
        /// s plus the 2 s sleep plus the request time.
        /// </summary>
        public async Task<bool> PollVerificationStatusUntillResult(string DeviceID, int SecondsBetweenPoll = 10)

        {
            string Verified = "";

                // Only starts the timer and finishes at once; the loop below does the waiting.
                await Task.Run(() => {
                    timer = new System.Timers.Timer();
                    _requestStop = false;
                    timer.Interval = (SecondsBetweenPoll * 1000);

                    timer.Elapsed += async (sender, e) =>
                    {
                        if (!_requestStop)
                        {
                            result = await WebService.Instance.CheckVerificationStatus(DeviceID);
                            switch (result)
                            {
                                case "Accepted":
                                    Verified = "T";
                                    _requestStop = true;
                                    break;
                                case "Denied":
                                    Verified = "F";
                                    _requestStop = true;
                                    break;
                                default://"Pending or others do nothing beside keep going
                                    System.Threading.Thread.Sleep(2000);
                                    break;
                            }
                            // AutoReset is false, so the handler restarts the timer; after a final
                            // answer the next tick finds the stop flag set and does nothing.
                            timer.Start();
                        }
                    };
                    timer.AutoReset = false;
                    timer.Start();
                });
            
            // Verified is captured by both lambdas, so the handler's assignment ends this loop.
            await Task.Run(async () =>
            {
                while (true)
                {
                    if (!string.IsNullOrEmpty(Verified) || _requestStop)
                    {
                        break;
                    }
                    await Task.Delay(2000);
                }
            });

            if (Verified.Equals("T"))
            {
                return true;
            }
            else if (Verified.Equals("F")){

                return false;
            }
            return false;
        }
        /// <summary>
        /// Also makes a waiting poll return false; the empty catch absorbs the null timer before
        /// any poll has started.
        /// </summary>
        public void CancelTimer()
        {
            try
            {
                _requestStop = true;
                timer.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The badge value goes in the third argument, and in UpdateNotificationSetting the
        /// notification value goes in the second.
        /// </summary>
        public async Task<bool> UpdateAppBadgeSetting(bool NewState, string DeviceID)
        {
            if (NewState)
            {
               return await WebService.Instance.UpdateNotificationSettings(DeviceID, null, "1");
            }
            else
            {
                return await WebService.Instance.UpdateNotificationSettings(DeviceID, null, "0");
            }
        }

        public async Task<bool> UpdateNotificationSetting(bool NewState, string DeviceID)
        {
            if (NewState)
            {
                return await WebService.Instance.UpdateNotificationSettings(DeviceID,"1", null);
            }
            else
            {
                return await WebService.Instance.UpdateNotificationSettings(DeviceID, "0", null);
            }
        }

        /// <summary>
        /// A non-empty AppIdentifier field wins; otherwise the stored value is used, and on first
        /// use a 64-character SHA-256 hex of a random UUID is committed. The field is not filled
        /// here, so later calls read the store again; mAndroidPreferencesStore must be set first.
        /// </summary>
        public string GetAppIdentifier()
        {
            if (AppIdentifier != "")
            {
                return AppIdentifier;
            }
            else
            {
                string result = mAndroidPreferencesStore.GetString(GUID_SETTING_KEY, "");
                if (string.IsNullOrEmpty(result))
                {
                    string hashed = Globals.Sha256(Java.Util.UUID.RandomUUID().ToString());
                    Android.Content.ISharedPreferencesEditor lPreferencesEditor = mAndroidPreferencesStore.Edit();
                    lPreferencesEditor.PutString(GUID_SETTING_KEY, hashed);//save newly generated guid for the life of the app
                    lPreferencesEditor.Commit();
                    return hashed;
                }
                else
                {
                    return result;
                }
            }
        }
    }
}
