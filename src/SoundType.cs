/*
 * Names the three sounds the app distinguishes: check-in, check-out and error.
 */
using Java.Lang;

namespace Ixnezo
{
    public enum SoundType
    {
        CheckIn,
        CheckOut,
        Error
    }
}
