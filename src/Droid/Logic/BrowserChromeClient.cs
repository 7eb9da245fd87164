using Android.Support.Constraints;
using Android.Webkit;

namespace Ixnezo.Droid.logic
{
    /// <summary>
    /// Chrome client of the standalone browser; it keeps the browser's controls and content
    /// wrappers.
    /// </summary>
    public class BrowserChromeClient : WebChromeClient
    {
        readonly ConstraintLayout mControlsWrapper;
        readonly ConstraintLayout mContentWrapper;

        public BrowserChromeClient(ConstraintLayout pControlsWrapper, ConstraintLayout pContentWrapper)
        {
            mControlsWrapper = pControlsWrapper;
            mContentWrapper = pContentWrapper;
        }
    }
}
