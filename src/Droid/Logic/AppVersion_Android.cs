using Android.Content.PM;
using Ixnezo.Interfaces.DependencyService;

[assembly: Xamarin.Forms.Dependency(typeof(Ixnezo.Droid.logic.AppVersion_Android))]

namespace Ixnezo.Droid.logic
{
    public class AppVersion_Android : IAppVersion
    {
        private PackageInfo _appInfo;

        /// <summary>
        /// Package info is read once, at construction. Flag 0 asks for no extra sections, so only
        /// basic fields such as version name and code are filled.
        /// </summary>
        public AppVersion_Android()
        {
            var context = Android.App.Application.Context;
            _appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }

        /// <summary>
        /// Version, Also Known as Release Number eg. 2.1
        /// </summary>
        /// <returns>The current app's release version</returns>
        public string GetVersion() { return _appInfo.VersionName; }

        /// <summary>
        /// An internal app version Number eg. 2
        /// </summary>
        /// <returns>The build.</returns>
        public string GetBuild() { return _appInfo.VersionCode.ToString(); }
    }
}
