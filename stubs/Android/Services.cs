// Stand-in for Firebase Messaging, ShortcutBadger, Xamarin.Forms' Android Forms.Init and
// Xamarin.Essentials' Connectivity: the phone (Android.StandIn.Device) delivers tokens and
// messages, prints the badge and answers the network state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.StandIn;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object { }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

namespace ME.Leolin.Shortcutbadger
{
    public static class ShortcutBadger
    {
        public static bool ApplyCount(Android.Content.Context pContext, int pCount)
        {
            Device.Current.Print("Badge: " + pCount);
            // Always reports success in this stub, where the library returns false on launchers it
            // cannot badge.
            return true;
        }

        public static bool RemoveCount(Android.Content.Context pContext)
        {
            Device.Current.Print("Badge: none");
            return true;
        }
    }
}

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public static class Connectivity
    {
        /// <summary>
        /// Only Internet or None come out here. Unknown, Local and ConstrainedInternet never do.
        /// </summary>
        public static NetworkAccess NetworkAccess => Device.Current.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool mInitialised;

        public static void Init(Android.Content.Context pContext, Android.OS.Bundle pBundle)
        {
            if (!mInitialised)
            {
                Device.PlatformServices = new PlatformServices();
                mInitialised = true;
            }
        }

        /// <summary>Lists the loaded assemblies, so that DependencyService finds the app's [assembly: Dependency].</summary>
        class PlatformServices : Xamarin.Forms.Internals.IPlatformServices
        {
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            /// <summary>
            /// Every member but GetAssemblies throws NotSupportedException in this stub, unlike
            /// Xamarin.Forms on Android, which implements them.
            /// </summary>
            public bool IsInvokeRequired => throw new NotSupportedException();
            public OSAppTheme RequestedTheme => throw new NotSupportedException();
            public string RuntimePlatform => throw new NotSupportedException();
            public void BeginInvokeOnMainThread(Action action) => throw new NotSupportedException();
            public Xamarin.Forms.Internals.Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<System.IO.Stream> GetStreamAsync(Uri uri, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();
            public Xamarin.Forms.Internals.IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}
