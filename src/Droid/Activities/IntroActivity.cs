/*
 * Serves as the launcher screen and the target of "ixnezoapp" links. It decides where the app
 * starts. OnCreate checks Google Play services, shows a spinner and starts the permission check
 * off the UI thread. Once storage and camera permissions are granted, it waits briefly for a push
 * notification ID, asks the server how this device is registered, and routes to the connector,
 * profile or event screens. After that it passes any link data on as a scan result. A notification
 * extra is handled on each resume. Connection and permission failures show an error with a Try
 * again button that restarts the permission check.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using System;
using System.Threading.Tasks;
using Ixnezo.Droid.logic;

namespace Ixnezo.Droid.Activities
{
    [Activity(MainLauncher = true)]
    [IntentFilter(new string[]
    {
        Android.Content.Intent.ActionView
    },
    Categories = new string[]
    {
        Android.Content.Intent.CategoryDefault,
        Android.Content.Intent.CategoryBrowsable
    },
    DataScheme = "ixnezoapp",
    DataHost = "")]
    public class IntroActivity : Activity
    {
        private TextView welcomeTextView;
        private TextView errorTextView;
        private ProgressBar progressSpinner;
        private Button tryAgainButton;

        // Counts permission rounds. The first call raises it to 1 and requests permissions. If a
        // denial then re-enters CheckPermissions while it is still 1, the error text is shown
        // instead of asking again. OnResume and TryAgain reset it to 0.
        private int numberOfWrongPermissionTrials;
        // Caps the push-ID wait loop in CheckDeviceRegistered at 5 checks of 500 ms, about 2.5
        // seconds. OnResume resets it.
        private int numberOfFirebaseIDChecks;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is set before base.OnCreate and SetContentView so the layout is inflated
            // with it.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            SetTheme(Resource.Style.CursledTheme);
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_intro);
            AndroidSystemManager.Instance.ServerLog("Android app started");

            welcomeTextView = FindViewById<TextView>(Resource.Id.welcome_message);
            errorTextView = FindViewById<TextView>(Resource.Id.error_message);
            progressSpinner = FindViewById<ProgressBar>(Resource.Id.ConnectingSpinner);
            tryAgainButton = FindViewById<Button>(Resource.Id.TryAgainButton);
            // Only the spinner shows until startup produces a route or an error.
            ShowOnlySpinner(true);

            // The return value is unused. For an error the user cannot resolve, the method
            // finishes this activity.
            IsPlayServicesAvailable();

            tryAgainButton.Click += (sender, e) =>
            {
                TryAgain();
            };

            // CheckPermissions is async void, so Task.Run only starts it and nothing here observes
            // its completion or exceptions.
            Task.Run(CheckPermissions);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Both counters restart on every resume, so each return to this screen gets a fresh
            // permission round and a fresh push-ID wait.
            numberOfFirebaseIDChecks = 0;
            numberOfWrongPermissionTrials = 0;
            HandleNotification();
            AndroidSystemManager.Instance.CurrentActivty = this;
        }

        private void HandleNotification()
        {
            // The flag travels as a string. Convert.ToBoolean accepts "true" or "false" in any
            // case and throws FormatException for other non-empty text.
            if (Intent.Extras != null && !string.IsNullOrEmpty(Intent.Extras.GetString("ComingFromNotification")))
            {
                bool isFromNotification = Convert.ToBoolean(Intent.Extras.GetString("ComingFromNotification"));

                if (isFromNotification)
                {
                    // The server ID comes from the web service's last used server address.
                    int serverID = AndroidSystemManager.Instance.GetWebService().LastUsedServerAddress().ServerID();

                    // A notification is handled as a synthetic scan code built from the last
                    // server's ID, for example ":IXNEZO:7:NOTIFICATION".
                    string fakeQr = ":IXNEZO:" + serverID.ToString() + ":NOTIFICATION";

                    // Hands the built code to the same handler that processes scanned codes.
                    AndroidSystemManager.Instance.HandleScanResult(fakeQr, this);
                }
            }
        }

        // Logs the message to the server, then swaps the spinner for the error text and the Try
        // again button.
        private void ShowErrorMessage(string message)
        {
            AndroidSystemManager.Instance.ServerLog("IntroActivity:ShowErrorMessage:" + message);
            errorTextView.Text = message;
            progressSpinner.Visibility = ViewStates.Gone;
            errorTextView.Visibility = ViewStates.Visible;
            tryAgainButton.Visibility = ViewStates.Visible;
        }

        private async void CheckPermissions()
        {
            // A second check in the same round means an earlier request was denied, so the user is
            // shown the requirement instead of another prompt.
            if(numberOfWrongPermissionTrials == 1)
            {
                ShowErrorMessage(Strings.ErrorMessages.PermissionsRequiredErrorMessage);
                return;
            }

            numberOfWrongPermissionTrials++;

            bool lAllPermissionsGranted = true;
            int lMissingCount = 0;
            // The array is sized for the three permissions checked below. lMissingCount counts how
            // many are missing, and the copy trims the array to that length.
            string[] lMissingPermissions = new string[3];
            if(CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                lMissingPermissions[lMissingCount] = Android.Manifest.Permission.WriteExternalStorage;
                lMissingCount++;
                lAllPermissionsGranted = false;
            }
            if(CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                lMissingPermissions[lMissingCount] = Android.Manifest.Permission.ReadExternalStorage;
                lMissingCount++;
                lAllPermissionsGranted = false;
            }
            if(CheckSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                lMissingPermissions[lMissingCount] = Android.Manifest.Permission.Camera;
                lMissingCount++;
                lAllPermissionsGranted = false;
            }

            // Example: if only the camera permission is missing, lMissingCount is 1 and
            // lPermissions becomes just { Camera }.
            string[] lPermissions = new string[lMissingCount];
            for (int i = 0; i < lMissingCount; i++)
            {
                lPermissions[i] = lMissingPermissions[i];
            }
            
            if(!lAllPermissionsGranted)
            {
                // Request code 0 must match the check in OnRequestPermissionsResult, which ignores
                // other codes.
                RequestPermission(lPermissions);
            }
            else
            {
                AndroidSystemManager.Instance.ServerLog("IntroActivity:PermissionsGranted");
                // Routing by registration runs first, and link data is handled only after it
                // completes.
                await CheckDeviceRegistered();
                HandleIntent();
            }
        }

        private void RequestPermission(string[] permissions)
        {
            ActivityCompat.RequestPermissions(this, permissions, 0);
        }

        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // An empty result array comes from an interrupted request. In that case nothing
            // happens and the spinner stays up.
            if (grantResults.Length < 1)
            {
                return;
            }

            if (requestCode != 0)
                return;

            // Any single denial restarts CheckPermissions. Because the counter is then 1, that
            // call shows the error rather than requesting again.
            for (int n = 0; n < permissions.Length; n++)
            {
                if (grantResults[n] == Permission.Denied)
                {
                    AndroidSystemManager.Instance.ServerLog("IntroActivity:PermissionDenied" + permissions[n]);
                    CheckPermissions();
                    return;
                }
            }

            AndroidSystemManager.Instance.ServerLog("IntroActivity:PermissionsGranted");
            await CheckDeviceRegistered();
            HandleIntent();
        }

        private void HandleIntent()
        {
            if (Intent.Data != null)
            {
                string data = Intent.Data.SchemeSpecificPart;

                if (data != null && data.Length >= 2)
                {
                    data = data.Remove(0, 2);
                    // FinishAffinity closes this activity and the activities below it in the task
                    // before the code is handled.
                    FinishAffinity();
                    AndroidSystemManager.Instance.HandleScanResult(data, this);
                }
            }
        }

        // Hides the welcome text, error text and button. The argument chooses whether the spinner
        // is visible or invisible.
        private void ShowOnlySpinner(bool setSpinner)
        {
            welcomeTextView.Visibility = ViewStates.Invisible;
            errorTextView.Visibility = ViewStates.Invisible;
            tryAgainButton.Visibility = ViewStates.Invisible;
            if (setSpinner)
            {
                progressSpinner.Visibility = ViewStates.Visible;
            }
            else
            {
                progressSpinner.Visibility = ViewStates.Invisible;
            }
        }

        private async Task CheckDeviceRegistered()
        {
            ShowOnlySpinner(true);
            // Waits on a pool thread while the push ID is empty, up to the check limit, then
            // continues whether or not an ID arrived.
            await Task.Run(() =>
            {
                while (String.IsNullOrEmpty(AndroidSystemManager.Instance.GetPushNotificationID()) && numberOfFirebaseIDChecks < 5)
                {
                    numberOfFirebaseIDChecks++;
                    AndroidSystemManager.Instance.ServerLog("IntroActivity:CheckDeviceRegistered:PushNotificationID is empty");
                    Task.Delay(500).Wait();
                }
            });

            // A null result is treated as a connection failure and leads to the error view in the
            // else branch.
            var lCheckDeviceRegisteredResult = await AndroidSystemManager.Instance.CheckDeviceRegistered();
            AndroidSystemManager.Instance.ServerLog("Check device registered:" + lCheckDeviceRegisteredResult?.ToString());
            if (lCheckDeviceRegisteredResult != null)
            {
                // UI changes go through RunOnUiThread because this method can resume on a pool
                // thread when started from the Task.Run in OnCreate or TryAgain.
                RunOnUiThread(() =>
                {
                    progressSpinner.Visibility = ViewStates.Invisible;
                });
                // A server error message is shown as a toast, and routing by DeviceMode still
                // continues.
                if (!string.IsNullOrEmpty(lCheckDeviceRegisteredResult.errorMessage))
                {
                    RunOnUiThread(() =>
                    {
                        Toast toast = Toast.MakeText(this, lCheckDeviceRegisteredResult.errorMessage, ToastLength.Short);
                        toast.Show();
                    });
                }


                AndroidSystemManager.Instance.ServerLog("IntroActivity:DeviceMode:" + lCheckDeviceRegisteredResult.DeviceMode);

                // Every mode except Event clears the saved event server ID by storing -1.
                if (lCheckDeviceRegisteredResult.DeviceMode != DeviceRegisteredType.Event)
                {
                    AndroidSystemManager.Instance.SaveEventServerID(-1);
                }

                switch (lCheckDeviceRegisteredResult.DeviceMode)
                {
                    // An unregistered device gets its user settings reset and AppMode set to None,
                    // then goes to ConnectorActivity, and this screen finishes.
                    case DeviceRegisteredType.Uninitialised:
                        AndroidSystemManager.Instance.ResetUserSettings();
                        AndroidSystemManager.Instance.AppMode = AppModeEnum.None;
                        RunOnUiThread(() =>
                        {
                            ShowOnlySpinner(false);
                            AndroidSystemManager.Instance.ServerLog("IntroActivity:StartConnectorActivity");
                            Intent intent = new Intent(this, typeof(ConnectorActivity));
                            StartActivity(intent);
                            Finish();
                        });
                        break;
                    case DeviceRegisteredType.Personal:
                        AndroidSystemManager.Instance.ServerLog("IntroActivity:StartProfileView");
                        // An empty ProfileURL keeps the stored URL. A non-empty one is stored
                        // without connecting before the profile view opens.
                        if (lCheckDeviceRegisteredResult.ProfileURL != "")
                        {
                            AndroidSystemManager.Instance.SetProfileURLWithoutConnecting(lCheckDeviceRegisteredResult.ProfileURL);
                        }
                        AndroidSystemManager.Instance.GotoProfileView(this, true);
                        break;
                    case DeviceRegisteredType.Event:
                        AndroidSystemManager.Instance.ServerLog("IntroActivity:StartEventview");
                        // The third argument is false for a normal event and true for
                        // Event_Temporary below. Both pass the event object from the server.
                        AndroidSystemManager.Instance.GotoEventView(this, lCheckDeviceRegisteredResult.EventObject, false, true);
                        break;
                    case DeviceRegisteredType.Event_Temporary:
                        AndroidSystemManager.Instance.ServerLog("IntroActivity:StartTemporaryEventview");
                        AndroidSystemManager.Instance.GotoEventView(this, lCheckDeviceRegisteredResult.EventObject, true, true);
                        break;
                }
            }
            else
            {
                // The failure view also sets the button caption and hides the welcome text, which
                // ShowErrorMessage does not do.
                RunOnUiThread(() =>
                {
                    AndroidSystemManager.Instance.ServerLog("IntroActivity:Error something went wrong while connecting to the server");
                    errorTextView.Text = Strings.ErrorMessages.IntroScreenConnectionError;
                    tryAgainButton.Text = Strings.ButtonTexts.TryAgain;
                    progressSpinner.Visibility = ViewStates.Invisible;
                    welcomeTextView.Visibility = ViewStates.Invisible;
                    errorTextView.Visibility = ViewStates.Visible;
                    tryAgainButton.Visibility = ViewStates.Visible;
                });
            }
        }

        // Resetting the counter makes the next check request permissions again instead of going
        // straight to the error.
        private void TryAgain()
        {
            AndroidSystemManager.Instance.ServerLog("IntroActivity:TryAgainButtonPressed");
            RunOnUiThread(() =>
            {
                ShowOnlySpinner(true);
            });
            Task.Run(() =>
            {
                numberOfWrongPermissionTrials = 0;
                CheckPermissions();
            });
        }
        
        // Returns false for any non-success code. A resolvable error is only logged and startup
        // continues. An unsupported device finishes this activity.
        private bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    AndroidSystemManager.Instance.ServerLog("IntroActivity:GooglePlay services error" + resultCode);
                else
                {
                    AndroidSystemManager.Instance.ServerLog("IntroActivity:GooglePlay services not supported");
                    Finish();
                }
                return false;
            }
            else
            {
                AndroidSystemManager.Instance.ServerLog("IntroActivity:GooglePlay services available");
                return true;
            }
        }
    }
}
