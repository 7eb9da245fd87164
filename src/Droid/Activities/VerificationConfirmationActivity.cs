/*
 * Shows the screen that follows a confirmed email, reached from CheckEmailActivity with a cleared
 * task. Its one button logs the confirmation and sends the user to the intro screen through the
 * manager, and the intro screen then routes the device again. Each resume registers this screen as
 * the manager's current activity.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Ixnezo.Droid.logic;
using Ixnezo.Droid.Listeners;

namespace Ixnezo.Droid.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class VerificationConfirmationActivity : Activity
    {
        private TextView titleText;
        private TextView description;
        private Button showProfileButton;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_connector_verification_confirmation);
            showProfileButton = FindViewById<Button>(Resource.Id.ShowProfileButton);
            // The layout reuses the EmailTitle and EmailDescription ids, and here those views get
            // only fonts. Their text comes from the layout.
            titleText = FindViewById<TextView>(Resource.Id.EmailTitle);
            description = FindViewById<TextView>(Resource.Id.EmailDescription);

            showProfileButton.Click += (sender, e) =>
            {
                AndroidSystemManager.Instance.ServerLog("VerificationConfrimationActivity: Mail confirmed");
                AndroidSystemManager.Instance.GotoIntroActivity(this);
            };

            showProfileButton.Typeface = AndroidSystemManager.ProxFont_Reg();
            titleText.Typeface = AndroidSystemManager.ProxFont_Bold();
            description.Typeface = AndroidSystemManager.ProxFont_Reg();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AndroidSystemManager.Instance.CurrentActivty = this;
        }
    }
}
