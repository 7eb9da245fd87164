/*
 * Broadcast receiver that turns an intent carrying "message" and "title" extras into a local
 * notification. Tapping the notification opens MainActivity, and the notification dismisses itself
 * on tap.
 */
using Android.Support.V4.App;
using Android.Content;
using Android.Graphics;
using Android.App;
using Ixnezo.Droid.Activities;
using Java.Lang;

namespace Ixnezo.Droid.logic
{
    [BroadcastReceiver]
    public class AndroidNotificationReceiver: BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var message = intent.GetStringExtra("message");
            var title = intent.GetStringExtra("title");

            var resultIntent = new Intent(context, typeof(MainActivity));

            // Request code 0 with CancelCurrent cancels any earlier pending intent with the same
            // identity, so each notification carries a fresh one.
            var pendingIntent = PendingIntent.GetActivity(context, 0, resultIntent, PendingIntentFlags.CancelCurrent);
            var manager = NotificationManagerCompat.From(context);

            var bigText = new NotificationCompat.BigTextStyle();
            bigText.BigText(message);

            int notificationLargeIcon = Resource.Mipmap.appicon;
            // For wearables, the app icon is decoded into a bitmap and used as the notification
            // background.
            var extender = new NotificationCompat.WearableExtender().SetBackground(BitmapFactory.DecodeResource(context.Resources, notificationLargeIcon));

            var builder = new NotificationCompat.Builder(context)
                .SetContentIntent(pendingIntent)
                .SetSmallIcon(Resource.Mipmap.appicon)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetStyle(bigText)
                .SetWhen(JavaSystem.CurrentTimeMillis())
                .SetAutoCancel(true)
                .Extend(extender);

            var notification = builder.Build();
            // The fixed ID 0 means each new notification replaces the one already shown instead of
            // adding another.
            manager.Notify(0, notification);     
        }   
    }
}
