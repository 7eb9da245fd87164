/*
 * Lists how a device is registered; Uninitialised is the zero default.
 */
namespace Ixnezo
{
    public enum DeviceRegisteredType
    {
        Uninitialised,

        Personal,
        Event,
        Event_Temporary
    }
}
