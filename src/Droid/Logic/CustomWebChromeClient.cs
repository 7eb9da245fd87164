/*
 * WebView chrome client that forwards file-chooser requests to MainActivity along with the
 * accepted MIME types.
 */
using System.Linq;
using Android.Webkit;
using Ixnezo.Droid.Activities;

namespace Ixnezo.Droid.logic
{
    public class CustomWebChromeClient : WebChromeClient
    {
        public static int FILECHOOSER_RESULTCODE = 1;
        readonly MainActivity mainActivity;

        public CustomWebChromeClient(MainActivity activity)
        {
            mainActivity = activity;
        }

        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            var data = string.Join("|", fileChooserParams.GetAcceptTypes().Where(x => !string.IsNullOrWhiteSpace(x)));
            return mainActivity.ShowAttachmentDialog(filePathCallback, data);
        }
    }
}
