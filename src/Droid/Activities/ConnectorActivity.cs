/*
 * Presents a start screen with two ways to connect and a logo link: the QR and NFC buttons both
 * hand off to AndroidSystemManager.GotoScanner, and the logo opens the app info page through
 * OpenBrowser. OnResume records this activity as the current one on the shared manager.
 */
using Android.App;
using Android.OS;
using Android.Widget;

using Android.Content;
using Android.Views;
using Android.Graphics;
using Ixnezo.Droid.logic;

namespace Ixnezo.Droid.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ConnectorActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.connector_layout);
            var btnQR = FindViewById<Button>(Resource.Id.btnQRCode);
            btnQR.Click += (e, s) =>
            {
                AndroidSystemManager.Instance.GotoScanner(this, "", false, false);
            };

            var btnNFC = FindViewById<Button>(Resource.Id.btnNFC);
            btnNFC.Click += (e, s) =>
            {
                // This is the same call as the QR button, except that the third argument is true.
                AndroidSystemManager.Instance.GotoScanner(this, "", true, false);
            };

            var imgIxnezo = FindViewById<ImageView>(Resource.Id.connector_btnIxnezo);
            imgIxnezo.Click += (e, s) =>
            {
                AndroidSystemManager.Instance.OpenBrowser(this, Strings.URLs.AppInfoURL);
            };
            var txtOr = FindViewById<TextView>(Resource.Id.signOrSeperatorText);

            // The font is applied only after every view is looked up; the logo image has no text
            // and is left out.
            btnQR.Typeface = AndroidSystemManager.ProxFont_Reg();
            btnNFC.Typeface = AndroidSystemManager.ProxFont_Reg();
            txtOr.Typeface = AndroidSystemManager.ProxFont_Reg();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AndroidSystemManager.Instance.CurrentActivty = this;
        }
    }
}
