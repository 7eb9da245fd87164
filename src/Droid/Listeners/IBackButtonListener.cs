/*
 * Declares a back-button callback, plus an overload reporting whether the main page shows.
 */
using Java.Lang;

namespace Ixnezo.Droid.Listeners
{
    internal interface IBackButtonListener
    {
        void OnBackPressed();

        void OnBackPressed(bool isOnMainPage);
    }
}
