/*
 * Firebase messaging service that stores and reports refreshed push tokens, and turns each
 * incoming message into a synthetic scan that goes through the normal scan handling on the current
 * activity.
 */
using Android.App;
using Android.Util;
using Firebase.Messaging;

namespace Ixnezo.Droid.logic
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseIDService : FirebaseMessagingService
    {
        const string TAG = "FirebaseIDService";

        public override void OnNewToken(string token)
        {
            Log.Debug(TAG, "Got new firebase token: " + token);
            // Stores the token and notifies the server through the shared manager.
            AndroidSystemManager.Instance.SetPushNotificationID(token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            var serverID = AndroidSystemManager.Instance.GetWebService().LastUsedServerAddress().ServerID();
            // Builds a code from the last used server ID and a NOTIFICATION suffix, so the message
            // is handled as if that code had been scanned; the message content itself is not read.
            var fakeQr = $":IXNEZO:{serverID}:NOTIFICATION";
            var activity = AndroidSystemManager.Instance.CurrentActivty;
            // HandleScanResult is not awaited here.
            AndroidSystemManager.Instance.HandleScanResult(fakeQr, activity);
        }
    }
}
