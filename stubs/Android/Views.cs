// Stand-in for Android's views and widgets (Android.Views, Android.Widget, Android.Graphics,
// Android.Media, the Support library's ConstraintLayout, SwipeRefreshLayout and Snackbar, and the
// BottomNavigationBar library): views keep their state and the phone (Android.StandIn.Device)
// prints what a user would see or hear.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int mArgb;
        public Color(int pArgb) { mArgb = pArgb; }
        public static Color Argb(int a, int r, int g, int b) => new Color((a << 24) | (r << 16) | (g << 8) | b);
        public static Color Rgb(int r, int g, int b) => Argb(255, r, g, b);
        public static Color Black => Rgb(0, 0, 0);
        public static Color White => Rgb(255, 255, 255);
        public byte R => (byte)(mArgb >> 16);
        public byte G => (byte)(mArgb >> 8);
        public byte B => (byte)mArgb;
        public override string ToString() => "#" + ((uint)mArgb).ToString("X8");
    }

    public class Typeface : Java.Lang.Object
    {
        public string Name { get; private set; }
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager pAssets, string pName) =>
            new Typeface { Name = System.IO.Path.GetFileName(pAssets.Open(pName)) };
    }

    /// <summary>A grey-scale picture: one byte a pixel, 255 white.</summary>
    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; }
        public int Height { get; }
        public byte[] Pixels { get; }
        public Bitmap(int pWidth, int pHeight, byte[] pPixels = null)
        {
            Width = pWidth;
            Height = pHeight;
            Pixels = pPixels ?? Enumerable.Repeat((byte)255, pWidth * pHeight).ToArray();
        }
        public void Recycle() { }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources pResources, int pId)
        {
            // The stub returns a blank 1×1 bitmap instead of decoding the resource's image.
            Device.Current.ResourceFile(pId);
            return new Bitmap(1, 1);
        }
    }

    public enum ImageFormatType { Jpeg = 256 }

    public class SurfaceTexture : Java.Lang.Object
    {
        internal volatile Bitmap mFrame;
        /// <summary>
        /// The requested size is ignored in this stub.
        /// </summary>
        public void SetDefaultBufferSize(int pWidth, int pHeight) { }
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;
        public RectF(float l, float t, float r, float b) { Left = l; Top = t; Right = r; Bottom = b; }
        public float CenterX() => (Left + Right) / 2;
        public float CenterY() => (Top + Bottom) / 2;
        public void Offset(float dx, float dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
    }

    public class Matrix : Java.Lang.Object
    {
        public enum ScaleToFit { Fill }
        /// <summary>
        /// Each transform method leaves the matrix unchanged and returns true, and
        /// TextureView.SetTransform ignores it, so no scaling or rotation takes effect.
        /// </summary>
        public bool SetRectToRect(RectF pSource, RectF pDestination, ScaleToFit pFit) => true;
        public bool PostScale(float sx, float sy, float px, float py) => true;
        public bool PostRotate(float pDegrees, float px, float py) => true;
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        string mName;
        public event EventHandler Completion;

        public static MediaPlayer Create(Context pContext, int pResId)
        {
            Device.Current.ResourceFile(pResId);
            return new MediaPlayer { mName = Device.Current.ResourceName(pResId) };
        }

        public void Start()
        {
            Device.Current.Print("Sound: " + mName);
            // Completion is posted right after Start, with no playback time. Reset and Release
            // change nothing, so Start after Release still plays here, where Android throws
            // IllegalStateException.
            Device.Current.Post(() => Completion?.Invoke(this, EventArgs.Empty));
        }

        public void Reset() { }
        public void Release() { }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public class View : Java.Lang.Object
    {
        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public Android.Graphics.Color? BackgroundColor { get; private set; }
        public ViewGroup Parent { get; internal set; }
        /// <summary>
        /// Every view reports the whole screen size in this stub, not a size measured by layout.
        /// </summary>
        public virtual int Width => Device.ScreenWidth;
        public virtual int Height => Device.ScreenHeight;
        public event EventHandler Click;

        public View(Context pContext) { Context = pContext; }

        public void SetBackgroundColor(Android.Graphics.Color pColor) => BackgroundColor = pColor;
        public void BringToFront() { }
        public void RequestLayout() { }
        public virtual View FindViewById(int pId) => Id == pId ? this : null;
        public T FindViewById<T>(int pId) where T : View => (T)FindViewById(pId);

        public void PerformClick()
        {
            if (Click == null)
            {
                // With no handler the stub throws, where Android's performClick just returns
                // false.
                throw new InvalidOperationException("view " + Id + " has no click handler");
            }
            Click(this, EventArgs.Empty);
        }

        /// <summary>Shown when it and every parent are visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);
        internal virtual void Attached() { }
    }

    public class ViewGroup : View
    {
        public List<View> Children { get; } = new List<View>();
        public ViewGroup(Context pContext) : base(pContext) { }

        public void AddView(View pChild)
        {
            // There is no check that the child already has a parent, so it joins this group and
            // stays in the old group's list, where Android throws IllegalStateException.
            pChild.Parent = this;
            Children.Add(pChild);
            pChild.Attached();
        }

        public void RemoveView(View pChild)
        {
            Children.Remove(pChild);
            pChild.Parent = null;
        }

        public override View FindViewById(int pId) => base.FindViewById(pId) ?? Children.Select(c => c.FindViewById(pId)).FirstOrDefault(v => v != null);

        internal override void Attached()
        {
            foreach (var lChild in Children.ToList())
            {
                lChild.Attached();
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context mContext;
        public LayoutInflater(Context pContext) { mContext = pContext; }

        public View Inflate(int pLayoutId, ViewGroup pContainer, bool pAttachToRoot)
        {
            var lView = Device.Current.Inflate(pLayoutId, mContext, pContainer);
            if (pAttachToRoot)
            {
                pContainer.AddView(lView);
            }
            return lView;
        }
    }

    public class Surface : Java.Lang.Object
    {
        internal Android.Graphics.SurfaceTexture mTexture;
        public Surface() { }
        public Surface(Android.Graphics.SurfaceTexture pTexture) { mTexture = pTexture; }
    }

    public class TextureView : View
    {
        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(Android.Graphics.SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(Android.Graphics.SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(Android.Graphics.SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(Android.Graphics.SurfaceTexture surface);
        }

        ISurfaceTextureListener mListener;
        public TextureView(Context pContext) : base(pContext) { }
        public TextureView(Context pContext, Android.Util.IAttributeSet pAttributes) : base(pContext) { }
        public TextureView(Context pContext, Android.Util.IAttributeSet pAttributes, int pStyle) : base(pContext) { }

        public bool IsAvailable => SurfaceTexture != null;
        public Android.Graphics.SurfaceTexture SurfaceTexture { get; private set; }
        public void SetTransform(Android.Graphics.Matrix pMatrix) { }

        /// <summary>The last frame the camera drew into the surface texture; blank without one.</summary>
        public Android.Graphics.Bitmap Bitmap => SurfaceTexture?.mFrame ?? new Android.Graphics.Bitmap(Device.FrameSize, Device.FrameSize);

        public ISurfaceTextureListener SurfaceTextureListener
        {
            get => mListener;
            set
            {
                mListener = value;
                Device.Current.WhenShown(this, () =>
                {
                    if (SurfaceTexture == null && mListener != null)
                    {
                        SurfaceTexture = new Android.Graphics.SurfaceTexture();
                        mListener.OnSurfaceTextureAvailable(SurfaceTexture, Device.ScreenWidth, Device.ScreenHeight);
                    }
                });
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string mText;
        public static Toast MakeText(Context pContext, string pText, ToastLength pLength) => new Toast { mText = pText };
        /// <summary>
        /// The length passed to MakeText is ignored in this stub.
        /// </summary>
        public void Show() => Device.Current.Print("Toast: " + mText);
    }

    public class TextView : View
    {
        public TextView(Context pContext) : base(pContext) { }
        public string Text { get; set; } = "";
        public Android.Graphics.Typeface Typeface { get; set; }
        public Android.Graphics.Color? TextColor { get; private set; }
        public void SetTextColor(Android.Graphics.Color pColor) => TextColor = pColor;
    }

    public class Button : TextView { public Button(Context pContext) : base(pContext) { } }
    public class ImageView : View { public ImageView(Context pContext) : base(pContext) { } }
    public class ProgressBar : View { public ProgressBar(Context pContext) : base(pContext) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context pContext) : base(pContext) { } }
    public class LinearLayout : ViewGroup { public LinearLayout(Context pContext) : base(pContext) { } }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context pContext) : base(pContext) { } }
}

namespace Android.Support.Constraints
{
    public class ConstraintLayout : Android.Views.ViewGroup { public ConstraintLayout(Context pContext) : base(pContext) { } }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : Android.Views.ViewGroup
    {
        public SwipeRefreshLayout(Context pContext) : base(pContext) { }
        public bool Refreshing { get; set; }
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        string mText;
        public static Snackbar Make(Android.Views.View pView, string pText, int pDuration)
        {
            if (pView == null)
            {
                throw new ArgumentException("No suitable parent found from the given view.");
            }
            return new Snackbar { mText = pText };
        }
        public void Show() => Device.Current.Print("Snackbar: " + mText);
    }
}

namespace BottomNavigationBar.Listeners
{
    public interface IOnTabClickListener
    {
        void OnTabSelected(int position);
        void OnTabReSelected(int position);
    }
}

namespace BottomNavigationBar
{
    using BottomNavigationBar.Listeners;

    public class BottomBarTab : Java.Lang.Object
    {
        public int IconResource { get; }
        public string Title { get; }
        public BottomBarTab(int pIconResource, string pTitle)
        {
            Device.Current.ResourceFile(pIconResource);
            IconResource = pIconResource;
            Title = pTitle;
        }
    }

    public class BottomBar : Android.Views.View
    {
        IOnTabClickListener mListener;
        public BottomBarTab[] Items { get; private set; } = new BottomBarTab[0];
        public int CurrentTabPosition { get; private set; }
        public string ActiveTabColor { get; private set; }

        BottomBar(Context pContext) : base(pContext) { }

        public static BottomBar Attach(Android.App.Activity pActivity, Android.OS.Bundle pSavedInstanceState)
        {
            var lBar = new BottomBar(pActivity);
            ((Android.Views.ViewGroup)pActivity.mContentView).AddView(lBar);
            return lBar;
        }

        /// <summary>
        /// UseFixedMode and OnSaveInstanceState do nothing in this stub, so no tab position is
        /// saved into the bundle.
        /// </summary>
        public void UseFixedMode() { }
        public void SetOnTabClickListener(IOnTabClickListener pListener) => mListener = pListener;
        public void SetActiveTabColor(string pColor) => ActiveTabColor = pColor;
        public void SetItems(params BottomBarTab[] pItems) => Items = pItems;
        public void OnSaveInstanceState(Android.OS.Bundle pOutState) { }

        public void Tap(int pPosition)
        {
            if (pPosition < 0 || pPosition >= Items.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(pPosition));
            }
            if (pPosition == CurrentTabPosition)
            {
                mListener?.OnTabReSelected(pPosition);
            }
            else
            {
                CurrentTabPosition = pPosition;
                mListener?.OnTabSelected(pPosition);
            }
        }
    }
}
