/*
 * Takes the string result of a JavaScript evaluation and passes it to the back-button listener:
 * "true" calls OnBackPressed(true), "false" calls OnBackPressed(false), and any other value is
 * ignored.
 */
using Android.Runtime;
using Android.Webkit;
using Ixnezo.Droid.Listeners;

    internal class JSValueCallback : Java.Lang.Object, IValueCallback
    {
        private IBackButtonListener parent;

    public JSValueCallback(IBackButtonListener parent)
        {
            this.parent = parent;
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
            string returnValue = (string)value;
            if (returnValue.Equals("true")) //Javascript returns this as string.
            {
                this.parent.OnBackPressed(true);
            }
            else if (returnValue.Equals("false"))
            {
                this.parent.OnBackPressed(false);
            }
        }
    }
