/*
 * WebView client that manages the loading spinner and pull-to-refresh state, and runs a script
 * after each page. The script's answer (RELOAD, CLOSEFORM or CONFIRMCLOSE) comes back through a
 * nested callback that reloads, closes or flags the page. It also intercepts navigation: marked
 * URLs on the profile tab become scan results, mailto links go to an e-mail app, and URLs that
 * WebService says belong elsewhere open in BrowserActivity.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Net;
using Ixnezo.Droid.Activities;
using Java.Lang;
using Object = Java.Lang.Object;
using Xamarin.Essentials;


namespace Ixnezo.Droid.logic
{
    public class CustomWebViewClient : WebViewClient
    {
        /// <summary>
        /// Empty means standalone browsing; a non-empty value selects the login-screen script and
        /// enables the RELOAD target and the separate-browser check.
        /// </summary>
        public string baseURL = "";
        readonly ProgressBar spinner;
        readonly SwipeRefreshLayout mSwipeRefreshLayout;
        /// <summary>
        /// Reset to false on every finished page and set only by a CONFIRMCLOSE answer.
        /// </summary>
        public bool mConfirmClose;
        readonly WebView mWebView;
        readonly Activity mActivity;

        public CustomWebViewClient(Activity pActivity, WebView pWebView, ref ProgressBar pSpinner, SwipeRefreshLayout pSwipeRefreshLayout = null)
        {
            mActivity = pActivity;
            spinner = pSpinner;
            // The swipe layout is optional, so every use of it checks for null.
            if (pSwipeRefreshLayout != null)
            {
                mSwipeRefreshLayout = pSwipeRefreshLayout;
            }

            mWebView = pWebView;
        }

        private WebView GetWebView()
        {
            return mWebView;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            spinner.Visibility = ViewStates.Gone;
            if( mSwipeRefreshLayout != null )
            {
                mSwipeRefreshLayout.Refreshing = false;
            }
            mConfirmClose = false;
            // Both scripts report their result to JavaScriptCallbackObject, which acts on it.
            if( baseURL != "" )
            {
                view.EvaluateJavascript(Strings.URLs.AnalyseLoginScreenJavaScriptExpression, new JavaScriptCallbackObject(this));
            }
            else
            {
                view.EvaluateJavascript(Strings.URLs.StandAloneBrowserGetAppActionExpression, new JavaScriptCallbackObject(this));
            }

        }

        private class JavaScriptCallbackObject : Object, IValueCallback
        {
            readonly CustomWebViewClient mCustomWebViewClient;
            public JavaScriptCallbackObject(CustomWebViewClient pCustomWebViewClient)
            {
                mCustomWebViewClient = pCustomWebViewClient;
            }

            public void OnReceiveValue(Object value)
            {
                // EvaluateJavascript delivers the result JSON-encoded, so quotes are stripped:
                // "\"RELOAD\"" becomes RELOAD. Unknown values are ignored.
                switch (((string)value).Replace("\"", ""))
                {
                    case "RELOAD":
                        if( mCustomWebViewClient.baseURL != "" )
                        {
                            mCustomWebViewClient.GetWebView().LoadUrl(mCustomWebViewClient.baseURL);    
                        }
                        break;

                    case "CLOSEFORM":
                        // Finishes the activity only when its Java class name is that of the
                        // browser activity.
                        if (mCustomWebViewClient.mActivity.Class.Name == "com.ixnezo.mijnpassie.BrowserActivity")
                        {
                            mCustomWebViewClient.mActivity.Finish();
                        }
                        break;

                    case "CONFIRMCLOSE":
                        mCustomWebViewClient.mConfirmClose = true;
                        break;
                    default:
                        break;
                }
            }
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // On the profile tab a marked URL is handled as a scan: the prefix returned by
            // Globals.GetStringPartX is removed, and the remainder goes to QRScanResultDecision.
            if( url.Contains(":IXNEZO:") && MainActivity.mCurrentTabIndex == MainActivity.PROFILE_TAB_INDEX )
            {
                var urlPrefix = Globals.GetStringPartX( url, ":IXNEZO:", false);
                url = url.Replace(urlPrefix, "");
                AndroidSystemManager.Instance.QRScanResultDecision(mActivity, url);

                return true;
            }

            // mailto links go to an e-mail app instead of loading in the view; a toast says when
            // there is none.
            if( url.StartsWith("mailto:", System.StringComparison.OrdinalIgnoreCase ) ) {
                // Uses the SENDTO action with the mailto URI; if no app can handle it, a long
                // toast appears, and either way the WebView does not load the link.
                var intent = new Intent(Intent.ActionSendto, Uri.Parse(url));
                try
                {
                    mActivity.StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(mActivity, Strings.ErrorMessages.NoMailAppFoundCaption, ToastLength.Long).Show();
                }

                return true;
            }
            var lShouldOpenInSeparateBrowser = false;
            if( baseURL != "" )
            {
                // Only checked when a base URL is set; otherwise every URL stays in this view.
                lShouldOpenInSeparateBrowser = AndroidSystemManager.Instance.GetWebService().URLmustBeLoadedInSeparateBrowser(baseURL, url );
            }

            if (lShouldOpenInSeparateBrowser)
            {
                AndroidSystemManager.Instance.OpenBrowser(mActivity, url);
                return true;
            }

            // Falls back to the default handling, which lets the WebView load the URL itself.
            return base.ShouldOverrideUrlLoading(view, url);
        }
    }
}
