using Android.Content;
using Android.Util;
using Android.Views;

namespace Ixnezo.Droid.Views
{
    /// <summary>
    /// TextureView that keeps the aspect ratio of the camera preview it shows.
    /// </summary>
    public class AutoFitTextureView : TextureView
    {
        private int mRatioWidth = 0;
        private int mRatioHeight = 0;

        public AutoFitTextureView(Context context) : this(context, null)
        {
        }

        public AutoFitTextureView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public AutoFitTextureView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        // Keeps the ratio of the width and height, then asks for a new layout with it.
        public void SetAspectRatio(int width, int height)
        {
            mRatioWidth = width;
            mRatioHeight = height;
            RequestLayout();
        }
    }
}
