// Stand-in for Android's WebView (Android.Webkit): pages are fetched over HTTP and opened in
// AngleSharp with scripting (AngleSharp.Js); the clients are called as Android calls them.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Js;
using Android.Content;
using Android.StandIn;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool UseWideViewPort { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public class FileChooserParams : Java.Lang.Object
        {
            readonly string[] mAcceptTypes;
            internal FileChooserParams(string[] pAcceptTypes) { mAcceptTypes = pAcceptTypes; }
            public string[] GetAcceptTypes() => mAcceptTypes;
        }

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
    }

    public class WebView : Android.Views.View
    {
        static readonly HttpClient mHttp = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        int mLoads;

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient Client { get; private set; } = new WebViewClient();
        public WebChromeClient ChromeClient { get; private set; }
        public string Url { get; private set; }
        public IDocument Document { get; private set; }

        public WebView(Context pContext) : base(pContext) { }

        public void SetWebViewClient(WebViewClient pClient) => Client = pClient;
        public void SetWebChromeClient(WebChromeClient pClient) => ChromeClient = pClient;
        /// <summary>
        /// Does nothing in this stub, unlike Android's clearCache, which empties the WebView's
        /// resource cache and, when given true, also its files on disk.
        /// </summary>
        public void ClearCache(bool pIncludeDiskFiles) { }

        public void LoadUrl(string pUrl)
        {
            var lLoad = Interlocked.Increment(ref mLoads);
            Url = pUrl;
            Task.Run(async () =>
            {
                string lHtml;
                try
                {
                    // GetStringAsync throws on a non-success status. A 404 or 500 reply therefore
                    // shows the error page below instead of the body the server sent, which
                    // Android would display.
                    lHtml = await mHttp.GetStringAsync(pUrl);
                }
                catch (Exception e)
                {
                    lHtml = "<html><head><title>Webpagina niet beschikbaar</title></head><body>net::ERR " + System.Net.WebUtility.HtmlEncode(e.Message) + "</body></html>";
                }
                // Scripts always run here, whatever Settings.JavaScriptEnabled holds, unlike
                // Android, where JavaScript stays off unless that setting is turned on.
                var lContext = BrowsingContext.New(Configuration.Default.WithJs());
                var lDocument = await lContext.OpenAsync(r => r.Content(lHtml).Address(pUrl));
                await lDocument.WaitUntilAvailable();
                lDocument.ExecuteScript("Object.defineProperty(Element.prototype, 'innerText', { get: function() { return this.textContent; } });");
                Device.Current.Post(() =>
                {
                    if (lLoad != mLoads || (Context as Android.App.Activity)?.IsFinishing == true)
                    {
                        return;
                    }
                    Document = lDocument;
                    Device.Current.Print("Page: " + pUrl + " | " + lDocument.Title);
                    Client.OnPageFinished(this, pUrl);
                });
            });
        }

        /// <summary>Runs the script in the page and hands the callback the result as JSON text.</summary>
        public void EvaluateJavascript(string pScript, IValueCallback pCallback)
        {
            Device.Current.Post(() =>
            {
                string lJson = "null";
                if (Document != null)
                {
                    try
                    {
                        lJson = ToJson(Document.ExecuteScript(pScript));
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Uncaught " + e.Message);
                    }
                }
                pCallback?.OnReceiveValue(new Java.Lang.String(lJson));
            });
        }

        static string ToJson(object pValue)
        {
            if (pValue is Jint.Native.JsValue lJs)
            {
                pValue = lJs.Type == Jint.Runtime.Types.Undefined || lJs.Type == Jint.Runtime.Types.Null ? null : lJs.ToObject();
            }
            switch (pValue)
            {
                case null: return "null";
                case string s: return System.Text.Json.JsonSerializer.Serialize(s);
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString(CultureInfo.InvariantCulture);
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                // Objects and arrays all come back as {} in this stub, unlike Android, which hands
                // the callback their JSON form.
                default: return "{}";
            }
        }

        /// <summary>The page's text, as the phone's screen shows it.</summary>
        public string Text => Document?.Body == null ? "" :
            string.Join(" ", Document.Body.Descendants<IText>().SelectMany(t => t.Data.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));
    }
}
