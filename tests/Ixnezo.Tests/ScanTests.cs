/*
 * Drives the scanner screens. Each test opens a scanner from the connector screen and feeds it
 * codes with the "scan" command. It then checks the top screen, the phone's toast, sound and page
 * log lines, and the server's record and log. Card codes come from the server's data through
 * CardCode.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;
using Ixnezo.Droid.Activities;
using Xunit;

namespace Ixnezo.Tests
{
    public class ScanTests : PhoneTest
    {
        public ScanTests(PhoneFixture pFixture) : base(pFixture) { }

        /// <summary>
        /// With btnQRCode the scanner runs as the card scanner; btnNFC opens it as the link-card
        /// scanner.
        /// </summary>
        void OpenScanner(string pButton = "btnQRCode")
        {
            Start();
            WaitScreen<ConnectorActivity>();
            Run("tap " + pButton);
            WaitScreen<ScanActivity>();
        }

        /// <summary>
        /// Scanning an event code in the card scanner turns it into the event scanner, which shows
        /// the event name at the top.
        /// </summary>
        void EnterEvent()
        {
            OpenScanner();
            Run("scan :IXNEZO:0:ZOMERFEEST");
            Wait(() => Phone.Top is ScanActivity && Phone.View<TextView>("topTextView")?.Text == "Zomerfeest", "event scanner");
        }

        // A card in the card scanner opens the holder's profile with the check-in sound.
        [Fact]
        public void CardScanOpensTheHoldersProfile()
        {
            // A card code opens the holder's page in the browser screen and plays the check-in
            // sound.
            OpenScanner();
            Run("scan " + CardCode(Anna));
            WaitScreen<BrowserActivity>();
            WaitLine("| Anna de Vries");
            Assert.Contains("Sound: CheckIn", Phone.Lines);

            // A code built from the plain card number after the prefix is also accepted. Going
            // back and confirming the dialog leads to the second holder's page.
            Run("scan :IXNEZO:0:" + Bram);
            Run("back");
            Run("dialog Ok");
            WaitScreen<BrowserActivity>();
            WaitLine("| Bram Jansen");
            Assert.Contains(Server.Lines, l => l.Contains("CardScanned"));
        }

        // A code that isn't one gives the error sound and toast, once within 5 s.
        [Fact]
        public void UnknownTextIsRefusedOnce()
        {
            OpenScanner();
            Run("scan hello");
            WaitLine("Toast: " + Strings.ErrorMessages.CardScanErrorMessage);
            Assert.Contains("Sound: Error", Phone.Lines);
            // The 3 s sleep falls within the 5 s window, so a repeated error sound would show up
            // in the count.
            Thread.Sleep(3000);
            Assert.Equal(1, Count("Sound: Error"));
        }

        // Linking a card through the mail, its confirm and deny links, and a card without e-mail.
        [Fact]
        public async Task LinkCardThroughTheMail()
        {
            // The link-card scanner shows the holder's e-mail address on the mail screen.
            OpenScanner("btnNFC");
            Run("scan " + CardCode(Anna));
            WaitScreen<CheckEmailActivity>();
            Assert.Contains("anna.devries@example.com", Phone.View<TextView>("EmailDescription").Text);
            Run("tap OpenEmailButton");
            WaitLine("Mail app opens the inbox");
            // With the mail app removed, the same button shows the no-mail-app snackbar instead.
            Phone.RemoveApp("mail");
            Run("tap OpenEmailButton");
            WaitLine("Snackbar: " + Strings.ErrorMessages.NoMailAppFoundDetails);

            // Calls the server's Verify URL with Accepted for this device. The app is then
            // expected to reach the confirmation screen and link the card.
            await new HttpClient().GetStringAsync(Server.BaseUrl + "/Verify?DeviceID=" + DeviceId + "&Answer=Accepted");
            WaitScreen<VerificationConfirmationActivity>();
            Run("tap ShowProfileButton");
            WaitScreen<MainActivity>();
            Assert.Equal(Anna, ServerDevice.Card);
        }

        [Fact]
        public async Task DeniedLinkGoesBackToTheStart()
        {
            OpenScanner("btnNFC");
            Run("scan " + CardCode(Anna));
            WaitScreen<CheckEmailActivity>();
            // Cancel returns to the scanner. The second card is then scanned, and an empty scan is
            // sent while its mail screen is shown.
            Run("tap CancelButton");
            WaitScreen<ScanActivity>();
            Run("scan " + CardCode(Chris));
            WaitScreen<CheckEmailActivity>();
            Run("scan");
            // A denied answer is expected to start IntroActivity a second time and end on the
            // connector screen.
            await new HttpClient().GetStringAsync(Server.BaseUrl + "/Verify?DeviceID=" + DeviceId + "&Answer=Denied");
            Wait(() => Count("Activity started: IntroActivity") == 2, "start again");
            WaitScreen<ConnectorActivity>();
        }

        [Fact]
        public void CardWithoutMailWaitsWithoutButtons()
        {
            // For this card both mail buttons stay hidden. The confirmation screen follows without
            // the test calling Verify.
            OpenScanner("btnNFC");
            Run("scan " + CardCode(Bram));
            WaitScreen<CheckEmailActivity>();
            Assert.False(Phone.View<Button>("OpenEmailButton").IsShown);
            Assert.False(Phone.View<Button>("CancelButton").IsShown);
            WaitScreen<VerificationConfirmationActivity>();
        }

        // An event's code opens the event scanner, whose info button opens the info page.
        [Fact]
        public void EventCodeOpensTheEventScanner()
        {
            // The event scanner shows the event's description at the bottom and an info button
            // that opens the event's info page.
            EnterEvent();
            Assert.Equal("Het zomerfeest in de grote zaal", Phone.View<TextView>("bottomTextView").Text);
            Assert.True(Phone.View<ImageView>("infoImage").IsShown);
            Run("tap infoImage");
            WaitScreen<BrowserActivity>();
            WaitLine("Page: " + Server.BaseUrl + "/Info?Event=EV1 | Zomerfeest");
        }

        // Check in, check out, a holder not allowed, and the exit code.
        [Fact]
        public void CheckInAndOutAtAnEvent()
        {
            // Only one scan command is run. The check-out toast and sound are expected after
            // waiting more than 5 s.
            EnterEvent();
            Run("scan " + CardCode(Anna));
            WaitLine("Toast: Welkom op het zomerfeest!");
            Assert.Contains("Sound: CheckIn", Phone.Lines);
            Thread.Sleep(5500);
            WaitLine("Toast: Tot ziens, bedankt voor uw komst!");
            Assert.Contains("Sound: CheckOut", Phone.Lines);

            // A holder without access gets a refusal naming the event, and the app then treats the
            // next scan as an event authorisation.
            Run("scan " + CardCode(Chris));
            WaitLine("Toast: Chris Bakker heeft geen toegang tot Zomerfeest");
            Assert.True(App.GetTreatNextScanAsEventAuthorisation());

            // The exit code leaves the event: the connector screen returns and the server record
            // is reset to Uninitialised.
            Run("scan :IXNEZO:0:EXIT");
            WaitScreen<ConnectorActivity>();
            Assert.Equal("Uninitialised", ServerDevice.Mode);
        }

        // The server's refusals: its message, or the scan error text for a wrong hash.
        [Fact]
        public void ServerRefusalsAreShown()
        {
            // An unknown code shows the server's own refusal text with the error sound.
            OpenScanner();
            Run("scan :IXNEZO:0:NOPE");
            WaitLine("Toast: Deze code is onbekend");
            Assert.Contains("Sound: Error", Phone.Lines);

            // With a different web service key, the scan gives the generic card-scan error instead
            // of a server message.
            WebService.Instance.WebServiceKey = "wrong";
            Run("scan :IXNEZO:0:" + Anna);
            WaitLine("Toast: " + Strings.ErrorMessages.CardScanErrorMessage);
        }
    }
}
