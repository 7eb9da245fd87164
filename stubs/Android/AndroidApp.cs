// Stand-in for Mono.Android's application model (Android.App, Android.Content, Android.Content.PM,
// Android.Content.Res, Android.OS, Android.Net, Android.Util, Android.Runtime, Android.Preferences,
// Android.Provider, Android.Manifest): the members that the app uses; activities, intents,
// permissions and preferences are handed to the phone (Android.StandIn.Device).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public interface IParcelable { }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        public void PutString(string pKey, string pValue) => mValues[pKey] = pValue;
        public void PutBoolean(string pKey, bool pValue) => mValues[pKey] = pValue;
        internal void Put(string pKey, object pValue) => mValues[pKey] = pValue;
        internal object Get(string pKey) => mValues.TryGetValue(pKey, out var lValue) ? lValue : null;
        public string GetString(string pKey) => Get(pKey) as string;
        public bool GetBoolean(string pKey, bool pDefault = false) => Get(pKey) is bool lValue ? lValue : pDefault;
        internal IEnumerable<string> Keys => mValues.Keys;
    }

    public class Handler : Java.Lang.Object { }

    public static class Build
    {
        public const string Manufacturer = "Ixnezo";
        public const string Model = "Stand-in Phone";
        public static class VERSION
        {
            public const string Release = "10";
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string pNamespace, string pName);
    }

    public static class Log
    {
        /// <summary>
        /// Debug and Info messages are dropped here and Error goes to standard error, unlike
        /// Android, where all three are written to the system log.
        /// </summary>
        public static void Debug(string pTag, string pMessage) { }
        public static void Info(string pTag, string pMessage) { }
        public static void Error(string pTag, string pMessage) => Console.Error.WriteLine(pTag + ": " + pMessage);
    }

    public sealed class Size : Java.Lang.Object
    {
        public int Width { get; }
        public int Height { get; }
        public Size(int pWidth, int pHeight) { Width = pWidth; Height = pHeight; }
        public override string ToString() => Width + "x" + Height;
    }

    public class SparseArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, Java.Lang.Object> mValues = new SortedDictionary<int, Java.Lang.Object>();
        public void Put(int pKey, Java.Lang.Object pValue) => mValues[pKey] = pValue;
        public int Size() => mValues.Count;
        public Java.Lang.Object ValueAt(int pIndex) => mValues.Values.ElementAt(pIndex);
    }

    public class SparseIntArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, int> mValues = new SortedDictionary<int, int>();
        public void Append(int pKey, int pValue) => mValues[pKey] = pValue;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string mText;
        Uri(string pText) { mText = pText; }
        public static Uri Parse(string pText) => new Uri(pText);
        public string Scheme => mText.Contains(':') ? mText.Substring(0, mText.IndexOf(':')) : null;
        public string SchemeSpecificPart => Scheme == null ? mText : mText.Substring(Scheme.Length + 1);
        public override string ToString() => mText;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    [Flags] public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The flags are ignored, and a package name other than the app's throws a plain Java
        /// exception, unlike Android, which throws PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string pPackageName, PackageInfoFlags pFlags)
        {
            var lManifest = Device.Current.Manifest;
            if (pPackageName != lManifest.Package)
            {
                throw new Java.Lang.Exception("NameNotFoundException: " + pPackageName);
            }
            return new PackageInfo { VersionName = lManifest.VersionName, VersionCode = lManifest.VersionCode };
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// This is always portrait in this stub, unlike Android, which reports the device's current
        /// orientation.
        /// </summary>
        public Orientation Orientation => Orientation.Portrait;
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new Configuration();
    }

    public class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// This stub returns a file path, unlike Mono.Android, whose Open returns a stream over the
        /// asset's content.
        /// </summary>
        public string Open(string pName) => Device.Current.AssetPath(pName);
    }
}

namespace Android.Content
{
    using Android.Content.PM;
    using Android.OS;

    public enum ActivityFlags
    {
        GrantReadUriPermission = 1, GrantWriteUriPermission = 2, GrantPersistableUriPermission = 64,
        NewTask = 0x10000000, ClearTask = 0x8000
    }

    public class DialogClickEventArgs : EventArgs
    {
        public int Which { get; }
        public DialogClickEventArgs(int pWhich) { Which = pWhich; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string pMessage) : base(pMessage) { }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public string ClassName { get; }
        public ComponentName(string pClassName) { ClassName = pClassName; }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string CameraService = "camera";

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public string PackageName => Device.Current.Manifest.Package;
        public PackageManager PackageManager { get; } = new PackageManager();
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();

        public virtual void StartActivity(Intent pIntent) => Device.Current.StartActivity(this, pIntent, -1);

        public Permission CheckSelfPermission(string pPermission) => Device.Current.IsGranted(pPermission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Only the camera service is known here and any other name throws, unlike Android, which
        /// gives null for a service name it does not know.
        /// </summary>
        public Java.Lang.Object GetSystemService(string pName) =>
            pName == CameraService ? Device.Current.Camera : throw new NotSupportedException(pName);

        public Java.IO.File GetExternalFilesDir(string pType) => new Java.IO.File(System.IO.Path.Combine(Device.Current.DataFolder, "files", pType));
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string pKey, string pValue);
        ISharedPreferencesEditor PutBoolean(string pKey, bool pValue);
        ISharedPreferencesEditor PutInt(string pKey, int pValue);
        bool Commit();
    }

    public interface ISharedPreferences
    {
        string GetString(string pKey, string pDefault);
        bool GetBoolean(string pKey, bool pDefault);
        int GetInt(string pKey, int pDefault);
        ISharedPreferencesEditor Edit();
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryAppEmail = "android.intent.category.APP_EMAIL";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public string Action { get; set; }
        public Type Component { get; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public List<string> Categories { get; } = new List<string>();
        readonly Bundle mExtras = new Bundle();

        public Intent() { }
        public Intent(string pAction) { Action = pAction; }
        public Intent(string pAction, Android.Net.Uri pData) { Action = pAction; Data = pData; }
        public Intent(Context pContext, Type pType) { Component = pType; }

        public Bundle Extras => mExtras.Keys.Any() ? mExtras : null;
        public string GetStringExtra(string pName) => mExtras.Get(pName) as string;
        public bool GetBooleanExtra(string pName, bool pDefault) => mExtras.GetBoolean(pName, pDefault);
        internal object GetExtra(string pName) => mExtras.Get(pName);

        public Intent PutExtra(string pName, string pValue) { mExtras.Put(pName, pValue); return this; }
        public Intent PutExtra(string pName, bool pValue) { mExtras.Put(pName, pValue); return this; }
        public Intent PutExtra(string pName, string[] pValue) { mExtras.Put(pName, pValue); return this; }
        public Intent PutExtra(string pName, IParcelable pValue) { mExtras.Put(pName, pValue); return this; }
        public Intent PutExtra(string pName, IParcelable[] pValue) { mExtras.Put(pName, pValue); return this; }

        public Intent AddFlags(ActivityFlags pFlags) { Flags |= pFlags; return this; }
        public Intent SetFlags(ActivityFlags pFlags) { Flags = pFlags; return this; }
        public Intent AddCategory(string pCategory) { Categories.Add(pCategory); return this; }
        public Intent SetType(string pType) { Type = pType; return this; }
        public Intent SetData(Android.Net.Uri pData) { Data = pData; return this; }

        public ComponentName ResolveActivity(PackageManager pManager)
        {
            var lApp = Device.Current.ResolveOtherApp(this);
            return lApp == null ? null : new ComponentName(lApp);
        }

        public static Intent CreateChooser(Intent pTarget, string pTitle) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, pTarget).PutExtra(ExtraTitle, pTitle);

        public override string ToString() =>
            (Component?.Name ?? Action) + (Data != null ? " " + Data : "") + (Type != null ? " " + Type : "");
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context pContext) => Device.Current.Preferences;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool Exported { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public IntentFilterAttribute(string[] pActions) { Actions = pActions; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : Context
    {
        public static Context Context => Device.Current.AppContext;
        public override Context ApplicationContext => this;
    }

    public class Service : Context { }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// This is always Rotation0 here, unlike Android, which reports the display's current
        /// rotation.
        /// </summary>
        public Android.Views.SurfaceOrientation Rotation => Android.Views.SurfaceOrientation.Rotation0;
    }

    public class WindowManager : Java.Lang.Object
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Activity : Context
    {
        internal Android.Views.View mContentView;
        internal bool mResumed, mFinished;
        internal int mStartNumber;
        internal int mThemeId;

        public Intent Intent { get; set; }
        public WindowManager WindowManager { get; } = new WindowManager();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// OnCreate always gets a null bundle through this call, unlike Android, which passes the
        /// state saved before a recreation.
        /// </summary>
        internal void CallCreate() => OnCreate(null);
        internal void CallResume() => OnResume();
        internal void CallPause() => OnPause();
        internal void CallDestroy() => OnDestroy();
        internal void CallActivityResult(int pRequestCode, Result pResult, Intent pData) => OnActivityResult(pRequestCode, pResult, pData);

        public void SetTheme(int pThemeId)
        {
            Device.Current.CheckStyle(pThemeId);
            mThemeId = pThemeId;
        }

        public void SetContentView(int pLayoutId) => mContentView = Device.Current.Inflate(pLayoutId, this, null);

        public Android.Views.View FindViewById(int pId) => mContentView?.FindViewById(pId);
        public T FindViewById<T>(int pId) where T : Android.Views.View => (T)FindViewById(pId);

        public void StartActivityForResult(Intent pIntent, int pRequestCode) => Device.Current.StartActivity(this, pIntent, pRequestCode);
        public void Finish() => Device.Current.Finish(this);
        public void FinishAffinity() => Device.Current.FinishAffinity(this);
        public void RunOnUiThread(Action pAction) => Device.Current.RunOnUiThread(pAction);
        public bool IsFinishing => mFinished;
    }

    public class Dialog : Java.Lang.Object
    {
        /// <summary>
        /// The base dialog does nothing when shown in this stub; only AlertDialog overrides Show
        /// and hands itself to the phone.
        /// </summary>
        public virtual void Show() { }
    }

    public class AlertDialog : Dialog
    {
        internal string mTitle, mMessage;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> mButtons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public override void Show() => Device.Current.ShowDialog(this);

        internal void Press(string pText)
        {
            var lButton = mButtons.FirstOrDefault(b => string.Equals(b.Key, pText, StringComparison.OrdinalIgnoreCase));
            if (lButton.Key == null)
            {
                throw new ArgumentException("no button " + pText);
            }
            lButton.Value?.Invoke(this, new DialogClickEventArgs(mButtons.IndexOf(lButton)));
        }

        public override string ToString() => mTitle + " | " + mMessage + " [" + string.Join("] [", mButtons.Select(b => b.Key)) + "]";

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog mDialog = new AlertDialog();
            public Builder(Context pContext) { }
            public Builder SetTitle(string pTitle) { mDialog.mTitle = pTitle; return this; }
            public Builder SetMessage(string pMessage) { mDialog.mMessage = pMessage; return this; }
            public Builder SetPositiveButton(string pText, EventHandler<DialogClickEventArgs> pHandler) { mDialog.mButtons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(pText, pHandler)); return this; }
            /// <summary>
            /// Negative buttons go into the same list as positive ones, so a handler's Which is the
            /// button's index in the order it was added. Android instead passes the button's kind
            /// as a negative constant and keeps one button of each kind, so a second call replaces
            /// the first.
            /// </summary>
            public Builder SetNegativeButton(string pText, EventHandler<DialogClickEventArgs> pHandler) => SetPositiveButton(pText, pHandler);
            public AlertDialog Create() => mDialog;
        }
    }

    public enum PendingIntentFlags { CancelCurrent = 0x10000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal Intent mIntent;
        /// <summary>
        /// The request code and flags are ignored here, so CancelCurrent has no effect.
        /// </summary>
        public static PendingIntent GetActivity(Context pContext, int pRequestCode, Intent pIntent, PendingIntentFlags pFlags) => new PendingIntent { mIntent = pIntent };
    }

    public class Notification : Java.Lang.Object
    {
        internal string mTitle, mText;
        internal PendingIntent mContentIntent;
        public override string ToString() => mTitle + ": " + mText;
    }
}
