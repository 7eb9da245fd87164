/*
 * Tests how the app starts. The server's device record decides the first screen: connector,
 * profile or event scanner. The tests also check the errors shown without a server or without
 * permissions, the connector screen's buttons and the connectivity check. Each test waits on the
 * phone's top screen, its views or its log lines, and some also check the server's request log.
 */
using System.Linq;
using Android.Widget;
using Ixnezo.Droid.Activities;
using Xunit;

namespace Ixnezo.Tests
{
    public class StartTests : PhoneTest
    {
        public StartTests(PhoneFixture pFixture) : base(pFixture) { }

        // The app asks the server and routes by the device's registration.
        [Theory]
        [InlineData("Uninitialised")]
        [InlineData("Personal")]
        [InlineData("Event")]
        [InlineData("Event_Temporary")]
        public void StartRoutesByRegistration(string pMode)
        {
            // The app is launched without permissions. The server record is set while the
            // permission request is open, so the registration check after granting sees the mode
            // under test.
            Phone.Launch();
            WaitLine("Permission request");
            var lDevice = ServerDevice;
            lDevice.Mode = pMode;
            // Only Personal gets a card, and only the two event modes get event EV1.
            lDevice.Card = pMode == "Personal" ? Anna : null;
            lDevice.EventId = pMode.StartsWith("Event") ? "EV1" : null;
            Run("grant");

            switch (pMode)
            {
                case "Uninitialised":
                    WaitScreen<ConnectorActivity>();
                    break;
                case "Personal":
                    WaitScreen<MainActivity>();
                    WaitLine("Page: " + Server.BaseUrl);
                    Assert.Contains("G=" + Anna, App.GetEmployeeUrl());
                    break;
                default:
                    WaitScreen<ScanActivity>();
                    Wait(() => Phone.View<TextView>("topTextView").Text == "Zomerfeest", "event name");
                    // A lasting Event registration saves server ID 0, while Event_Temporary leaves
                    // -1.
                    Assert.Equal(pMode == "Event" ? 0 : -1, App.RetrieveSavedEventServerID());
                    break;
            }
            Assert.Contains(Server.Lines, l => l.Contains("CheckDeviceRegistered"));
        }

        // Without a server the start shows the error and tries again on the button.
        [Fact]
        public void StartWithoutServerShowsErrorAndTriesAgain()
        {
            // The finally block restarts the server even if an assertion fails, so later tests
            // still have it at the same URL.
            Server.Stop();
            try
            {
                Start();
                Wait(() => Phone.View<TextView>("error_message")?.Text == Strings.ErrorMessages.IntroScreenConnectionError, "error text");
                Assert.Equal("Opnieuw proberen", Phone.View<Button>("TryAgainButton").Text);
            }
            finally
            {
                Fixture.StartServer();
            }
            // With the server back, the retry button is expected to reach the connector screen.
            Run("tap TryAgainButton");
            WaitScreen<ConnectorActivity>();
        }

        // Refused permissions end in the permissions error and the try-again button.
        [Fact]
        public void RefusedPermissionsShowTheError()
        {
            Phone.Launch();
            WaitLine("Permission request");
            Run("deny");
            // The wait denies every permission request the app makes again, until the error text
            // is shown.
            Wait(() =>
            {
                if (Phone.AsksPermission)
                {
                    Phone.Execute("deny");
                }
                return Phone.View<TextView>("error_message").IsShown;
            }, "permissions error");
            Assert.Equal(Strings.ErrorMessages.PermissionsRequiredErrorMessage, Phone.View<TextView>("error_message").Text);
            Assert.True(Phone.View<Button>("TryAgainButton").IsShown);
            // With permissions refused, the app must not have asked the server for its
            // registration.
            Assert.DoesNotContain(Server.Lines, l => l.Contains("CheckDeviceRegistered"));
        }

        // The connector screen's three buttons.
        [Fact]
        public void ConnectorButtonsOpenScannersAndInfo()
        {
            Start();
            WaitScreen<ConnectorActivity>();
            Run("tap btnQRCode");
            WaitScreen<ScanActivity>();
            // The QR button sets the card scanner mode and the NFC button sets the link-card mode.
            // Back returns to the connector between taps.
            Assert.Equal(AppModeEnum.CardScanner, App.AppMode);
            Run("back");
            WaitScreen<ConnectorActivity>();
            Run("tap btnNFC");
            WaitScreen<ScanActivity>();
            Assert.Equal(AppModeEnum.LinkCardScanner, App.AppMode);
            Run("back");
            WaitScreen<ConnectorActivity>();
            Run("tap connector_btnIxnezo");
            WaitScreen<BrowserActivity>();
            WaitLine("Page: " + Strings.URLs.AppInfoURL);
        }

        // Offline gives a toast and true, online false.
        [Fact]
        public void ConnectivityCheck()
        {
            Start();
            WaitScreen<ConnectorActivity>();
            Run("network off");
            // The check returns true while offline and shows a toast, and returns false once the
            // network is back.
            Assert.True(App.CheckInternetActivity(Phone.Top));
            WaitLine("Toast: No internet connection!");
            Run("network on");
            Assert.False(App.CheckInternetActivity(Phone.Top));
        }
    }
}
