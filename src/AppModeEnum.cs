/*
 * Lists the modes the app can run in; None is the zero default.
 */
namespace Ixnezo
{
    public enum AppModeEnum
    {
        None,

        PersonalPassport,
        EventScanner,
        CardScanner,
        LinkCardScanner

    }
}
