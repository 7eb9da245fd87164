/*
 * Shows a waiting screen while the user confirms an email address, then moves on by the
 * verification result. OnCreate reads the "Message" and "SkipEmailValidation" intent extras, sets
 * up the buttons and fonts, and starts one background poll through AndroidSystemManager. When the
 * poll returns, a true result opens the confirmation screen with a fresh task and a false result
 * sends the user back to the intro screen. OnDestroy calls the manager's CancelTimer, and the
 * result is ignored if the activity is already finishing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Ixnezo.Droid.logic;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Android.Views;

namespace Ixnezo.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CheckEmailActivity : Activity
    {
        private TextView EmailTitle;
        private TextView EmailDescription;
        private Button OpenEmailButton;
        private Button CancelButton;

        /// <summary>
        /// Comes from the "SkipEmailValidation" extra, which defaults to false. When true, both
        /// buttons are hidden, so the screen shows only the message while polling goes on.
        /// </summary>
        private bool skipEmailValidation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_connector_checkemail);

            EmailTitle = FindViewById<TextView>(Resource.Id.EmailTitle);
            EmailDescription = FindViewById<TextView>(Resource.Id.EmailDescription);
            OpenEmailButton = FindViewById<Button>(Resource.Id.OpenEmailButton);
            CancelButton = FindViewById<Button>(Resource.Id.CancelButton);

            // Cancel only finishes the activity, and OnDestroy then calls CancelTimer.
            OpenEmailButton.Click += (sender, e) =>
            {
                OpenEmailClient();
            };

            CancelButton.Click += (sender, e) =>
            {
                Finish();
            };

            EmailTitle.Typeface = AndroidSystemManager.ProxFont_Bold();
            EmailDescription.Typeface = AndroidSystemManager.ProxFont_Reg();
            OpenEmailButton.Typeface = AndroidSystemManager.ProxFont_Reg();
            CancelButton.Typeface = AndroidSystemManager.ProxFont_Light();

            // The description text is supplied by whoever started this activity.
            EmailDescription.Text = this.Intent.GetStringExtra("Message");
            skipEmailValidation = this.Intent.GetBooleanExtra("SkipEmailValidation", false);
            if(skipEmailValidation)
            {
                CancelButton.Visibility = ViewStates.Gone;
                OpenEmailButton.Visibility = ViewStates.Gone;
            }
            StartPollingStatus();
            AndroidSystemManager.Instance.ServerLog("CheckEmailActivity: Waiting to confirm the email");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Registers this screen as the manager's current activity each time it comes to the
            // front.
            AndroidSystemManager.Instance.CurrentActivty = this;
        }

        protected override void OnDestroy()
        {
            // The poll ends with this screen, whether Cancel or Back closed it.
            AndroidSystemManager.Instance.CancelTimer();
            base.OnDestroy();
        }

        private void OpenEmailClient()
        {
            try
            {
                // ActionMain with CategoryAppEmail opens an email app's main screen, not a compose
                // window. If no app handles it, StartActivity throws, and the catch shows a 4000
                // ms snackbar instead.
                Intent email = new Intent(Intent.ActionMain);
                email.AddCategory(Intent.CategoryAppEmail);
                StartActivity(email);
            }
            catch (System.Exception)
            {
                Snackbar lSnackbar = Snackbar.Make(FindViewById(Resource.Id.activity_connector_connecting), Strings.ErrorMessages.NoMailAppFoundDetails, 4000);
                lSnackbar.Show();
            }
        }
        private async void StartPollingStatus()
        {
            // Polls with the app identifier every 10 seconds, then acts on the result unless the
            // screen was closed. The async void method means any exception from polling is not
            // observed here.
            bool lVerified = await AndroidSystemManager.Instance.PollVerificationStatusUntillResult(AndroidSystemManager.Instance.GetAppIdentifier(),10);
            // Skips navigation if the user left with Cancel or Back while the poll was running.
            if (!IsFinishing)
                HandleVerifyResult(lVerified);
        }

        public void HandleVerifyResult(bool Verified)
        {
            if (Verified)
            {
                Intent intent = new Intent(this, typeof(VerificationConfirmationActivity));
                // ClearTask with NewTask empties the back stack, so Back from the confirmation
                // screen cannot return here.
                intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
                Finish();
            }
            else
            {
                // A false result leaves this screen through the manager's intro navigation.
                AndroidSystemManager.Instance.GotoIntroActivity(this);
            }
        }
    }
}
