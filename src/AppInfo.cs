/*
 * Holds the app's version as a mutable static integer, defaulting to 12.
 */
namespace Ixnezo
{
    public static class AppInfo
    {
        public static int VersionNumber = 12;
    }
}
