// The phone: the stand-in's own class that plays the Android device for the app. It reads the
// app's manifest and Resource class, runs one UI thread, keeps the activity stack, preferences,
// permissions, notifications and the other apps, and reads the console's commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace Android.StandIn
{
    public class Device
    {
        /// <summary>
        /// Fixed sizes: every run has a 1080 by 1920 screen and square 400-pixel camera frames,
        /// where a real phone reports the sizes of its own display and camera.
        /// </summary>
        public const int ScreenWidth = 1080, ScreenHeight = 1920, FrameSize = 400;
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        public static Device Current { get; private set; }

        public class AppManifest
        {
            public string Package, VersionName;
            public int VersionCode;
            public HashSet<string> Permissions = new HashSet<string>(), Authorities = new HashSet<string>();
        }

        readonly Assembly mApp;
        readonly List<Type> mViewTypes;
        readonly string mResources, mAssets;
        readonly Dictionary<int, KeyValuePair<string, string>> mResourceNames = new Dictionary<int, KeyValuePair<string, string>>();
        readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
        readonly Thread mUiThread;
        readonly List<Activity> mStack = new List<Activity>();
        readonly Dictionary<Activity, KeyValuePair<Activity, int>> mCallers = new Dictionary<Activity, KeyValuePair<Activity, int>>();
        readonly List<KeyValuePair<View, Action>> mWhenShown = new List<KeyValuePair<View, Action>>();
        readonly List<KeyValuePair<int, Notification>> mNotifications = new List<KeyValuePair<int, Notification>>();
        readonly HashSet<string> mRemovedApps = new HashSet<string>();
        readonly List<string> mLines = new List<string>();
        HashSet<string> mGranted;
        AlertDialog mDialog;
        Tuple<Activity, string[], int> mPermissionRequest;
        KeyValuePair<Activity, int>? mPicker;
        Firebase.Messaging.FirebaseMessagingService mMessagingService;
        string mScene;
        int mStarted;
        Android.Graphics.Bitmap mSceneFrame;

        public AppManifest Manifest { get; } = new AppManifest();
        public string DataFolder { get; }
        public Context AppContext { get; } = new Application();
        public Java.Lang.Object Camera { get; } = new Android.Hardware.Camera2.CameraManager();
        public Preferences Preferences { get; }
        public bool NetworkOn { get; private set; } = true;
        public Activity Top => mStack.LastOrDefault(a => !a.mFinished) ;
        public IReadOnlyList<Activity> Activities => mStack.ToList();

        Device(Assembly pApp, string pDataFolder)
        {
            mApp = pApp;
            var lFolder = Path.GetDirectoryName(pApp.Location);
            mResources = Path.Combine(lFolder, "Resources");
            mAssets = Path.Combine(lFolder, "Assets");
            DataFolder = Path.GetFullPath(pDataFolder);
            Directory.CreateDirectory(DataFolder);

            var lManifest = XDocument.Load(Path.Combine(lFolder, "AndroidManifest.xml")).Root;
            Manifest.Package = (string)lManifest.Attribute("package");
            Manifest.VersionName = (string)lManifest.Attribute(A + "versionName");
            Manifest.VersionCode = (int)lManifest.Attribute(A + "versionCode");
            Manifest.Permissions.UnionWith(lManifest.Elements("uses-permission").Select(e => (string)e.Attribute(A + "name")));
            Manifest.Authorities.UnionWith(lManifest.Descendants("provider").SelectMany(e => ((string)e.Attribute(A + "authorities")).Split(';')));

            var lResource = pApp.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            foreach (var lKind in lResource.GetNestedTypes().Where(t => t.Name != "Styleable"))
            {
                foreach (var lField in lKind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    mResourceNames.TryAdd((int)lField.GetRawConstantValue(), new KeyValuePair<string, string>(lKind.Name.ToLowerInvariant(), lField.Name));
                }
            }

            mViewTypes = typeof(Device).Assembly.GetTypes().Concat(pApp.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t)).ToList();
            Preferences = new Preferences(Path.Combine(DataFolder, "preferences.txt"));
            mGranted = new HashSet<string>(ReadLines("permissions.txt"));
            mUiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            mUiThread.Start();
        }

        /// <summary>Starts the phone for the app's assembly, with its data in the folder.</summary>
        public static Device Start(Assembly pApp, string pDataFolder) => Current = new Device(pApp, pDataFolder);

        // ** UI thread ** //

        class UiContext : SynchronizationContext
        {
            readonly Device mDevice;
            public UiContext(Device pDevice) { mDevice = pDevice; }
            public override void Post(SendOrPostCallback d, object state) => mDevice.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => mDevice.Invoke(() => d(state));
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var lAction in mQueue.GetConsumingEnumerable())
            {
                try
                {
                    lAction();
                    foreach (var lPending in mWhenShown.Where(p => IsOnScreen(p.Key)).ToList())
                    {
                        mWhenShown.Remove(lPending);
                        lPending.Value();
                    }
                }
                catch (Exception e)
                {
                    // An exception from queued work is printed and the loop takes the next action,
                    // so the app keeps running; on Android an uncaught exception on the main
                    // thread ends the app's process.
                    Print("Crash: " + e);
                }
            }
        }

        public bool OnUiThread => Thread.CurrentThread == mUiThread;
        public void Post(Action pAction) => mQueue.Add(pAction);
        public void RunOnUiThread(Action pAction) { if (OnUiThread) pAction(); else Post(pAction); }

        /// <summary>Runs the work on the UI thread and waits for it.</summary>
        public void Invoke(Action pAction)
        {
            if (OnUiThread)
            {
                pAction();
                return;
            }
            Exception lError = null;
            using (var lDone = new ManualResetEventSlim())
            {
                Post(() => { try { pAction(); } catch (Exception e) { lError = e; } finally { lDone.Set(); } });
                if (!lDone.Wait(TimeSpan.FromSeconds(60)))
                {
                    throw new TimeoutException("the UI thread is blocked");
                }
            }
            if (lError != null)
            {
                throw lError;
            }
        }

        // ** What the phone shows ** //

        public void Print(string pLine)
        {
            lock (mLines)
            {
                mLines.Add(pLine);
            }
            Console.WriteLine(pLine);
        }

        public List<string> Lines { get { lock (mLines) return mLines.ToList(); } }
        public void ClearLines() { lock (mLines) mLines.Clear(); }

        /// <summary>Waits until the condition holds; false after the timeout.</summary>
        public bool WaitFor(Func<bool> pCondition, int pTimeoutMs = 30000)
        {
            var lEnd = DateTime.UtcNow.AddMilliseconds(pTimeoutMs);
            while (DateTime.UtcNow < lEnd)
            {
                bool lHolds = false;
                Invoke(() => lHolds = pCondition());
                if (lHolds)
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        // ** Resources ** //

        public string ResourceName(int pId) => mResourceNames.TryGetValue(pId, out var lName) ? lName.Value : throw new Java.Lang.Exception("Resources$NotFoundException: 0x" + pId.ToString("x"));
        public string ResourceKind(int pId) => mResourceNames.TryGetValue(pId, out var lName) ? lName.Key : null;
        public int ResourceId(string pKind, string pName) => mResourceNames.FirstOrDefault(p => p.Value.Key == pKind && p.Value.Value == pName).Key;

        /// <summary>The file behind a drawable, mipmap, raw or layout id; throws where Android would.</summary>
        public string ResourceFile(int pId)
        {
            var lName = ResourceName(pId);
            var lKind = ResourceKind(pId);
            // Picks the first file of that name in any folder whose name starts with the kind, so
            // "drawable-hdpi" and "drawable" count alike and the file system decides the order;
            // Android instead chooses the folder whose qualifiers best match the device's
            // configuration.
            var lFile = Directory.Exists(mResources)
                ? Directory.GetDirectories(mResources).Where(d => Path.GetFileName(d).Split('-')[0] == lKind)
                    .SelectMany(Directory.GetFiles).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), lName, StringComparison.OrdinalIgnoreCase))
                : null;
            return lFile ?? throw new Java.Lang.Exception("Resources$NotFoundException: " + lKind + "/" + lName);
        }

        public string AssetPath(string pName)
        {
            var lPath = Path.Combine(mAssets, pName);
            return File.Exists(lPath) ? lPath : throw new Java.Lang.RuntimeException("Font asset not found " + pName);
        }

        public void CheckStyle(int pId)
        {
            var lName = ResourceKind(pId) == "style" ? ResourceName(pId) : throw new Java.Lang.Exception("Resources$NotFoundException: style 0x" + pId.ToString("x"));
            var lStyles = Path.Combine(mResources, "values", "styles.xml");
            // Only values/styles.xml is searched, while Android accepts a style declared in any
            // XML file under values, so a style kept in another file throws here.
            if (!File.Exists(lStyles) || !XDocument.Load(lStyles).Root.Elements("style").Any(e => (string)e.Attribute("name") == lName))
            {
                throw new Java.Lang.Exception("Resources$NotFoundException: style/" + lName);
            }
        }

        class Attributes : Android.Util.IAttributeSet
        {
            readonly XElement mElement;
            public Attributes(XElement pElement) { mElement = pElement; }
            public string GetAttributeValue(string pNamespace, string pName) => (string)mElement.Attribute(XName.Get(pName, pNamespace ?? ""));
        }

        public View Inflate(int pLayoutId, Context pContext, ViewGroup pContainer)
        {
            if (ResourceKind(pLayoutId) != "layout")
            {
                throw new Java.Lang.Exception("Resources$NotFoundException: layout 0x" + pLayoutId.ToString("x"));
            }
            // The container is ignored: the view is not attached to it and gets no layout
            // parameters from it, where Android's inflater uses a non-null root to give the new
            // view its layout parameters.
            return Build(XDocument.Load(ResourceFile(pLayoutId)).Root, pContext);
        }

        View Build(XElement pElement, Context pContext)
        {
            var lName = pElement.Name.LocalName;
            var lTypes = mViewTypes;
            var lType = !lName.Contains('.')
                ? lTypes.FirstOrDefault(t => t.Name == lName && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" || t.Namespace == "Android.Webkit"))
                : lTypes.FirstOrDefault(t => string.Equals(t.FullName, lName, StringComparison.OrdinalIgnoreCase)) ?? lTypes.SingleOrDefault(t => t.Name == lName.Split('.').Last());
            if (lType == null)
            {
                throw new Java.Lang.Exception("InflateException: Error inflating class " + lName);
            }
            var lCtor = lType.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
            var lView = (View)(lCtor != null ? lCtor.Invoke(new object[] { pContext, new Attributes(pElement) }) : Activator.CreateInstance(lType, pContext));

            var lId = (string)pElement.Attribute(A + "id");
            if (lId != null)
            {
                var lIdName = lId.Substring(lId.IndexOf('/') + 1);
                lView.Id = ResourceId("id", lIdName);
                if (lView.Id == 0)
                {
                    throw new Java.Lang.Exception("no Resource.Id." + lIdName);
                }
            }
            // The text attribute is set as written, so a reference such as "@string/title" shows
            // as that literal text instead of the string Android would look up.
            if (pElement.Attribute(A + "text") != null && lView is Android.Widget.TextView lText)
            {
                lText.Text = (string)pElement.Attribute(A + "text");
            }
            switch ((string)pElement.Attribute(A + "visibility"))
            {
                case "gone": lView.Visibility = ViewStates.Gone; break;
                case "invisible": lView.Visibility = ViewStates.Invisible; break;
            }
            foreach (var lChild in pElement.Elements())
            {
                var lGroup = lView as ViewGroup ?? throw new Java.Lang.Exception("InflateException: " + lName + " can't hold views");
                lGroup.AddView(Build(lChild, pContext));
            }
            return lView;
        }

        // ** Activities ** //

        Type Launcher => mApp.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        /// <summary>Starts the app from the launcher; a phone without a push token is given one.</summary>
        public void Launch(Intent pIntent = null)
        {
            var lTokenFile = Path.Combine(DataFolder, "push-token.txt");
            if (!File.Exists(lTokenFile))
            {
                IssueToken();
            }
            pIntent = pIntent ?? new Intent(AppContext, Launcher) { Action = Intent.ActionMain };
            Post(() => StartNow(null, pIntent, -1));
        }

        public void StartActivity(Context pFrom, Intent pIntent, int pRequestCode)
        {
            if (pIntent.Component == null)
            {
                StartOtherApp(pFrom as Activity, pIntent, pRequestCode);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(pIntent.Component) || pIntent.Component.GetCustomAttribute<ActivityAttribute>() == null)
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + pIntent.Component.Name);
            }
            Post(() => StartNow(pFrom as Activity, pIntent, pRequestCode));
        }

        void StartNow(Activity pCaller, Intent pIntent, int pRequestCode)
        {
            // Only ClearTask together with NewTask changes the stack; other flags, such as
            // ClearTop or SingleTop, and the activity's launch mode are ignored, so every start
            // adds a new instance, unlike Android.
            if (pIntent.Flags.HasFlag(ActivityFlags.ClearTask) && pIntent.Flags.HasFlag(ActivityFlags.NewTask))
            {
                foreach (var lOld in Enumerable.Reverse(mStack).ToList())
                {
                    FinishNow(lOld, false, false);
                }
            }
            else if (Top != null && Top.mResumed)
            {
                Pause(Top);
            }
            var lActivity = (Activity)Activator.CreateInstance(pIntent.Component);
            lActivity.Intent = pIntent;
            lActivity.mStartNumber = ++mStarted;
            if (pRequestCode >= 0 && pCaller != null)
            {
                mCallers[lActivity] = new KeyValuePair<Activity, int>(pCaller, pRequestCode);
            }
            mStack.Add(lActivity);
            Print("Activity started: " + pIntent.Component.Name);
            lActivity.CallCreate();
            if (Top == lActivity)
            {
                Resume(lActivity);
            }
        }

        void Resume(Activity pActivity)
        {
            pActivity.mResumed = true;
            pActivity.CallResume();
            (pActivity as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager.ResumeAll();
        }

        void Pause(Activity pActivity)
        {
            (pActivity as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager.PauseAll();
            pActivity.mResumed = false;
            pActivity.CallPause();
        }

        public void Finish(Activity pActivity)
        {
            pActivity.mFinished = true;
            Post(() => FinishNow(pActivity, true));
        }

        /// <summary>Finishes the calling activity and the ones started before it; one started after it stays.</summary>
        public void FinishAffinity(Activity pActivity)
        {
            pActivity.mFinished = true;
            Post(() => mStack.Where(a => a.mStartNumber <= pActivity.mStartNumber).Reverse().ToList().ForEach(a => FinishNow(a, false)));
        }

        void FinishNow(Activity pActivity, bool pResumeBelow, bool pCloseApp = true)
        {
            if (!mStack.Contains(pActivity))
            {
                return;
            }
            var lWasTop = mStack.Last() == pActivity;
            if (pActivity.mResumed)
            {
                Pause(pActivity);
            }
            pActivity.mFinished = true;
            pActivity.CallDestroy();
            mStack.Remove(pActivity);
            if (mDialog != null && mStack.Count == 0)
            {
                mDialog = null;
            }
            Print("Activity finished: " + pActivity.GetType().Name);
            if (mStack.Count == 0 && pCloseApp)
            {
                Print("App closed");
            }
            else if (lWasTop && pResumeBelow && !Top.mResumed)
            {
                Resume(Top);
            }
        }

        // ** Other apps ** //

        public void RemoveApp(string pApp) => mRemovedApps.Add(pApp);

        /// <summary>The phone's app for an implicit intent: browser, mail, camera or files; null when there is none.</summary>
        public string ResolveOtherApp(Intent pIntent)
        {
            var lScheme = pIntent.Data?.Scheme?.ToLowerInvariant();
            string lApp = null;
            switch (pIntent.Action)
            {
                case Intent.ActionView when lScheme == "http" || lScheme == "https": lApp = "browser"; break;
                case Intent.ActionSendto when lScheme == "mailto": lApp = "mail"; break;
                case Intent.ActionMain when pIntent.Categories.Contains(Intent.CategoryAppEmail): lApp = "mail"; break;
                case Android.Provider.MediaStore.ActionImageCapture: lApp = "camera"; break;
                case Intent.ActionOpenDocument: lApp = "files"; break;
                case Intent.ActionChooser: lApp = "files"; break;
            }
            return lApp != null && !mRemovedApps.Contains(lApp) ? lApp : null;
        }

        string Describe(Intent pIntent)
        {
            if (pIntent.Action == Intent.ActionChooser)
            {
                var lExtra = ((pIntent.GetExtra(Intent.ExtraInitialIntents) as Android.OS.IParcelable[]) ?? new Android.OS.IParcelable[0]).OfType<Intent>();
                return pIntent.GetStringExtra(Intent.ExtraTitle) + ": " + string.Join(", ", new[] { (Intent)pIntent.GetExtra(Intent.ExtraIntent) }.Concat(lExtra).Select(Describe));
            }
            if (pIntent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                return "camera";
            }
            var lTypes = pIntent.GetExtra(Intent.ExtraMimeTypes) as string[];
            return "files of type " + (lTypes != null ? string.Join("|", lTypes) : pIntent.Type);
        }

        void StartOtherApp(Activity pCaller, Intent pIntent, int pRequestCode)
        {
            // Only the implicit intents ResolveOtherApp knows (http and https views, mail, image
            // capture, document opening and choosers) find an app; any other throws
            // ActivityNotFoundException here, even where a real phone has an app for it.
            var lApp = ResolveOtherApp(pIntent) ?? throw new ActivityNotFoundException("No Activity found to handle " + pIntent);
            switch (lApp)
            {
                // Browser, mail and camera only print a line: the caller stays resumed and the
                // camera sends no activity result back, where on a phone the caller is paused and
                // the camera reports its result through OnActivityResult.
                case "browser": Print("Browser opens " + pIntent.Data); break;
                case "mail": Print("Mail app opens " + (pIntent.Data?.ToString() ?? "the inbox")); break;
                case "camera": Print("Camera app takes a picture"); break;
                case "files":
                    Post(() =>
                    {
                        if (pCaller != null && pCaller.mResumed)
                        {
                            Pause(pCaller);
                        }
                        mPicker = new KeyValuePair<Activity, int>(pCaller, pRequestCode);
                        Print("Chooser: " + Describe(pIntent) + " (pick <path> or cancel)");
                    });
                    break;
            }
        }

        void AnswerPicker(string pPath)
        {
            var lPicker = mPicker ?? throw new InvalidOperationException("no file chooser open");
            mPicker = null;
            Intent lData = null;
            if (pPath != null)
            {
                var lFile = Path.GetFullPath(pPath);
                lData = File.Exists(lFile) ? new Intent { Data = Android.Net.Uri.Parse("file://" + lFile) } : throw new FileNotFoundException(lFile);
            }
            var lCaller = lPicker.Key;
            if (lCaller != null && mStack.Contains(lCaller))
            {
                lCaller.CallActivityResult(lPicker.Value, pPath == null ? Result.Canceled : Result.Ok, lData);
                if (Top == lCaller && !lCaller.mResumed)
                {
                    Resume(lCaller);
                }
            }
        }

        // ** Permissions ** //

        public bool AsksPermission => mPermissionRequest != null;

        public bool IsGranted(string pPermission) { lock (mGranted) return mGranted.Contains(pPermission); }

        public void RequestPermissions(Activity pActivity, string[] pPermissions, int pRequestCode)
        {
            Post(() =>
            {
                var lAsk = pPermissions.Where(p => Manifest.Permissions.Contains(p) && !IsGranted(p)).ToArray();
                if (lAsk.Length == 0)
                {
                    pActivity.OnRequestPermissionsResult(pRequestCode, pPermissions, pPermissions.Select(p => IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray());
                    return;
                }
                if (pActivity.mResumed)
                {
                    Pause(pActivity);
                }
                mPermissionRequest = Tuple.Create(pActivity, pPermissions, pRequestCode);
                Print("Permission request: " + string.Join(", ", lAsk) + " (grant or deny)");
            });
        }

        void AnswerPermissions(bool pGrant)
        {
            var lRequest = mPermissionRequest ?? throw new InvalidOperationException("no permission request open");
            mPermissionRequest = null;
            if (pGrant)
            {
                lock (mGranted)
                {
                    mGranted.UnionWith(lRequest.Item2.Where(Manifest.Permissions.Contains));
                    File.WriteAllLines(Path.Combine(DataFolder, "permissions.txt"), mGranted);
                }
            }
            var lActivity = lRequest.Item1;
            lActivity.OnRequestPermissionsResult(lRequest.Item3, lRequest.Item2, lRequest.Item2.Select(p => IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray());
            if (mStack.Contains(lActivity) && Top == lActivity && !lActivity.mResumed)
            {
                Resume(lActivity);
            }
        }

        // ** Dialogs, notifications, push ** //

        public AlertDialog Dialog => mDialog;

        public void ShowDialog(AlertDialog pDialog) => RunOnUiThread(() =>
        {
            mDialog = pDialog;
            Print("Dialog: " + pDialog);
        });

        public void Notify(int pId, Notification pNotification)
        {
            lock (mNotifications)
            {
                mNotifications.RemoveAll(n => n.Key == pId);
                mNotifications.Add(new KeyValuePair<int, Notification>(pId, pNotification));
            }
            Print("Notification: " + pNotification);
        }

        Firebase.Messaging.FirebaseMessagingService MessagingService =>
            mMessagingService ??= (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(mApp.GetTypes().First(t =>
                typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null));

        void IssueToken()
        {
            // The token is 64 hex digits made from two GUIDs, not one issued by Firebase's
            // servers.
            var lToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(DataFolder, "push-token.txt"), lToken);
            Print("Push token issued");
            Post(() => MessagingService.OnNewToken(lToken));
        }

        void Push()
        {
            if (Top != null && Top.mResumed)
            {
                Print("Push message delivered to the app");
                MessagingService.OnMessageReceived(new Firebase.Messaging.RemoteMessage());
            }
            else
            {
                var lIntent = new Intent(AppContext, Launcher).PutExtra("ComingFromNotification", "true");
                Notify(-1, new Notification { mTitle = Manifest.Package, mText = "push message", mContentIntent = PendingIntent.GetActivity(AppContext, 0, lIntent, 0) });
            }
        }

        void TapNotification()
        {
            KeyValuePair<int, Notification> lNewest;
            lock (mNotifications)
            {
                lNewest = mNotifications.LastOrDefault();
                if (lNewest.Value == null)
                {
                    throw new InvalidOperationException("no notification");
                }
                mNotifications.Remove(lNewest);
            }
            var lIntent = lNewest.Value.mContentIntent?.mIntent;
            if (lIntent != null)
            {
                StartNow(null, lIntent, -1);
            }
        }

        void Broadcast(string pTitle, string pMessage)
        {
            var lReceiver = (BroadcastReceiver)Activator.CreateInstance(mApp.GetTypes().First(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null));
            lReceiver.OnReceive(AppContext, new Intent().PutExtra("title", pTitle).PutExtra("message", pMessage));
        }

        // ** Camera ** //

        /// <summary>What the camera sees now: a QR code of the scanned text, or nothing.</summary>
        public Android.Graphics.Bitmap CameraFrame()
        {
            lock (mQueue)
            {
                if (mScene == null)
                {
                    return new Android.Graphics.Bitmap(FrameSize, FrameSize);
                }
                if (mSceneFrame == null)
                {
                    var lWriter = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = FrameSize, Height = FrameSize, Margin = 2 } };
                    var lPixels = lWriter.Write(mScene);
                    var lGray = new byte[lPixels.Width * lPixels.Height];
                    for (int i = 0; i < lGray.Length; i++)
                    {
                        lGray[i] = lPixels.Pixels[i * 4];
                    }
                    mSceneFrame = new Android.Graphics.Bitmap(lPixels.Width, lPixels.Height, lGray);
                }
                return mSceneFrame;
            }
        }

        void Scan(string pText)
        {
            lock (mQueue)
            {
                mScene = string.IsNullOrEmpty(pText) ? null : pText;
                mSceneFrame = null;
            }
            Print(mScene == null ? "Camera sees nothing" : "Camera sees a QR code: " + mScene);
        }

        public void WhenShown(View pView, Action pAction) => RunOnUiThread(() => mWhenShown.Add(new KeyValuePair<View, Action>(pView, pAction)));

        bool IsOnScreen(View pView)
        {
            var lRoot = pView;
            while (lRoot.Parent != null)
            {
                lRoot = lRoot.Parent;
            }
            return Top != null && Top.mResumed && lRoot == Top.mContentView && pView.IsShown;
        }

        // ** Views on screen ** //

        IEnumerable<View> AllViews(View pView) => pView == null ? new View[0] : new[] { pView }.Concat(((pView as ViewGroup)?.Children ?? new List<View>()).SelectMany(AllViews));

        /// <summary>The web view on screen: the first whose parent is shown.</summary>
        BottomNavigationBar.BottomBar Bar => AllViews(Top?.mContentView).OfType<BottomNavigationBar.BottomBar>().FirstOrDefault();

        public Android.Webkit.WebView WebView => AllViews(Top?.mContentView).OfType<Android.Webkit.WebView>().FirstOrDefault(w => w.Parent == null || w.Parent.IsShown);

        public T View<T>(string pIdName) where T : View
        {
            var lId = ResourceId("id", pIdName);
            return AllViews(Top?.mContentView).Where(v => v.Id == lId && v.Id != 0).OfType<T>().OrderBy(v => v.IsShown ? 0 : 1).FirstOrDefault();
        }

        public string Screen()
        {
            var lTop = Top;
            var lLines = new List<string> { "Screen: " + (lTop?.GetType().Name ?? "(home)") };
            foreach (var lView in AllViews(lTop?.mContentView).Where(v => v.Id != 0 && v.IsShown))
            {
                lLines.Add("  " + ResourceName(lView.Id) + " " + lView.GetType().Name + (lView is Android.Widget.TextView t ? " \"" + t.Text + "\"" : ""));
            }
            if (lTop is Android.Support.V4.App.FragmentActivity lFragments)
            {
                var lShown = lFragments.SupportFragmentManager.mFragments.Where(f => !f.IsHidden).Select(f => f.GetType().Name);
                lLines.Add("Fragment: " + string.Join(", ", lShown));
            }
            var lBar = Bar;
            if (lBar != null)
            {
                lLines.Add("Tabs: " + string.Join(", ", lBar.Items.Select((t, i) => i + " " + t.Title + (i == lBar.CurrentTabPosition ? " (selected)" : ""))));
            }
            var lWeb = WebView;
            if (lWeb != null)
            {
                lLines.Add("Page: " + lWeb.Url + " | " + lWeb.Document?.Title);
                lLines.Add("  " + lWeb.Text);
            }
            if (mDialog != null)
            {
                lLines.Add("Dialog: " + mDialog);
            }
            return string.Join(System.Environment.NewLine, lLines);
        }

        // ** Commands ** //

        /// <summary>Waits until the UI thread has no work left, as a person's next command would.</summary>
        void WaitIdle()
        {
            for (int i = 0; i < 100 && !OnUiThread; i++)
            {
                Invoke(() => { });
                if (mQueue.Count == 0)
                {
                    return;
                }
            }
        }

        /// <summary>Runs one console command on the UI thread.</summary>
        public void Execute(string pLine)
        {
            WaitIdle();
            var lLine = pLine.Trim();
            var lCommand = lLine.Split(' ')[0];
            var lArgument = lLine.Length > lCommand.Length ? lLine.Substring(lCommand.Length + 1).Trim() : "";
            Invoke(() =>
            {
                switch (lCommand)
                {
                    case "": break;
                    case "screen": Print(Screen()); break;
                    case "tap": (View<View>(lArgument) ?? throw new ArgumentException("no view " + lArgument + " on screen")).PerformClick(); break;
                    case "back": if (mDialog != null) mDialog = null; else Top?.OnBackPressed(); break;
                    case "tab": (Bar ?? throw new InvalidOperationException("no tabs on screen")).Tap(int.Parse(lArgument)); break;
                    case "scan": Scan(lArgument); break;
                    case "grant": AnswerPermissions(true); break;
                    case "deny": AnswerPermissions(false); break;
                    case "dialog": var lDialog = mDialog ?? throw new InvalidOperationException("no dialog"); mDialog = null; lDialog.Press(lArgument); break;
                    case "link": Link(lArgument); break;
                    case "upload": Upload(lArgument); break;
                    case "pick": AnswerPicker(lArgument); break;
                    case "cancel": AnswerPicker(null); break;
                    case "token": IssueToken(); break;
                    case "push": Push(); break;
                    case "notification": TapNotification(); break;
                    case "broadcast": var lParts = lArgument.Split('|'); Broadcast(lParts[0], lParts.Length > 1 ? lParts[1] : ""); break;
                    case "open": Launch(new Intent(AppContext, Launcher) { Action = Intent.ActionView, Data = Android.Net.Uri.Parse(lArgument) }); break;
                    case "network": NetworkOn = lArgument != "off"; Print("Network " + (NetworkOn ? "on" : "off")); break;
                    default: throw new ArgumentException("unknown command " + lCommand);
                }
            });
        }

        class Request : Android.Webkit.IWebResourceRequest
        {
            public Android.Net.Uri Url { get; set; }
        }

        void Link(string pUrl)
        {
            var lView = WebView ?? throw new InvalidOperationException("no web view on screen");
            if (!lView.Client.ShouldOverrideUrlLoading(lView, new Request { Url = Android.Net.Uri.Parse(pUrl) }))
            {
                lView.LoadUrl(pUrl);
            }
        }

        class UploadCallback : Java.Lang.Object, Android.Webkit.IValueCallback
        {
            public void OnReceiveValue(Java.Lang.Object value) =>
                Current.Print("Page receives: " + (value?.Value is Array lFiles ? string.Join(", ", lFiles.Cast<object>()) : "nothing"));
        }

        void Upload(string pTypes)
        {
            var lView = WebView ?? throw new InvalidOperationException("no web view on screen");
            if (lView.ChromeClient == null || !lView.ChromeClient.OnShowFileChooser(lView, new UploadCallback(), new Android.Webkit.WebChromeClient.FileChooserParams(pTypes.Split(','))))
            {
                Print("Page gets no file chooser");
            }
        }

        /// <summary>Reads commands until the input ends or says quit.</summary>
        public void RunConsole(TextReader pInput)
        {
            string lLine;
            while ((lLine = pInput.ReadLine()) != null && lLine.Trim() != "quit")
            {
                try
                {
                    Execute(lLine);
                }
                catch (Exception e)
                {
                    Print("Error: " + e.Message);
                }
            }
        }

        // ** For tests ** //

        /// <summary>A clean phone: every activity finished, data and grants cleared, every app back, network on.</summary>
        public void Reset()
        {
            WaitIdle();
            Invoke(() =>
            {
                foreach (var lActivity in Enumerable.Reverse(mStack).ToList())
                {
                    FinishNow(lActivity, false);
                }
                mDialog = null;
                mPermissionRequest = null;
                mPicker = null;
                mWhenShown.Clear();
                lock (mNotifications) mNotifications.Clear();
                lock (mGranted) mGranted.Clear();
                File.Delete(Path.Combine(DataFolder, "permissions.txt"));
                File.Delete(Path.Combine(DataFolder, "push-token.txt"));
                Preferences.Clear();
                mRemovedApps.Clear();
                NetworkOn = true;
                Scan(null);
            });
            ClearLines();
        }

        public void Grant(params string[] pPermissions)
        {
            lock (mGranted) mGranted.UnionWith(pPermissions);
        }

        IEnumerable<string> ReadLines(string pName)
        {
            var lPath = Path.Combine(DataFolder, pName);
            return File.Exists(lPath) ? File.ReadAllLines(lPath) : new string[0];
        }
    }

    /// <summary>The app's preferences, kept in a file in the phone's data folder.</summary>
    public class Preferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string mFile;
        readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

        public Preferences(string pFile)
        {
            mFile = pFile;
            if (File.Exists(mFile))
            {
                foreach (var lLine in File.ReadAllLines(mFile).Where(l => l.Contains('=')))
                {
                    mValues[lLine.Substring(0, lLine.IndexOf('='))] = lLine.Substring(lLine.IndexOf('=') + 1);
                }
            }
        }

        string Get(string pKey) { lock (mValues) return mValues.TryGetValue(pKey, out var lValue) ? lValue : null; }
        public string GetString(string pKey, string pDefault) => Get(pKey) ?? pDefault;
        /// <summary>
        /// Values are stored untyped as strings: a value put with PutString("true") reads back
        /// through GetBoolean, and one put with PutInt reads through GetString, where Android
        /// throws ClassCastException for a key of another type; a string that is not a boolean
        /// makes bool.Parse throw FormatException.
        /// </summary>
        public bool GetBoolean(string pKey, bool pDefault) => Get(pKey) is string s ? bool.Parse(s) : pDefault;
        public int GetInt(string pKey, int pDefault) => Get(pKey) is string s ? int.Parse(s) : pDefault;
        /// <summary>
        /// The editor is the preferences object itself, so each Put is visible to readers at once,
        /// before Commit; Android's editor holds changes apart until commit or apply.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;

        ISharedPreferencesEditor Put(string pKey, string pValue) { lock (mValues) mValues[pKey] = pValue; return this; }
        public ISharedPreferencesEditor PutString(string pKey, string pValue) => Put(pKey, pValue);
        public ISharedPreferencesEditor PutBoolean(string pKey, bool pValue) => Put(pKey, pValue.ToString());
        public ISharedPreferencesEditor PutInt(string pKey, int pValue) => Put(pKey, pValue.ToString());

        public bool Commit()
        {
            lock (mValues)
            {
                File.WriteAllLines(mFile, mValues.Select(p => p.Key + "=" + p.Value));
            }
            // Always true: a failed write throws from File.WriteAllLines instead of returning
            // false as Android's commit does.
            return true;
        }

        /// <summary>
        /// Empties memory and deletes the file at once, with no Commit needed, unlike an Android
        /// editor's clear, which takes effect only on commit or apply.
        /// </summary>
        public void Clear()
        {
            lock (mValues)
            {
                mValues.Clear();
                File.Delete(mFile);
            }
        }
    }
}
