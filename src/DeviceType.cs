/*
 * Distinguishes the two mobile platforms, with IOS as the zero default.
 */
namespace Ixnezo
{
    public enum DeviceType
    {
        IOS,
        Android
    }
}
