/*
 * Declares two calls returning the app's version and build as strings.
 */
namespace Ixnezo.Interfaces.DependencyService
{
    internal interface IAppVersion
    {
        string GetVersion();
        string GetBuild();
    }
}
