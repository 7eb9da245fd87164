/*
 * Android implementation of the shared SystemManager, used as a single lazily created instance. It
 * stores settings and server IDs in the default shared preferences, and forwards device
 * registration, settings changes, logs and scanned codes to WebService. It routes scan results to
 * navigation: HandleScanResult checks a code's format, may open a personal card's URL directly,
 * and otherwise defers to QRScanResultDecision. That method acts on the server's reply by
 * launching activities, toasting and playing sounds. It also holds state shared across scans: the
 * last scanned code and a flag that makes the scan after a PersonNotAuthorised error skip the
 * direct-URL shortcut.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Preferences;
using Android.Widget;
using Ixnezo.Droid.Activities;
using Ixnezo.Models;
using ME.Leolin.Shortcutbadger;
using Color = Android.Graphics.Color;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using Xamarin.Essentials;
using Uri = Android.Net.Uri;

namespace Ixnezo.Droid.logic
{
    public class AndroidSystemManager : SystemManager
    {
        /// <summary>
        /// Holds at most one player; PlaySound releases the previous player before creating a new
        /// one.
        /// </summary>
        MediaPlayer mMediaPlayer;
        /// <summary>
        /// Static, so every caller sees the same value; ResetLastQR clears it after a delay.
        /// </summary>
        static string mLastScannedQR = "";
        /// <summary>
        /// Set when the server answers PersonNotAuthorised and cleared at the start of every
        /// QRScanResultDecision; HandleScanResult reads it to bypass the direct browser shortcut.
        /// </summary>
        bool mTreatNextScanAsEventAuthorisation;
        static AndroidSystemManager mInstance;

        /// <summary>
        /// Points the base class's preferences store at the app's default shared preferences, which
        /// every getter and setter below uses.
        /// </summary>
        private AndroidSystemManager()
        {
            mAndroidPreferencesStore = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
        }

        /// <summary>
        /// Set by callers; FirebaseIDService uses it as the activity for notification-triggered
        /// handling.
        /// </summary>
        public Activity CurrentActivty { set; get; }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static AndroidSystemManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new AndroidSystemManager();
                }

                return mInstance;
            }
        }

        public async Task<CheckDeviceRegisteredResult> CheckDeviceRegistered()
        {
            // Sends the app identifier, OS release, platform name, device model and the locally
            // stored notification, badge and push settings in one call.
            return await WebService.Instance.CheckDeviceRegistered(GetAppIdentifier(), OSInfo(), "Android",DeviceInfo(), GetNotificationSetting(), GetAppBadgeSetting(), GetPushNotificationID());
        }

        public static string OSInfo()
        {
            return Android.OS.Build.VERSION.Release;
        }

        public static string DeviceInfo()
        {
            return Android.OS.Build.Manufacturer + " " + Android.OS.Build.Model;
        }

        public override void SetAppBadge(int amount)
        {
            ShortcutBadger.ApplyCount(Application.Context, amount);
        }

        public override void ClearAppBadge()
        {
            ShortcutBadger.RemoveCount(Application.Context);
        }

        public bool GetNotificationSetting()
        {
            // Reads false when the key was never written; ResetUserSettings writes true.
            return mAndroidPreferencesStore.GetBoolean(NOTIFICATION_SETTING_KEY, false);
        }

        public bool GetAppBadgeSetting()
        {
            return mAndroidPreferencesStore.GetBoolean(APP_BADGE_SETTING_KEY, false);
        }

        public bool FeedbackHasBeenSent()
        {
            return mAndroidPreferencesStore.GetBoolean(FEEDBACK_SENT_KEY, false);
        }

        public string GetPushNotificationID()
        {
            // Returns an empty string until a token has been stored.
            return mAndroidPreferencesStore.GetString(FCM_NOTIFICATION_TOKEN, "");
        }

        /// <summary>
        /// Callers cannot await this method. The token is written locally only after the server
        /// call returns, so if that call throws, the previously stored token stays in place.
        /// </summary>
        public async void SetPushNotificationID(string token)
        {
            var deviceID = GetAppIdentifier();
            await WebService.Instance.NotifyNotificationIDChangedForDevice(token, deviceID);
            var Preferences = mAndroidPreferencesStore.Edit();
            Preferences.PutString(FCM_NOTIFICATION_TOKEN, token);
            Preferences.Commit();
        }

        public void SetFeedbackSent(bool val)
        {
            var Preferences = mAndroidPreferencesStore.Edit();
            Preferences.PutBoolean(FEEDBACK_SENT_KEY, val);
            Preferences.Commit();
        }

        public void SaveEventServerID(int pServerID)
        {
            var Preferences = mAndroidPreferencesStore.Edit();
            Preferences.PutInt(SERVER_ID_EVENT_KEY, pServerID);
            Preferences.Commit();
        }

        public int RetrieveSavedEventServerID()
        {
            // Returns -1 when no event server has been saved.
            return mAndroidPreferencesStore.GetInt(SERVER_ID_EVENT_KEY, -1);
        }

        public void SaveServerID(int pServerID)
        {
            var Preferences = mAndroidPreferencesStore.Edit();
            Preferences.PutInt(SERVER_ID_KEY, pServerID);
            Preferences.Commit();
            RetrieveSavedServerID();
        }

        public int RetrieveSavedServerID()
        {
            return mAndroidPreferencesStore.GetInt(SERVER_ID_KEY, SystemManager.DEFAULT_SERVER_ID);
        }

        public async Task<bool> SendNotificationSettingToServer(bool NewValue, bool ToggleSetting = false)
        {
            // With ToggleSetting the NewValue argument is ignored and the inverse of the stored
            // value is sent; for example, a stored false sends true.
            if (ToggleSetting)
            {
                return await UpdateNotificationSetting(!GetNotificationSetting(), GetAppIdentifier());
            }
            return await UpdateNotificationSetting(NewValue, GetAppIdentifier());
        }

        public async Task<bool> SendAppBadgeSettingToServer(bool NewValue, bool ToggleSetting = false)
        {
            if (ToggleSetting)
            {
                return await UpdateAppBadgeSetting(!GetAppBadgeSetting(), GetAppIdentifier());
            }
            return await UpdateAppBadgeSetting(NewValue, GetAppIdentifier());
        }

        internal override async void ResetUserSettings()
        {
            var Preferences = mAndroidPreferencesStore.Edit();
            Preferences.PutBoolean(FEEDBACK_SENT_KEY, false);
            // Local defaults are reset to true, and the server is then sent "1" for both settings
            // to match.
            Preferences.PutBoolean(NOTIFICATION_SETTING_KEY, true);
            Preferences.PutBoolean(APP_BADGE_SETTING_KEY, true);
            Preferences.Commit();
            await WebService.Instance.UpdateNotificationSettings(GetAppIdentifier(), "1", "1");
        }

        /// <summary>
        /// Expects at least six hex digits with no leading '#': "FF8000" parses to 255, 128, 0. Any
        /// characters after the sixth are ignored, and shorter or non-hex input throws.
        /// </summary>
        public Color GraphicsColorFromHex(String hexString)
        {
            int red = int.Parse(hexString.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            int green = int.Parse(hexString.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            int blue = int.Parse(hexString.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

            return Color.Rgb(red, green, blue);
        }

        /// <summary>
        /// Returns null when the server call throws; the exception is logged to the server and not
        /// rethrown, and QRScanResultDecision treats null as a failed scan.
        /// </summary>
        public async Task<CardScannedResult> CardScanned(string QRData, string pAction)
        {
            Instance.ServerLog("AndroidSystemManager:CardScanned:QRData=" + QRData + "&pAction=" + pAction );
            CardScannedResult lResult = null;
            try
            {
                lResult = await WebService.Instance.CardScanned( QRData, GetAppIdentifier(), OSInfo(), "Android", pAction);
            }
            catch( Exception e )
            {
                Instance.ServerLog("AndroidSystemManager:CardScannedResult:Error=" + e);
            }

            return lResult;
        }

        public void ServerLog(String pMessage)
        {
            WebService.Instance.LogMessageOnServer(pMessage, GetAppIdentifier());
        }

        public static Typeface ProxFont_Reg()
        {
            // Each call loads a new Typeface from the app's assets.
            return Typeface.CreateFromAsset(Application.Context.Assets, "PN_Regular.otf");
        }

        public static Typeface ProxFont_Bold()
        {
            return Typeface.CreateFromAsset(Application.Context.Assets, "PN_Bold.otf");
        }

        public static Typeface ProxFont_Light()
        {
            return Typeface.CreateFromAsset(Application.Context.Assets, "PN_Light.otf");
        }

        public void GotoScanner(Activity pThis, string pURL, bool pShouldLinkCard, bool pFinishCurrentActivity = false)
        {
            // AppMode is set before launch; QRScanResultDecision later reads it to choose the scan
            // action and the GoToURL behaviour.
            AppMode = pShouldLinkCard ? AppModeEnum.LinkCardScanner :  AppModeEnum.CardScanner;
            var intent = new Intent(pThis, typeof(ScanActivity));
            intent.PutExtra("URL", pURL);
            intent.PutExtra("TopText", Strings.InfoMessages.WelcomeTitle);
            intent.PutExtra("BottomText", Strings.InfoMessages.WelcomeMessage);
            pThis.StartActivity(intent);
            if (pFinishCurrentActivity)
            {
                pThis.Finish();
            }
        }

        public void GotoProfileView(Activity pThis, bool pFinishCurrentActivity = false)
        {
            AppMode = AppModeEnum.PersonalPassport;
            var intent = new Intent(pThis, typeof(MainActivity));
            pThis.StartActivity(intent);
            if (pFinishCurrentActivity)
            {
                pThis.Finish();
            }
        }

        public void GotoEventView(Activity pThis, Event pEvent, bool pTemporaryEvent = false, bool pFinishCurrentActivity = false)
        {
            AppMode = AppModeEnum.EventScanner;
            // Only a non-temporary event saves the current server as the event server.
            if( !pTemporaryEvent )
            {
                var lCurrentLastUsedServerID = GetWebService().LastUsedServerAddress().ServerID();
                this.SaveEventServerID(lCurrentLastUsedServerID);
            }
            var intent = new Intent(pThis, typeof(ScanActivity));
            intent.PutExtra("TemporaryEvent", pTemporaryEvent);
            intent.PutExtra("TopText", pEvent.EventName);
            intent.PutExtra("BottomText", pEvent.Description);
            intent.PutExtra("InfoButtonURL", pEvent.InfoButtonURL);
            pThis.StartActivity(intent);
            if (pFinishCurrentActivity)
            {
                pThis.Finish();
            }
        }

        public void OpenBrowser(Activity pThis, string url)
        {
            Instance.ServerLog("AndroidSystemManager:OpenBrowser:url=" + url);
            var intent = new Intent(pThis, typeof(BrowserActivity));
            intent.PutExtra("URL", url);
            pThis.StartActivity(intent);
        }

        public void OpenCheckEmail(Activity pThis, string pScannedCardGuid, string pMessage, string pLabel, bool skipEmailValidation )
        {
            Instance.ServerLog("AndroidSystemManager:OpenCheckEmail:ScannedCardGuid=" + pScannedCardGuid + "&Message=" + pMessage);
            var intent = new Intent(pThis, typeof(CheckEmailActivity));
            intent.PutExtra("ScannedCardGuid", pScannedCardGuid);
            intent.PutExtra("Message", pMessage);
            intent.PutExtra("Label", pLabel);
            intent.PutExtra("SkipEmailValidation", skipEmailValidation);
            pThis.StartActivity(intent);
        }

        public void GotoIntroActivity(Activity pThis)
        {
            var intent = new Intent(pThis, typeof(IntroActivity));
            // ClearTask together with NewTask starts the intro screen in a fresh task and drops
            // the activities below it.
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            pThis.StartActivity(intent);

            pThis.Finish();
        }

        /// <summary>
        /// Codes that fail the format check give an error sound and a long toast. For a personal
        /// card, the URL is decrypted and the code replaced by the GUID taken from it. The URL
        /// opens directly, with the check-in sound, only when decryption returned a URL, no
        /// authorisation scan is pending, the mode is plain CardScanner, and either no employee is
        /// registered or the current server differs from the saved one. In all other cases the code
        /// goes to the server through QRScanResultDecision.
        /// </summary>
        public async Task HandleScanResult(string pScannedQRcode, Activity pActivity )
        {
            if (Instance.ValidQR(pScannedQRcode)) // see if the string scanned has a valid ixnezo QR code format
            {
                if (Instance.IsPersonalCard(pScannedQRcode))
                {
                    string lUrl = await Instance.DecryptUrl(pScannedQRcode);

                    pScannedQRcode = Instance.GuidFromDecryptedUrl(lUrl);
                    if (lUrl != null && !Instance.GetTreatNextScanAsEventAuthorisation() && Instance.AppMode == AppModeEnum.CardScanner && (!Instance.EmployeeIsRegistered() || Instance.GetWebService().LastUsedServerAddress().ServerID() != Instance.RetrieveSavedServerID()))
                    {
                        Instance.PlaySound(pActivity, SoundType.CheckIn);
                        Instance.OpenBrowser(pActivity, lUrl);
                        return;
                    }
                }
                Instance.QRScanResultDecision( pActivity, pScannedQRcode);
            }
            else
            {
                Instance.PlaySound(pActivity, SoundType.Error);
                Instance.ShowToast(pActivity, Strings.ErrorMessages.CardScanErrorMessage, true);
            }
        }

        /// <summary>
        /// Async void, so the caller continues before the server replies. The flag is cleared
        /// first, so only the scan directly after a PersonNotAuthorised reply is affected. In link
        /// mode the server is sent the action "ConnectCard_V2", otherwise an empty action.
        /// </summary>
        public async void QRScanResultDecision(Activity pActivity, string pScannedQRcode)
        {
            ServerLog("AndroidSystemManager:QRScanResultDecision:ScannedQRCode=" + pScannedQRcode);
            SetTreatNextScanAsEventAuthorisation(false);
            CardScannedResult lCardScannedResult = await CardScanned(pScannedQRcode, this.AppMode == AppModeEnum.LinkCardScanner ? "ConnectCard_V2" : "");
            // A null result shows the generic error toast without playing any sound.
            if (lCardScannedResult == null)
            {
                this.ShowToast(pActivity, Strings.ErrorMessages.CardScanErrorMessage, true);
                return;
            }
            PlaySound(pActivity, lCardScannedResult.SoundType);

            ServerLog("AndroidSystemManager:QRScanResultDecision:ReceivedType=" + lCardScannedResult.ReceivedType);
            switch (lCardScannedResult.ReceivedType)
            {
                // After the action runs, any non-empty server message is toasted; GoToConnector
                // blanks the message, so no toast follows it.
                case "Action":
                    switch (lCardScannedResult.Action)
                    {
                        case "GoToURL":
                            // In link mode the current server is saved and the profile opens in
                            // place of the scanner; the returned URL is not used.
                            if (this.AppMode == AppModeEnum.LinkCardScanner)
                            {
                                int lCurrentLastUsedServerID = this.GetWebService().LastUsedServerAddress().ServerID();
                                SaveServerID(lCurrentLastUsedServerID);
                                GotoProfileView(pActivity, true);
                            }
                            else
                            {
                                this.OpenBrowser(pActivity, lCardScannedResult.URL);
                            }
                            ServerLog("AndroidSystemManager:QRScanResultDecision:Action=GoToURL");
                            break;
                        case "GoToEvent":
                            // EmployeeIsRegistered is passed as pTemporaryEvent, so for a
                            // registered employee the event server ID is not saved.
                            this.GotoEventView(pActivity, WebService.Instance.ReceivedEventData(), this.EmployeeIsRegistered(), true);
                            break;
                        case "GoToConnector":
                            this.OpenCheckEmail(pActivity, pScannedQRcode, lCardScannedResult.Message, lCardScannedResult.Label, lCardScannedResult.EmailValidationSkipped);
                            lCardScannedResult.Message = "";
                            // Clears the stored last-scanned code one second later.
                            ResetLastQR(1000);
                            this.ServerLog("AndroidSystemManager:QRScanResultDecision:Action=GoToConnector");
                            break;
                        // Restart finishes the current activity before starting the intro screen,
                        // while Exit starts the intro first, then finishes and logs.
                        case "Restart":
                            {
                                pActivity.Finish();
                                var intent = new Intent(pActivity, typeof(IntroActivity));
                                pActivity.StartActivity(intent);
                            }
                            break;
                        case "Exit":
                            {
                                var intent = new Intent(pActivity, typeof(IntroActivity));
                                pActivity.StartActivity(intent);
                                pActivity.Finish();
                                ServerLog("AndroidSystemManager:QRScanResultDecision:Action=Exit");
                            }
                            break;
                    }
                    if (lCardScannedResult.Message != "")
                    {
                        this.ShowToast(pActivity, lCardScannedResult.Message );
                    }
                    break;
                case "Message":
                    if( lCardScannedResult.Duration > 0)
                    {
                        this.ShowToast(pActivity, lCardScannedResult.Message );
                    }
                    else
                    {
                        this.ShowToast(pActivity, lCardScannedResult.Message );
                    }
                    ServerLog("AndroidSystemManager:QRScanResultDecision:ShowMessage=" + lCardScannedResult.Message);
                    break;
                case "Error":
                    // Setting the flag makes the next HandleScanResult send a personal card to the
                    // server instead of opening its URL.
                    if( lCardScannedResult.Error == "PersonNotAuthorised" )
                    {
                        mTreatNextScanAsEventAuthorisation = true;
                    }
                    this.ShowToast(pActivity, lCardScannedResult.Message );
                    ServerLog("AndroidSystemManager:QRScanResultDecision:Error=" + lCardScannedResult.Error + "&Message=" + lCardScannedResult.Message);
                    break;
                // Any unrecognised reply type falls back to the generic scan error.
                default:
                    this.ShowToast(pActivity, Strings.ErrorMessages.CardScanErrorMessage, true);
                    break;
            }
        }

        public void ShowToast(Activity pActivity, string pText, bool pShowLongTime = false)
        {
            // Posted to the UI thread so the method can be called from background continuations.
            pActivity.RunOnUiThread(() =>
            {
                Toast.MakeText(pActivity.ApplicationContext, pText, pShowLongTime ? ToastLength.Long : ToastLength.Short).Show();
            });
        }

        /// <summary>
        /// Returns true when there is no internet access, after showing a toast; returns false when
        /// online.
        /// </summary>
        public bool CheckInternetActivity(Activity pActivity)
        {
            var network = Connectivity.NetworkAccess;
            if (network != NetworkAccess.Internet)
            {
                pActivity.RunOnUiThread(() =>
                {
                    Toast.MakeText(pActivity.ApplicationContext, "No internet connection!", ToastLength.Short).Show();
                });
                return true;
            }

            return false;
        }

        public string GetLastScannedQR()
        {
            return mLastScannedQR;
        }

        public void SetLastScannedQR( string pLastScannedQR )
        {
            mLastScannedQR = pLastScannedQR;
        }

        public void ResetLastQR(int ms = 1000)
        {
            // Runs in the background and is not awaited. After ms milliseconds the field is
            // cleared, including any value set during the delay.
            Task.Run(async () => {
                await Task.Delay(ms);
                mLastScannedQR = "";
            });
        }

        public bool GetTreatNextScanAsEventAuthorisation()
        {
            return mTreatNextScanAsEventAuthorisation;
        }

        public void SetTreatNextScanAsEventAuthorisation(bool pValue)
        {
            mTreatNextScanAsEventAuthorisation = pValue; 
        }

        public void PlaySound(Activity pActivity, SoundType type)
        {
            int resID = 0;

            switch(type)
            {
                case SoundType.CheckIn:
                    resID = Resource.Raw.CheckIn;
                    break;
                case SoundType.CheckOut:
                    resID = Resource.Raw.CheckOut;
                    break;
                case SoundType.Error:
                    resID = Resource.Raw.Error;
                    break;
                default:
                    break;
            }

            // The previous player is reset and released first, and any exception from that is
            // swallowed so the new sound still plays.
            if( mMediaPlayer != null )
            {
                try
                {
                    mMediaPlayer.Reset();
                    mMediaPlayer.Release();
                } catch( Exception )
                {}
            }

            mMediaPlayer = MediaPlayer.Create( pActivity.ApplicationContext, resID);

            // When playback ends, the player is released and the field cleared.
            mMediaPlayer.Completion += (s, e) =>
            {
                try
                {
                    mMediaPlayer.Reset();
                    mMediaPlayer.Release();
                }
                catch (Exception)
                { }
                mMediaPlayer = null;
            };

            mMediaPlayer.Start();
        }
    }
}
