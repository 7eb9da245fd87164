/*
 * Hosts the main screen: a bottom bar with profile, card, scan and settings tabs over fragments
 * that are created once and then shown or hidden. Profile and settings share one WebFragment,
 * switched with OpenSettings and CloseSettings. The card tab has its own WebFragment on the
 * DigiCard URL, and scan uses a VisionFragment. InitLayout selects the profile tab first, which
 * creates the web fragment and the tab items before the user acts. The activity also hosts file
 * uploads for web pages. ShowAttachmentDialog stores the callback and starts a gallery or camera
 * chooser, and OnActivityResult passes the chosen URI back once and then clears the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using BottomNavigationBar;
using BottomNavigationBar.Listeners;
using Ixnezo.Droid.Fragments;
using Ixnezo.Droid.logic;
using Ixnezo.Droid.Listeners;

namespace Ixnezo.Droid.Activities
{
    [Activity(Name = "com.ixnezo.mijnpassie.MainActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FragmentActivity, ActivityCompat.IOnRequestPermissionsResultCallback, IOnTabClickListener
    {
        /// <summary>
        /// Static, so its value outlives a single MainActivity instance. -1 means no tab has been
        /// selected yet.
        /// </summary>
        public static int mCurrentTabIndex = -1;
        public const int PROFILE_TAB_INDEX = 0;
        public const int CARD_TAB_INDEX = 1;
        public const int SCAN_TAB_INDEX = 2;
        public const int SETTINGS_TAB_INDEX = 3;

        private VisionFragment scanFragment;
        private WebFragment webFragment;
        /// <summary>
        /// Created in InitLayout with the DigiCard URL and added to the layout the first time the
        /// card tab is selected.
        /// </summary>
        private WebFragment cardFragment;

        /// <summary>
        /// These flags make sure each fragment is added to the layout only once per activity
        /// instance.
        /// </summary>
        private bool mScanTabInitialised = false;
        private bool mCardTabInitialised = false;
        private bool mWebFragmentInitialised = false;


        /// <summary>
        /// True after the settings tab called OpenSettings on the shared web fragment. The next
        /// profile selection then calls CloseSettings and clears it.
        /// </summary>
        private bool settingsOpen = false;
        /// <summary>
        /// This is set by a reselect of the profile tab before it runs OnTabSelected, which then
        /// reloads the profile URL.
        /// </summary>
        private bool mComingFromReselect = false;

        /// <summary>
        /// Built on the first OnTabSelected call. Because InitLayout selects profile first,
        /// webFragment already exists by then. The list is not rebuilt later.
        /// </summary>
        private List<Android.Support.V4.App.Fragment> mAllFragments;

        private BottomBar mBottomBar;
        private const int FILECHOOSER_RESULTCODE = 1;
        /// <summary>
        /// The pending web upload callback. It is delivered once in OnActivityResult and then set
        /// to null.
        /// </summary>
        private IValueCallback uploadMessage;
        private Android.Net.Uri imageUri = null;
        /// <summary>
        /// Records which profile icon variant the current tab items use, so InitTabs rebuilds them
        /// only when that changes.
        /// </summary>
        private bool mTabsInitedWithProfileSelected = false;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_main_tabs);
            // Attach receives the saved state, which restores the bar that OnSaveInstanceState
            // stored.
            mBottomBar = BottomBar.Attach(this, savedInstanceState);
            mBottomBar.UseFixedMode();

            InitLayout();
        }

        private void InitLayout()
        {
            scanFragment = new VisionFragment();
            cardFragment = new WebFragment(AndroidSystemManager.Instance.GetDigiCardURL(), false);

            mBottomBar.SetOnTabClickListener(this);
            mBottomBar.SetActiveTabColor("#FF9800");

            // Selecting profile here creates the shared web fragment and sets the tab items.
            OnTabSelected(PROFILE_TAB_INDEX);
        }
        protected override void OnResume()
        {
            base.OnResume();
            AndroidSystemManager.Instance.CurrentActivty = this;
        }

        public override void OnBackPressed()
        {
            // On the profile and settings tabs, Back goes to the shared web fragment's
            // IBackButtonListener. The exit dialog is used only if that fragment does not exist
            // yet, or on the other tabs.
            if(mCurrentTabIndex == PROFILE_TAB_INDEX || mCurrentTabIndex == SETTINGS_TAB_INDEX)
            {
                IBackButtonListener lBackButtonListener = webFragment;
                if(lBackButtonListener != null)
                {
                    lBackButtonListener.OnBackPressed();
                }
                else
                {
                    ShowExitDialog();
                }
            }
            else
            { 
                ShowExitDialog();
            }
        }

        /// <summary>
        /// The positive button finishes the activity. The negative button only closes the dialog.
        /// </summary>
        public void ShowExitDialog()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("Afsluiten");
            alert.SetMessage("Weet u zeker dat u de applicatie wilt afsluiten?");
            alert.SetPositiveButton("Ja", (senderAlert, args) =>
            {
                Finish();
            });
            alert.SetNegativeButton("Nee", (senderAlert, args) =>
            {
            });

            Dialog lDialog = alert.Create();
            lDialog.Show();
            alert.Dispose();
        }

        private void AddFragment(Android.Support.V4.App.Fragment frg)
        {
            // The IsAdded guard matters because adding a fragment that is already added throws.
            if (!frg.IsAdded)
            {
                Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                transaction.Add(Resource.Id.relativeLayout2, frg);
                transaction.Commit();
            }
        }

        private void InitTabs(bool pProfileSelected)
        {
            // Example: moving from profile (true) to card (false) rebuilds the items with the
            // plain profile icon. Moving from card to scan (false to false) keeps the existing
            // items.
            if (pProfileSelected != mTabsInitedWithProfileSelected || mBottomBar.Items.Length == 0)
            {
                mBottomBar.SetItems(new BottomBarTab(pProfileSelected ? Resource.Drawable.menu_userotational : Resource.Drawable.menu_user, Strings.TabCaptions.MyProfile),
                                    new BottomBarTab(Resource.Drawable.menu_card, Strings.TabCaptions.MyCard),
                                    new BottomBarTab(Resource.Drawable.menu_scan, Strings.TabCaptions.Scan),
                                    new BottomBarTab(Resource.Drawable.menu_settings, Strings.TabCaptions.Settings));
                mTabsInitedWithProfileSelected = pProfileSelected;
            }
        }

        public void OnTabSelected(int position)
        {
            InitTabs(position == PROFILE_TAB_INDEX);
            // Profile is handled even when it is already current, so a reselect can reach the URL
            // reload. Other tabs do nothing when tapped again.
            if (position != mCurrentTabIndex || position == PROFILE_TAB_INDEX)
            {
                Android.Support.V4.App.Fragment lCurrentFragment = null;
                Bundle lBundle = new Bundle();
                switch (position)
                {
                    case SCAN_TAB_INDEX:
                        // Scan sets AppMode to CardScanner. The card tab leaves AppMode unchanged.
                        AndroidSystemManager.Instance.AppMode = AppModeEnum.CardScanner;
                        lCurrentFragment = scanFragment;
                        if (!mScanTabInitialised)
                        {
                            // Arguments are attached only once, before the fragment is first
                            // added, with the default texts and IsInProfileView set to true.
                            lCurrentFragment.Arguments = lBundle;
                            lCurrentFragment.Arguments.PutString("TopText", Strings.ScannerText.DefaultTopText);
                            lCurrentFragment.Arguments.PutString("BottomText", Strings.ScannerText.DefaultBottomText);
                            lCurrentFragment.Arguments.PutBoolean("IsInProfileView", true);

                            AddFragment(lCurrentFragment);
                            mScanTabInitialised = true;
                        }
                        AndroidSystemManager.Instance.ServerLog("MainActivity:Scan tab loaded");
                        break;

                    case CARD_TAB_INDEX:
                        if(!mCardTabInitialised)
                        {
                            // If adding throws, the error is swallowed and the flag stays false,
                            // so the next card selection tries again.
                            try
                            {
                                AddFragment(cardFragment);
                                mCardTabInitialised = true;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        lCurrentFragment = cardFragment;
                        AndroidSystemManager.Instance.ServerLog("MainActivity:Card tab loaded");
                        break;

                    case PROFILE_TAB_INDEX:
                        AndroidSystemManager.Instance.AppMode = AppModeEnum.PersonalPassport;
                        if(!mWebFragmentInitialised)
                        {
                            // The second argument is false here and true in the settings branch,
                            // so the tab that first creates the shared fragment decides its
                            // starting mode.
                            webFragment = new WebFragment(AndroidSystemManager.Instance.GetEmployeeUrl(), false);
                            AddFragment(webFragment);
                            mWebFragmentInitialised = true;
                        }
                        else
                        {
                            if(settingsOpen)
                            {
                                webFragment.CloseSettings();
                                settingsOpen = false;
                            }

                            // This flag is set by OnTabReSelected before this call, so a
                            // reselect reloads the URL.
                            if(mComingFromReselect)
                            {
                                mComingFromReselect = false;
                                webFragment.OpenURL(AndroidSystemManager.Instance.GetEmployeeUrl());
                            }
                        }
                        // Tells the shared fragment which of its two tabs is currently showing it.
                        webFragment.settingsTabSelected = false;
                        lCurrentFragment = webFragment;
                        AndroidSystemManager.Instance.ServerLog("MainActivity:Profile tab loaded");
                        break;

                    case SETTINGS_TAB_INDEX:
                        AndroidSystemManager.Instance.AppMode = AppModeEnum.PersonalPassport;
                        if(!mWebFragmentInitialised)
                        {
                            webFragment = new WebFragment(AndroidSystemManager.Instance.GetEmployeeUrl(), true);
                            AddFragment(webFragment);
                            mWebFragmentInitialised = true;
                        }
                        else
                        {
                            // On an existing fragment, settings is opened in place, and
                            // settingsOpen records that for the next profile selection.
                            webFragment.OpenSettings();
                            settingsOpen = true;
                        }
                        webFragment.settingsTabSelected = true;
                        lCurrentFragment = webFragment;
                        AndroidSystemManager.Instance.ServerLog("MainActivity:Settings tab loaded");
                        break;
                }
                mCurrentTabIndex = position;


                if (mAllFragments == null)
                {
                    mAllFragments = new List<Android.Support.V4.App.Fragment>()
                    {
                        webFragment,
                        cardFragment,
                        scanFragment
                    };
                }

                // lCurrentFragment stays null only for a position that matches no case. Then the
                // visible fragment is left unchanged.
                if (lCurrentFragment != null)
                {
                    Android.Support.V4.App.FragmentTransaction lTransaction = SupportFragmentManager.BeginTransaction();
                    // One transaction hides every known fragment and shows the selected one, so
                    // only one tab's content is visible at a time.
                    foreach(Android.Support.V4.App.Fragment lFragment in mAllFragments)
                    {
                        if(lFragment != null)
                        {
                            lTransaction.Hide(lFragment);
                        }
                    }
                    lTransaction.Show(lCurrentFragment);

                    lTransaction.Commit();
                }
            }
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores the bottom bar's state so that BottomBar.Attach can restore it.
            mBottomBar.OnSaveInstanceState(outState);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Results from other requests, or arriving with no pending callback, are ignored.
            if (requestCode == FILECHOOSER_RESULTCODE && uploadMessage != null)
            {
                Android.Net.Uri[] results = null;
                if (resultCode == Result.Ok && data != null)
                {
                    if (data.Data != null)
                    {
                        results = new Android.Net.Uri[] { data.Data };
                    }

                }
                // A camera capture returns no data URI, so the pre-created photo URI is used
                // instead. If nothing is chosen, null is passed, which cancels the upload; the photo
                // URI is cleared with the callback so that a later chooser cannot pass it on.
                if (imageUri != null && results == null && resultCode == Result.Ok)
                {
                    results = new Android.Net.Uri[] { imageUri };
                }
                uploadMessage.OnReceiveValue(results);
                uploadMessage = null;
                imageUri = null;
            }
        }

        public bool ShowAttachmentDialog(IValueCallback valueCallback, string pAcceptTypes)
        {
            bool takePhotoEnabled = pAcceptTypes.Contains("image/");
            uploadMessage = valueCallback;
            Intent galleryIntent = new Intent(Intent.ActionOpenDocument);
            galleryIntent.AddCategory(Intent.CategoryOpenable);
            if (pAcceptTypes.Contains("|"))
            {
                galleryIntent.SetType("*/*");
                galleryIntent.PutExtra(Intent.ExtraMimeTypes, pAcceptTypes.Split('|'));
            }
            else
            {
                galleryIntent.SetType(pAcceptTypes);
            }
            if (takePhotoEnabled)
            {

                Intent chooserIntent = Intent.CreateChooser(galleryIntent, takePhotoEnabled ? Strings.SystemStrings.FileChooser_SelectFileOrTakePicture : Strings.SystemStrings.FileChooser_SelectFile);
                Intent takePictureIntent = new Intent(MediaStore.ActionImageCapture);
                // The camera is offered only when a camera app resolves; the chooser is started
                // either way.
                if (takePictureIntent.ResolveActivity(PackageManager) != null)
                {
                    Java.IO.File photoFile = createImageFile();
                    // The authority PackageName + ".fileprovider" must match a FileProvider
                    // declared for this package, or GetUriForFile throws. The URI is kept so
                    // OnActivityResult can return it after a capture.
                    imageUri = FileProvider.GetUriForFile(global::Android.App.Application.Context, PackageName + ".fileprovider", photoFile);
                    takePictureIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    takePictureIntent.AddFlags(ActivityFlags.GrantWriteUriPermission);
                    takePictureIntent.AddFlags(ActivityFlags.GrantPersistableUriPermission);
                    takePictureIntent.PutExtra(MediaStore.ExtraOutput, imageUri);

                    // The camera intent is added as an extra initial choice next to the document
                    // picker.
                    chooserIntent.PutExtra(Intent.ExtraInitialIntents, new IParcelable[] { takePictureIntent });
                }
                // The result returns to OnActivityResult under FILECHOOSER_RESULTCODE.
                StartActivityForResult(Intent.CreateChooser(chooserIntent, Strings.SystemStrings.FileChooser_Caption), FILECHOOSER_RESULTCODE);
            }
            else
            {
                StartActivityForResult(galleryIntent, FILECHOOSER_RESULTCODE);
            }

            // Returns true in every case once a chooser has been started.
            return true;
        }

        private Java.IO.File createImageFile()
        {
            // Photos go to an "Ixnezo" folder in the app's external pictures directory, which is
            // created if it is missing.
            Java.IO.File file = new Java.IO.File(Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures), "Ixnezo");
            if (!file.Exists())
            {
                file.Mkdirs();
            }

            // The name uses the current UTC time in Unix milliseconds, giving
            // IMG_<milliseconds>.jpg.
            string imageFileName = string.Format("IMG_{0}.jpg", new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds());
            return new Java.IO.File(file, imageFileName);
        }

        public void OnTabReSelected(int position)
        {
            Android.Util.Log.Debug("MainActivity", "Reselected tab: " + position);
            // Only a profile reselect does anything. It arms the URL reload and then re-runs the
            // selection.
            if (position == PROFILE_TAB_INDEX)
            {
                mComingFromReselect = true;
                OnTabSelected(position);
            }
        }
    }
}
