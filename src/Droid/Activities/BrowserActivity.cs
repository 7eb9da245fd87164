/*
 * Shows a single web page inside the app: OnCreate reads the address from the launching intent,
 * wires a WebView to a CustomWebViewClient and a BrowserChromeClient, then loads it. The client
 * object is kept in a field because OnBackPressed later reads its mConfirmClose flag to choose
 * between a confirmation dialog and a plain close. OnResume registers the activity with
 * AndroidSystemManager so shared code can reach the visible screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Webkit;
using System;
using Android.Support.Constraints;
using Ixnezo.Droid.logic;
using System.Threading.Tasks;

namespace Ixnezo.Droid.Activities
{
    /// <summary>
    /// Because ConfigurationChanges lists Orientation, rotating the device does not recreate the
    /// activity; OnConfigurationChanged runs instead, so the WebView keeps its loaded page.
    /// </summary>
    [Activity(Name = "com.ixnezo.mijnpassie.BrowserActivity", Exported = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Unspecified)]
    [IntentFilter(new String[] { "com.ixnezo.mijnpassie.BrowserActivity" })]
    public class BrowserActivity : Activity
    {
        private string URL;
        private WebView mWebView;
        private CustomWebViewClient mWebViewClient;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_browser);
            // When the intent has no URL extra, this fallback text is what LoadUrl receives below.
            URL = Intent.GetStringExtra("URL") ?? "Data not available";
            var progress = FindViewById<ProgressBar>(Resource.Id.browserLoader);
            var loadScreen = FindViewById<TextView>(Resource.Id.browserLoadScreen);
            mWebView = FindViewById<WebView>(Resource.Id.webView);
            // Passing true also clears disk-cached files, so the page is fetched from the network.
            mWebView.ClearCache(true);
            mWebView.Settings.JavaScriptEnabled = true;
            mWebViewClient = new CustomWebViewClient(this, mWebView, ref progress, null);
            mWebView.SetWebViewClient(mWebViewClient);
            var controlsWrapper = FindViewById<ConstraintLayout>(Resource.Id.browserOverflowMenu);
            var contentWrapper = FindViewById<ConstraintLayout>(Resource.Id.content);
            mWebView.SetWebChromeClient(new BrowserChromeClient(controlsWrapper, contentWrapper));
            mWebView.Settings.UseWideViewPort = true;
            // NeverAllow stops an HTTPS page from loading HTTP subresources.
            mWebView.Settings.MixedContentMode = Android.Webkit.MixedContentHandling.NeverAllow;

            loadScreen.Visibility = Android.Views.ViewStates.Invisible;
            mWebView.LoadUrl(URL);
        }
        protected override void OnResume()
        {
            base.OnResume();
            AndroidSystemManager.Instance.CurrentActivty = this;
        }
        public override void OnBackPressed()
        {
            // With the flag set the user must confirm: OK calls Finish, and Cancel leaves the page
            // open.
            if (mWebViewClient.mConfirmClose)
                DisplayCustomCloseDialog();
            else
                base.OnBackPressed();
        }
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }
        private Task<string> DisplayCustomCloseDialog()
        {
            var t = new TaskCompletionSource<string>();
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(Strings.CloseBrowserDialog.Title);
            builder.SetMessage(Strings.CloseBrowserDialog.Question);
            builder.SetPositiveButton(Strings.ButtonTexts.OkButton, (senderAlert, args) => { Finish(); });

            builder.SetNegativeButton(Strings.ButtonTexts.Cancel, (senderAlert, args) => {});
            Dialog dialog = builder.Create();
            dialog.Show();
            return t.Task;
        }
    }
}
