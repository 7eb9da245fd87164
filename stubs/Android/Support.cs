// Stand-in for the Android Support v4 library (Android.Support.V4.App fragments, ActivityCompat,
// NotificationCompat, NotificationManagerCompat; Android.Support.V4.Content FileProvider): fragment
// transactions run in order, posted to the phone's UI thread as Android does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal bool mResumed, mHidden;
        internal int mContainerId;
        internal View mView;

        public Bundle Arguments { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public bool IsAdded => Activity != null;
        public bool IsHidden => mHidden;
        public Android.Content.Res.Resources Resources => Activity.Resources;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager mManager;
        readonly List<Action> mOperations = new List<Action>();
        internal FragmentTransaction(FragmentManager pManager) { mManager = pManager; }

        public FragmentTransaction Add(int pContainerId, Fragment pFragment) { mOperations.Add(() => mManager.AddNow(pContainerId, pFragment)); return this; }
        public FragmentTransaction Replace(int pContainerId, Fragment pFragment) { mOperations.Add(() => mManager.ReplaceNow(pContainerId, pFragment)); return this; }
        public FragmentTransaction Hide(Fragment pFragment) { mOperations.Add(() => mManager.SetHidden(pFragment, true)); return this; }
        public FragmentTransaction Show(Fragment pFragment) { mOperations.Add(() => mManager.SetHidden(pFragment, false)); return this; }

        public int Commit()
        {
            // A second Commit here posts every operation again, where Android throws
            // IllegalStateException for a transaction that was already committed.
            var lOperations = mOperations.ToList();
            Device.Current.Post(() =>
            {
                foreach (var lOperation in lOperations)
                {
                    lOperation();
                }
            });
            // Always 0 in this stub, where Android returns a negative number unless the
            // transaction was added to the back stack.
            return 0;
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity mActivity;
        internal readonly List<Fragment> mFragments = new List<Fragment>();
        internal FragmentManager(FragmentActivity pActivity) { mActivity = pActivity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void AddNow(int pContainerId, Fragment pFragment)
        {
            if (pFragment.IsAdded)
            {
                throw new InvalidOperationException("Fragment already added: " + pFragment.GetType().Name);
            }
            if (mActivity.mFinished)
            {
                return;
            }
            var lContainer = (ViewGroup)mActivity.FindViewById(pContainerId) ?? throw new ArgumentException("No view found for id " + pContainerId);
            pFragment.Activity = mActivity;
            pFragment.mContainerId = pContainerId;
            mFragments.Add(pFragment);
            pFragment.OnCreate(null);
            pFragment.mView = pFragment.OnCreateView(new LayoutInflater(mActivity), lContainer, null);
            if (pFragment.mView != null)
            {
                pFragment.mView.Visibility = pFragment.mHidden ? ViewStates.Gone : ViewStates.Visible;
                lContainer.AddView(pFragment.mView);
                pFragment.OnViewCreated(pFragment.mView, null);
            }
            pFragment.OnActivityCreated(null);
            if (mActivity.mResumed)
            {
                pFragment.mResumed = true;
                pFragment.OnResume();
            }
        }

        internal void ReplaceNow(int pContainerId, Fragment pFragment)
        {
            foreach (var lOld in mFragments.Where(f => f.mContainerId == pContainerId).ToList())
            {
                if (lOld.mResumed)
                {
                    lOld.mResumed = false;
                    lOld.OnPause();
                }
                lOld.mView?.Parent?.RemoveView(lOld.mView);
                mFragments.Remove(lOld);
                lOld.Activity = null;
            }
            AddNow(pContainerId, pFragment);
        }

        internal void SetHidden(Fragment pFragment, bool pHidden)
        {
            pFragment.mHidden = pHidden;
            if (pFragment.mView != null)
            {
                pFragment.mView.Visibility = pHidden ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        internal void ResumeAll()
        {
            foreach (var lFragment in mFragments.Where(f => !f.mResumed).ToList())
            {
                lFragment.mResumed = true;
                lFragment.OnResume();
            }
        }

        internal void PauseAll()
        {
            foreach (var lFragment in mFragments.Where(f => f.mResumed).ToList())
            {
                lFragment.mResumed = false;
                lFragment.OnPause();
            }
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager mManager;
        public FragmentManager SupportFragmentManager => mManager ??= new FragmentManager(this);
    }

    public static class ActivityCompat
    {
        public interface IOnRequestPermissionsResultCallback
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults);
        }

        public static void RequestPermissions(Android.App.Activity pActivity, string[] pPermissions, int pRequestCode) =>
            Device.Current.RequestPermissions(pActivity, pPermissions, pRequestCode);
    }

    public class NotificationCompat
    {
        public interface IExtender { }

        public class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            /// <summary>
            /// BigText, SetBackground, SetStyle, SetWhen, SetAutoCancel and Extend ignore their
            /// arguments in this stub, so the built notification holds only the content intent,
            /// title and text.
            /// </summary>
            public BigTextStyle BigText(string pText) => this;
        }

        public class WearableExtender : Java.Lang.Object, IExtender
        {
            public WearableExtender SetBackground(Android.Graphics.Bitmap pBitmap) => this;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification mNotification = new Android.App.Notification();
            bool mHasIcon;
            public Builder(Context pContext) { }
            public Builder SetContentIntent(Android.App.PendingIntent pIntent) { mNotification.mContentIntent = pIntent; return this; }
            public Builder SetSmallIcon(int pIcon) { Device.Current.ResourceFile(pIcon); mHasIcon = true; return this; }
            public Builder SetContentTitle(string pTitle) { mNotification.mTitle = pTitle; return this; }
            public Builder SetContentText(string pText) { mNotification.mText = pText; return this; }
            public Builder SetStyle(Style pStyle) => this;
            public Builder SetWhen(long pWhen) => this;
            public Builder SetAutoCancel(bool pAutoCancel) => this;
            public Builder Extend(IExtender pExtender) => this;
            /// <summary>
            /// Here Build itself rejects a missing small icon. On Android, building succeeds and
            /// posting the notification throws IllegalArgumentException.
            /// </summary>
            public Android.App.Notification Build() => mHasIcon ? mNotification : throw new ArgumentException("Invalid notification (no valid small icon)");
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context pContext) => new NotificationManagerCompat();
        public void Notify(int pId, Android.App.Notification pNotification) => Device.Current.Notify(pId, pNotification);
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context pContext, string pAuthority, Java.IO.File pFile)
        {
            if (!Device.Current.Manifest.Authorities.Contains(pAuthority))
            {
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + pAuthority);
            }
            // The stub puts the bare file name after the authority, where the real FileProvider
            // inserts the path name configured for the file's root and keeps its relative path.
            return Android.Net.Uri.Parse("content://" + pAuthority + "/" + System.IO.Path.GetFileName(pFile.AbsolutePath));
        }
    }
}
