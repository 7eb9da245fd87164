/*
 * Shows a scanner screen with a single VisionFragment. Init copies the "TopText", "BottomText" and
 * "InfoButtonURL" extras from the launching intent into the fragment's arguments, then puts the
 * fragment into the scan_fragment container.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using Ixnezo.Droid.Fragments;
using Ixnezo.Droid.logic;

namespace Ixnezo.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ScanActivity : FragmentActivity
    {
        /// <summary>
        /// This is an instance field, so it starts as null in every new activity, and Init creates
        /// a fresh fragment in each OnCreate.
        /// </summary>
        private VisionFragment savedScanFragment;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_scan);
            Init();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AndroidSystemManager.Instance.CurrentActivty = this;
        }

        private void Init()
        {
            string lTopText = this.Intent.GetStringExtra("TopText");
            string lBottomText = this.Intent.GetStringExtra("BottomText");
            string lInfoButtonURL = this.Intent.GetStringExtra("InfoButtonURL");
            if (savedScanFragment is null)
            {
                savedScanFragment = new VisionFragment();
            }
            Bundle lBundle = new Bundle();
            lBundle.PutString("TopText", lTopText);
            lBundle.PutString("BottomText", lBottomText);
            lBundle.PutString("InfoButtonURL", lInfoButtonURL);
            // Missing extras are stored as null values under their keys.
            savedScanFragment.Arguments = lBundle;

            Android.Support.V4.App.FragmentTransaction lTransaction = SupportFragmentManager.BeginTransaction();
            // Replace swaps out any fragment already in the container, so only one scanner is
            // attached.
            lTransaction.Replace(Resource.Id.scan_fragment, savedScanFragment);
            lTransaction.Commit();
            AndroidSystemManager.Instance.ServerLog("ScanActivity: Camera launched");
        }

    }
}
