using System.Linq;
using Ixnezo.Droid.Activities;
using Xunit;

namespace Ixnezo.Tests
{
    public class PushTests : PhoneTest
    {
        public PushTests(PhoneFixture pFixture) : base(pFixture) { }

        // The push token is kept on the phone and sent to the server, also when it is renewed.
        [Fact]
        public void PushTokenIsKeptAndSent()
        {
            Start();
            WaitScreen<ConnectorActivity>();
            var lToken = App.GetPushNotificationID();
            Assert.NotEqual("", lToken);
            Assert.Equal(lToken, ServerDevice.PushId);

            Run("token");
            Wait(() => App.GetPushNotificationID() != lToken, "new token kept");
            Assert.Equal(App.GetPushNotificationID(), ServerDevice.PushId);
        }

        // A push message is handled as the notification code, with the app open or closed.
        [Fact]
        public void PushMessageIsHandledAsTheNotificationCode()
        {
            Start();
            WaitScreen<ConnectorActivity>();
            Run("push");
            WaitLine("Toast: Er zijn geen nieuwe berichten");

            ServerDevice.Mode = "Personal";
            ServerDevice.Card = Anna;
            ServerDevice.ModeChanged = true;
            Run("push");
            WaitScreen<MainActivity>();

            Run("back");
            Run("dialog Ja");
            WaitLine("App closed");
            Run("push");
            WaitLine("Notification: ");
            Run("notification");
            Wait(() => Server.Lines.Count(l => l.Contains("ScannerDevice CardScanned")) == 3, "notification code sent");
            WaitLine("Toast: Er zijn geen nieuwe berichten");
        }

        // An ixnezoapp: link starts the app and is handled as a scan, also at an event.
        [Fact]
        public void AppLinkIsHandledAsAScan()
        {
            Phone.Grant(Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage);
            Run("open ixnezoapp://:IXNEZO:0:ZOMERFEEST");
            WaitScreen<ScanActivity>();
            Wait(() => Phone.View<Android.Widget.TextView>("topTextView")?.Text == "Zomerfeest", "event scanner");

            // At the event, a holder's link checks in; the event scanner it opens stays and the app stays open.
            var lClosed = Count("App closed");
            Run("open ixnezoapp://" + CardCode(Anna));
            WaitLine("Toast: Welkom op het zomerfeest!");
            Run("screen");
            Assert.True(Phone.Top is ScanActivity && Phone.View<Android.Widget.TextView>("topTextView").Text == "Zomerfeest");
            Assert.Equal(lClosed, Count("App closed"));
        }

        // A local notification is shown and its tap opens the profile view.
        [Fact]
        public void LocalNotificationOpensTheProfileView()
        {
            Start("Personal", Anna);
            WaitScreen<MainActivity>();
            Run("broadcast Nieuw bericht|Er staat een bericht voor u klaar");
            WaitLine("Notification: Nieuw bericht: Er staat een bericht voor u klaar");
            Run("notification");
            Wait(() => Count("Activity started: MainActivity") == 2 && Phone.Top is MainActivity, "profile view");
        }
    }
}
