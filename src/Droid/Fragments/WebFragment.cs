/*
 * Hosts a JavaScript-enabled WebView that loads the URL given at construction and treats it as the
 * base URL. SettingsWebView intercepts navigation: restart requests, ":IXNEZO:" codes on the
 * settings tab, mailto links, "external/" links and links the web service says must leave the app
 * are handled natively, and the rest load in place. When a page finishes, it runs a script, and
 * JavaScriptCallBackObject acts on the returned word (RELOAD, CLOSEFORM or CONFIRMCLOSE). Back
 * presses either show the exit dialog or run in-page scripts whose result goes to JSValueCallback.
 * The client and callback share state through the fragment's public progressBar, webView, baseURL,
 * isSettingsPage and confirmClose.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Ixnezo.Droid.Listeners;
namespace Ixnezo.Droid.Fragments
{
    public class WebFragment : Android.Support.V4.App.Fragment, IBackButtonListener
    {
        /// <summary>
        /// Public so the web client can show and hide it during loads.
        /// </summary>
        public ProgressBar progressBar;
        public Android.Webkit.WebView webView { get; set; }
        private string URL;
        /// <summary>
        /// When true, the first finished page runs the passport settings action once and then
        /// clears the flag.
        /// </summary>
        public bool isSettingsPage { get; set; }
        public bool settingsTabSelected { get; set; }
        /// <summary>
        /// Reset to false each time the view is built; set to true when the page answers
        /// CONFIRMCLOSE.
        /// </summary>
        public bool confirmClose { get; set; }
        /// <summary>
        /// An empty value makes the client treat this as a standalone browser: no host checks, and
        /// the CONFIRMCLOSE query script runs instead of the login-screen one.
        /// </summary>
        public string baseURL = "";

        /// <summary>
        /// The URL is kept in the arguments as well, so a fragment recreated by the system through
        /// the empty constructor loads it again.
        /// </summary>
        public WebFragment(string URL, bool isSettingsPage = false)
        {
            this.URL = URL;
            this.isSettingsPage = isSettingsPage;
            Arguments = new Bundle();
            Arguments.PutString("URL", URL);
        }

        public WebFragment()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A fragment without arguments ends up with a null URL.
            URL = Arguments?.GetString("URL");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.browser_fragment, container, false);

            webView = rootView.FindViewById<Android.Webkit.WebView>(Resource.Id.webview);
            progressBar = rootView.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBar);

            confirmClose = false;
            // Kept hidden until OnPageFinished shows it, so no half-loaded page is seen.
            webView.Visibility = ViewStates.Invisible;
            webView.Settings.JavaScriptEnabled = true;
            webView.SetWebViewClient(new SettingsWebView(this));
            webView.SetWebChromeClient(new Ixnezo.Droid.logic.CustomWebChromeClient((Activities.MainActivity)Activity));
            // Compatibility mode lets some HTTP content load inside HTTPS pages.
            webView.Settings.MixedContentMode = Android.Webkit.MixedContentHandling.CompatibilityMode;

            webView.LoadUrl(URL);
            baseURL = URL;
            
            return rootView;
        }

        public void OpenURL(string url)
        {
            // baseURL is left unchanged, so host checks still compare against the first loaded
            // URL.
            webView.LoadUrl(url);
        }

        public void OpenSettings()
        {
            // Fire and forget: the script's result is not read.
            webView.EvaluateJavascript("GetParent().DoAction('RunScript', 'InteractivePassport_UserAction;PassportSettings')", null);
        }

        public void CloseSettings()
        {
            webView.EvaluateJavascript("GetParent().DoAction('RunScript', 'InteractivePassport_ClosePassportSettings;')", null);
        }
        public void OnBackPressed(bool isOnMainPage)
        {
            if (isOnMainPage)
            {
                var activity = (Activities.MainActivity)Activity;
                activity.ShowExitDialog();
            }
            else
            {
                // Off the main page, it clicks every element with id appBackButton or backToList.
                webView.EvaluateJavascript("(function(){var backBtn=document.querySelectorAll(\"#appBackButton,#backToList\");backBtn.forEach(element=>{element.click()})})();", null);
            }
        }

        public void OnBackPressed()
        {
            if (this.settingsTabSelected)
            {
                // On the settings tab the script returns true only when the page has no
                // appBackButton.
                webView.EvaluateJavascript("(function(){var btn = document.getElementById('appBackButton'); if(btn !== null){return false;} return true;})();", new JSValueCallback(this));
            }
            else
            {
                webView.EvaluateJavascript("(function(){var result = false; var l = ['ToDoList', 'Organisation']; l.forEach(e => {if(GetBreadcrumbs().startsWith(e)) {result = true;}}); return result;})();", new JSValueCallback(this));
            }
             
        }
    }

    public class SettingsWebView : Android.Webkit.WebViewClient
    {
        WebFragment parent;
        public SettingsWebView(WebFragment parent)
        {
            this.parent = parent;
        }
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request)
        {
            // Made visible before the checks; the branches after which no page loads here hide it
            // again, and the others leave it shown until a later page finishes.
            parent.progressBar.Visibility = ViewStates.Visible;
            string url = request.Url.ToString();
            // Returning true stops the WebView from loading the URL itself.
            if (url.Contains("AppAction:Restart"))
            {
                logic.AndroidSystemManager.Instance.GotoIntroActivity(this.parent.Activity);
                return true;
            }
            else if (url.Contains(":IXNEZO:") && Activities.MainActivity.mCurrentTabIndex == Activities.MainActivity.SETTINGS_TAB_INDEX)
            {
                // The prefix given by Globals.GetStringPartX is removed, every occurrence via
                // Replace, and the rest is handled as a scan result; this applies only while the
                // settings tab is current.
                string urlPrefix = Globals.GetStringPartX(url, ":IXNEZO:");
                url = url.Replace(urlPrefix, "");
                parent.progressBar.Visibility = ViewStates.Gone;
                logic.AndroidSystemManager.Instance.QRScanResultDecision(parent.Activity, url);
                return true;
            }
            else if (url.ToLower().StartsWith("mailto:", StringComparison.Ordinal))
            {
                parent.progressBar.Visibility = ViewStates.Gone;
                var i = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse(url));
                try
                {
                    parent.Activity.StartActivity(i);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(parent.Activity, Strings.ErrorMessages.NoMailAppFoundCaption, ToastLength.Long).Show();
                }
                return true;
            }
            else if (url.ToLower().StartsWith("https://external/") || url.ToLower().StartsWith("http://external/"))
            {
                parent.progressBar.Visibility = ViewStates.Gone;
                var externalUrl = "";
                if (url.ToLower().StartsWith("https://external/"))
                {
                    // Everything after the prefix, in its original case, becomes the URI opened by
                    // the browsable view intent.
                    externalUrl = url.Substring("https://external/".Length);
                }
                else
                {
                    externalUrl = url.Substring("http://external/".Length);
                }
                var i = new Intent(Intent.ActionView);
                i.AddCategory(Intent.CategoryBrowsable);
                i.SetData(Android.Net.Uri.Parse(externalUrl));
                parent.Activity.StartActivity(i);
                return true;
            }
            else
            {
                // With no base URL, every other link loads inside this view.
                bool linkIsExternal = false;
                //if loading the base URL ALWAYS load. Otherwise if the current base and the new URL don't have the same hostname then open them in the standalone browser
                if (parent.baseURL != "")
                    linkIsExternal = logic.AndroidSystemManager.Instance.GetWebService().URLmustBeLoadedInSeparateBrowser(parent.baseURL, url);

                if (linkIsExternal)
                {
                    logic.AndroidSystemManager.Instance.OpenBrowser(parent.Activity, url);
                    return true;
                }
            }
            
            // The default also lets the WebView load same-host links itself.
            return base.ShouldOverrideUrlLoading(view, request);
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            parent.progressBar.Visibility = ViewStates.Gone;
            if(parent.isSettingsPage)
            {
                // The current breadcrumbs are appended to the settings action.
                parent.webView.EvaluateJavascript("GetParent().DoAction('RunScript', 'InteractivePassport_UserAction;PassportSettings;' + GetBreadcrumbs()); ", null);
                parent.isSettingsPage = false;
            }


            // Each finished page runs one of two query scripts, and JavaScriptCallBackObject
            // handles its result.
            if(parent.baseURL != "")
                view.EvaluateJavascript(Strings.URLs.AnalyseLoginScreenJavaScriptExpression, new JavaScriptCallBackObject(parent));
            else //this is a 'standalone' browser. Get the CONFIRMCLOSE value
                view.EvaluateJavascript(Strings.URLs.StandAloneBrowserGetAppActionExpression, new JavaScriptCallBackObject(parent));



            // The view is shown only now, after its first page has finished.
            parent.webView.Visibility = ViewStates.Visible;
            parent.progressBar.Visibility = ViewStates.Invisible;
            base.OnPageFinished(view, url);
        }
    }


    class JavaScriptCallBackObject : Java.Lang.Object, Android.Webkit.IValueCallback
    {
        WebFragment parent;
        public JavaScriptCallBackObject(WebFragment parent)
        {
            this.parent = parent;
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
            // EvaluateJavascript returns JSON, so a string comes back in quotes: "\"RELOAD\""
            // becomes RELOAD, and any other value does nothing.
            string optionValueString = ((string)value).Replace("\"", "");
            switch(optionValueString)
            {
                case "RELOAD":
                    // Reloads the base URL only outside standalone mode.
                    if(parent.baseURL != "")
                        parent.webView.LoadUrl(parent.baseURL);
                    break;
                case "CLOSEFORM":
                    // The form closes only when the host activity's Java class name equals this
                    // BrowserActivity name exactly.
                    if (parent.Activity.Class.Name == "com.ixnezo.mijnpassie.BrowserActivity")
                        parent.Activity.Finish();
                    break;
                case "CONFIRMCLOSE":
                   
                    parent.confirmClose = true;
                    break;
            }
            return;
        }
    }
}
