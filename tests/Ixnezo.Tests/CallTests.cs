/*
 * Tests the app's service calls and helper routines directly, without going through its screens.
 * Each class derives from PhoneTest, so every test starts from a reset phone and a reset server.
 * Tests call WebService.Instance and the Android system manager (App). They then check the
 * per-device record the server keeps (ServerDevice) and the log lines that both the phone and the
 * server write. Tests that talk to the server first await Connect. The last few tests check the
 * static parsers for codes, URL tags and string parts, and need no connection.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Ixnezo.Interfaces.DependencyService;
using Xunit;

namespace Ixnezo.Tests
{
    public class CallTests : PhoneTest
    {
        /// <summary>
        /// The base constructor resets the phone, the server, the last scanned code and the web
        /// service key before each test.
        /// </summary>
        public CallTests(PhoneFixture pFixture) : base(pFixture) { }

        /// <summary>
        /// Only checks that the server-address lookup for server ID 0 returns a result.
        /// </summary>
        async Task Connect() => Assert.NotNull(await WebService.Instance.RetrieveServerAdressForID(0, DeviceId));

        // The lookup and the requests after it go encrypted, and both sides read each other.
        [Fact]
        public async Task ServerTrafficIsEncryptedBothWays()
        {
            // Server ID 10 is expected to resolve to the fixture server's base URL. The key and
            // the encryption flag are read from the same answer.
            var lAddress = await WebService.Instance.RetrieveServerAdressForID(10, DeviceId);
            Assert.Equal(Server.BaseUrl, lAddress.Address());
            Assert.Equal("dba41ecccc3fc1626e53a130", lAddress.Key());
            Assert.True(lAddress.Encryption.UseEncryption());

            // The last argument is the push ID. The assertion two lines down shows that the server
            // stores it on the device's record.
            var lResult = await WebService.Instance.CheckDeviceRegistered(DeviceId, "10", "Android", "Phone", true, true, "push-1");
            Assert.Equal(DeviceRegisteredType.Uninitialised, lResult.DeviceMode);
            Assert.Equal("push-1", ServerDevice.PushId);
            // The server marks each request it logs; the "(encrypted)" suffix is how this test
            // sees that the request went encrypted.
            Assert.Contains(Server.Lines, l => l.Contains("CheckDeviceRegistered device") && l.EndsWith("(encrypted)"));
        }

        // Settings and card calls of SystemManager and AndroidSystemManager.
        [Fact]
        public async Task SettingsAndCardCalls()
        {
            await Connect();
            // Passing false is expected to reach the server as "0". In the next call, the
            // arguments (false, true) leave the server holding "1".
            Assert.True(await App.SendNotificationSettingToServer(false));
            Assert.Equal("0", ServerDevice.NotificationSetting);
            Assert.True(await App.SendAppBadgeSettingToServer(false, true));
            Assert.Equal("1", ServerDevice.AppBadgeSetting);

            App.SetAppBadge(3);
            App.ClearAppBadge();
            // Only the phone's log lines that start with "Badge" are kept, in order: first setting
            // the badge to 3, then clearing it.
            Assert.Equal(new[] { "Badge: 3", "Badge: none" }, Phone.Lines.Where(l => l.StartsWith("Badge")));

            // The score 4 must be recorded exactly once. The sent flag is a local setting, checked
            // right after it is set.
            Assert.True(await App.SendFeedback(4));
            Assert.Equal(new[] { 4 }, ServerDevice.FeedbackScores);
            App.SetFeedbackSent(true);
            Assert.True(App.FeedbackHasBeenSent());

            // The server record is set directly, and the profile URL is set without a network
            // call. The card URLs below are built from this state.
            ServerDevice.Mode = "Personal";
            ServerDevice.Card = Anna;
            App.SetProfileURLWithoutConnecting(App.CreateCardProfileURLfromGUID(Anna));
            Assert.StartsWith(Server.BaseUrl + "/PolarServer.asp?Screen=GetBlobScript&Script=vCard&", App.GetDigiCardURL());
            Assert.EndsWith("&type=Digicard", App.GetDigiCardURL());
            Assert.Contains("Script=PassportSettings&WebServiceRequest=1&T=OrganisationPersonRelationship&G=" + Anna, App.GetPassportSettingsURL());

            // Disconnecting resets the server mode and clears local state: the card URL becomes
            // empty, the notification setting returns to true and the feedback flag to false. A
            // second disconnect is expected to return false.
            Assert.True(await App.DisonnectEmployeeFromPhone(DeviceId, "10", "Android"));
            Assert.Equal("Uninitialised", ServerDevice.Mode);
            Assert.Equal("", App.GetDigiCardURL());
            Assert.True(App.GetNotificationSetting());
            Assert.False(App.FeedbackHasBeenSent());
            Assert.False(await App.DisonnectEmployeeFromPhone(DeviceId, "10", "Android"));

            // Each pair of hex digits is one channel: FF gives 255, 80 gives 128 and 00 gives 0.
            var lColor = App.GraphicsColorFromHex("FF8000");
            Assert.Equal((255, 128, 0), (lColor.R, lColor.G, lColor.B));
        }

        // Web service calls answered from the server's state.
        [Fact]
        public async Task WebServiceCalls()
        {
            await Connect();
            // An unknown card number returns the server's refusal text. A known one returns a
            // message naming the holder and switches the server record to Personal.
            Assert.Equal("Deze pas is onbekend", await WebService.Instance.ConnectCard("0000", DeviceId, "10", "Android"));
            Assert.Equal("Pas van Anna de Vries is gekoppeld", await WebService.Instance.ConnectCard(Anna, DeviceId, "10", "Android"));
            Assert.Equal("Personal", ServerDevice.Mode);

            // The device is put into Event mode for event EV1. The event data is then read back,
            // and its info URL is built on the server's base URL.
            ServerDevice.Mode = "Event";
            ServerDevice.EventId = "EV1";
            var lEvent = await WebService.Instance.GetEventData(DeviceId, "10", "Android", "Phone", true, true);
            Assert.Equal(("EV1", "Zomerfeest", new System.DateTime(2026, 6, 1, 17, 0, 0)), (lEvent.EventID, lEvent.EventName, lEvent.StartDate));
            Assert.Equal(Server.BaseUrl + "/Info?Event=EV1", lEvent.InfoButtonURL);

            // The status is empty until the server's link state is set. After it is set to
            // Pending, the call returns "Pending".
            Assert.Equal("", await WebService.Instance.CheckVerificationStatus(DeviceId));
            ServerDevice.Link = PolarServer.LinkState.Pending;
            Assert.Equal("Pending", await WebService.Instance.CheckVerificationStatus(DeviceId));

            // The poll lines are counted before polling starts, so the wait below can see at least
            // one new poll request.
            int lPolls = Server.Lines.Count(l => l.Contains("CheckVerificationStatus"));
            var lPoll = App.PollVerificationStatusUntillResult(DeviceId, 1);
            Wait(() => Server.Lines.Count(l => l.Contains("CheckVerificationStatus")) > lPolls, "polling");
            // Cancelling the timer must end the poll within 10 s, and the poll then returns false.
            App.CancelTimer();
            Assert.True(lPoll.Wait(10000), "a cancelled poll ends");
            Assert.False(lPoll.Result);

            // Port 0 makes the system pick a free port. The listener accepts connections but never
            // answers them.
            var lSilentServer = new TcpListener(IPAddress.Loopback, 0);
            lSilentServer.Start();
            var lWatch = Stopwatch.StartNew();
            // The request is started with a 3000 ms timeout and is not awaited yet. Only the time
            // taken to get the task back is measured against 1 s.
            var lRequest = WebService.Instance.ExecuteWebServiceRequest_Core("http://127.0.0.1:" + ((IPEndPoint)lSilentServer.LocalEndpoint).Port + "/?a=1", DeviceId, 3000, false);
            Assert.True(lWatch.ElapsedMilliseconds < 1000, "the caller waits for no answer");
            // An unanswered request is expected to come back as a document whose text holds the
            // card-scan error message, not as an exception.
            Assert.Contains(Strings.ErrorMessages.CardScanErrorMessage, (await lRequest).InnerText);
            lSilentServer.Stop();
        }

        [Fact]
        public void SeparateBrowserForOtherHostsOfAServerPage()
        {
            // The cases below expect the following. A page of the same host, matched without
            // regard to case and even under an extra path segment, stays in the app's browser. The
            // same page on another host needs a separate browser. When the base URL is not the
            // server page, another host does not need one.
            var lBase = "https://server.example/PolarServer.asp?Screen=GetBlobScript&Script=vCard";
            var lService = WebService.Instance;
            Assert.False(lService.URLmustBeLoadedInSeparateBrowser(lBase, "https://server.example/polarserver.asp?Script=PassportSettings"));
            Assert.False(lService.URLmustBeLoadedInSeparateBrowser(lBase, "https://server.example/AppPool_7/PolarServer.asp?x=1"));
            Assert.True(lService.URLmustBeLoadedInSeparateBrowser(lBase, "https://other.example/PolarServer.asp?x=1"));
            Assert.False(lService.URLmustBeLoadedInSeparateBrowser("https://server.example/page.html", "https://other.example/"));
        }

        [Fact]
        public void ServerIdComesOutOfAnIxnezoCode()
        {
            // The server-ID segment is cut out of the code and returned: "10:" is removed and 10
            // comes back.
            string lCode = ":IXNEZO:10:NOTIFICATION";
            Assert.Equal(10, SystemManager.ServerIDFromURL(ref lCode, 0));
            Assert.Equal(":IXNEZO:NOTIFICATION", lCode);
            lCode = "https://validatie.ixnezo.com/?c=ABC";
            // When the code does not start that way, the default passed in (7) is returned and the
            // code is left unchanged.
            Assert.Equal(7, SystemManager.ServerIDFromURL(ref lCode, 7));
            Assert.Equal("https://validatie.ixnezo.com/?c=ABC", lCode);
        }

        [Fact]
        public void AppVersionComesFromTheManifestThroughFormsInit()
        {
            // Forms.Init with the phone's context registers the dependency services, so Get can
            // resolve IAppVersion.
            Xamarin.Forms.Forms.Init(Phone.AppContext, null);
            var lVersion = Xamarin.Forms.DependencyService.Get<IAppVersion>();
            Assert.Equal(("2.1", "12"), (lVersion.GetVersion(), lVersion.GetBuild()));
        }

        [Fact]
        public void ScannedCodesAreRecognised()
        {
            // Each card in the server data gets the code the server builds for it. That code must
            // count as a valid personal card, and its "?c=" parameter must decrypt back to the
            // card number.
            foreach (var lCard in Server.Data.cards)
            {
                var lCode = PolarServer.Server.CardCode(lCard);
                Assert.True(App.ValidQR(lCode));
                Assert.True(App.IsPersonalCard(lCode));
                Assert.Equal(lCard.number, App.DecryptedGuid(Globals.ReadTag(lCode, "?c=", "&")));
            }
            // An event code is valid but not a personal card. A URL carrying a percent-encoded
            // code in its CWappAction parameter is valid. Plain text is not, and neither is a URL
            // that only has the validation host in its path.
            Assert.True(App.ValidQR(":IXNEZO:0:ZOMERFEEST"));
            Assert.False(App.IsPersonalCard(":IXNEZO:0:ZOMERFEEST"));
            Assert.True(App.ValidQR("https://portal.example/x?a=1&CWappAction=%3AIXNEZO%3A0%3AEXIT"));
            Assert.False(App.ValidQR("hello"));
            Assert.False(App.ValidQR("https://example.org/validatie.ixnezo.com/padding-to-push-it-out"));
        }

        [Fact]
        public void TagsAndStringParts()
        {
            // Tag lookup ignores case, since "&S=" finds "&s=". The value runs to the next "&" or
            // to the end, a tag at the very start is found, and a missing tag gives "".
            Assert.Equal("12", Globals.ReadTag("x&s=12&c=3", "&S=", "&"));
            Assert.Equal("3", Globals.ReadTag("x&c=3", "&c=", "&"));
            Assert.Equal("3", Globals.ReadTag("&c=3", "&c=", "&"));
            Assert.Equal("", Globals.ReadTag("abc", "&c=", "&"));
            // SetTag removes the old entry and appends the new one at the end with a "]" after it.
            // For example, "A=1]B=2]C=3]" with B set to 9 becomes "A=1]C=3]B=9]". An input missing
            // its final "]" still works.
            Assert.Equal("A=1]C=3]B=9]", Globals.SetTag("A=1]B=2]C=3]", "B=", "9"));
            Assert.Equal("B=2]A=5]", Globals.SetTag("A=1]B=2]", "A=", "5"));
            Assert.Equal("A=1]B=9]", Globals.SetTag("A=1]B=2", "B=", "9"));
            // URL parameters follow the same rule: the parameter moves to the end, with a trailing
            // "&".
            Assert.Equal("p.asp?x=1&y=3&P=9&", Globals.SetURLparameter("p.asp?x=1&P=2&y=3&", "P", "9"));
            Assert.Equal("p.asp?x=1&P=9&", Globals.SetURLparameter("p.asp?x=1&P=2", "P", "9"));
            // Only the directory part is kept, ending in the platform's separator.
            Assert.Equal("dir" + System.IO.Path.DirectorySeparatorChar, Globals.GetFilePath(System.IO.Path.Combine("dir", "file.txt")));

            // GetCommand splits at the separator only outside quotes and returns the quoted part
            // with its quotes. When the line is used up it is left as "", and the error stays "".
            string lLine = "a,'b,c'", lSep = ",", lError = "";
            Assert.Equal("a", Globals.GetCommand(ref lLine, ref lSep, ref lError));
            Assert.Equal("'b,c'", Globals.GetCommand(ref lLine, ref lSep, ref lError));
            Assert.Equal(("", ""), (lLine, lError));

            string lRest = "a;b;;c";
            // Each call takes one part off the front. The empty part between ";;" comes back as
            // "", and the rest ends as "".
            Assert.Equal("a", Globals.GetStringPart(ref lRest, ";", true));
            Assert.Equal("b", Globals.GetStringPart(ref lRest, ";", true));
            Assert.Equal("", Globals.GetStringPart(ref lRest, ";", true));
            Assert.Equal("c", Globals.GetStringPart(ref lRest, ";", true));
            Assert.Equal("", lRest);
            lRest = "oneXtwo";
            // With the third argument left out, the separator "x" still splits at "X".
            Assert.Equal("one", Globals.GetStringPart(ref lRest, "x"));
            Assert.Equal("two", lRest);
        }
    }
}
