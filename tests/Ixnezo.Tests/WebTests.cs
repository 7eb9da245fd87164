/*
 * xUnit tests that drive a simulated phone through the app's web pages, tabs, in-app browser and
 * file chooser. Each test sends text commands with Run and then polls with Wait or WaitLine until
 * the phone's page text, top screen, dialog or logged lines show the expected result. Where an
 * action may repeat an earlier event, such as a page reload or a second browser launch, the test
 * counts matching log lines before and after it. StartProfile is the shared first step for most
 * tests.
 */
using System.IO;
using System.Linq;
using Ixnezo.Droid.Activities;
using Ixnezo.Droid.Fragments;
using Xunit;

namespace Ixnezo.Tests
{
    public class WebTests : PhoneTest
    {
        public WebTests(PhoneFixture pFixture) : base(pFixture) { }

        /// <summary>
        /// Falls back to an empty string while there is no web view, so the StartsWith and Contains
        /// checks in Wait predicates simply return false instead of throwing.
        /// </summary>
        string PageText => Phone.WebView?.Text ?? "";

        /// <summary>
        /// Starts the app in the Personal mode as Anna and blocks until MainActivity shows her
        /// profile page. Tests that call it rely on that page already being loaded.
        /// </summary>
        void StartProfile()
        {
            Start("Personal", Anna);
            WaitScreen<MainActivity>();
            Wait(() => PageText.StartsWith("Paspoort van Anna de Vries"), "profile page");
        }

        // The profile view's four tabs, the settings part, reselect and back.
        [Fact]
        public void ProfileViewTabs()
        {
            StartProfile();
            Run("tab 1");
            Wait(() => PageText.Contains(CardCode(Anna)), "digital card");
            Run("tab 2");
            Wait(() => Phone.Screen().Contains("Fragment: VisionFragment"), "scanner tab");
            Run("tab 3");
            Wait(() => PageText.Contains("Paspoortinstellingen van Anna de Vries"), "settings part");
            Run("tab 0");
            Wait(() => PageText.StartsWith("Paspoort van Anna"), "settings closed");
            // Opens the settings part a second time so that back can be shown to close just that
            // part while staying in the profile page.
            Run("tab 3");
            Wait(() => PageText.Contains("Paspoortinstellingen"), "settings part again");
            Run("back");
            Wait(() => PageText.StartsWith("Paspoort van Anna"), "back in the page");
            Run("tab 0");

            // Takes the load count before reselecting tab 0. If it is 3, the wait succeeds only
            // once a fourth load of the employee URL is logged.
            int lLoads = Count("Page: " + App.GetEmployeeUrl());
            Run("tab 0");
            Wait(() => Count("Page: " + App.GetEmployeeUrl()) == lLoads + 1, "reload on reselect");
            Run("back");
            // With no part open, back asks to exit. The comparison with true is needed because
            // Dialog may be null.
            Wait(() => Phone.Dialog?.ToString().StartsWith("Afsluiten") == true, "exit dialog");
            Run("dialog Ja");
            WaitLine("App closed");
        }

        // Links in the tabs' pages and in the in-app browser.
        [Fact]
        public void LinksInTheAppsPages()
        {
            StartProfile();
            Run("link mailto:info@example.com");
            WaitLine("Mail app opens mailto:info@example.com");
            Run("link https://external/https://www.example.org/");
            WaitLine("Browser opens https://www.example.org/");
            // The http form of the external prefix must also open the browser. The count of 2
            // separates this launch from the https one above.
            Run("link http://external/https://www.example.org/");
            Wait(() => Count("Browser opens https://www.example.org/") == 2, "plain external link");
            // Without the external prefix, the link opens in the in-app BrowserActivity instead of
            // the outside browser.
            Run("link https://www.example.org/other");
            WaitScreen<BrowserActivity>();
            Run("link mailto:help@example.com");
            WaitLine("Mail app opens mailto:help@example.com");
            Phone.RemoveApp("mail");
            Run("link mailto:help@example.com");
            WaitLine("Toast: " + Strings.ErrorMessages.NoMailAppFoundCaption);
            Run("link " + Server.BaseUrl + "/Close");
            Wait(() => Phone.Top is MainActivity, "in-app browser closed");
            // Once the in-app browser is closed, a mailto link from MainActivity must also report
            // the missing mail app, which makes the second toast.
            Run("link mailto:info@example.com");
            Wait(() => Count("Toast: " + Strings.ErrorMessages.NoMailAppFoundCaption) == 2, "no mail app");

            Run("link " + Server.BaseUrl + "/AppAction:Restart");
            // A restart counts as done only when MainActivity has been started a second time and
            // is the only activity left.
            Wait(() => Count("Activity started: MainActivity") == 2 && Phone.Top is MainActivity && Phone.Activities.Count == 1, "restart");
            Run("tab 3");
            Run("link " + Server.BaseUrl + "/scan/:IXNEZO:0:ZOMERFEEST");
            WaitScreen<ScanActivity>();
        }

        // The in-app browser: back asks on a page that says CONFIRMCLOSE, CLOSEFORM closes it.
        [Fact]
        public void InAppBrowserClosing()
        {
            Start();
            WaitScreen<ConnectorActivity>();
            Run("tap connector_btnIxnezo");
            WaitScreen<BrowserActivity>();
            WaitLine("Page: " + Strings.URLs.AppInfoURL);
            Run("back");
            WaitScreen<ConnectorActivity>();

            App.OpenBrowser(Phone.Top, App.CreateCardProfileURLfromGUID(Anna));
            WaitScreen<BrowserActivity>();
            WaitLine("| Anna de Vries");
            // Sends back again on every poll until a dialog appears, so the test does not depend
            // on when the page's close check is ready.
            Wait(() => { Phone.Execute("back"); return Phone.Dialog != null; }, "confirm dialog");
            Assert.StartsWith("Sluit scherm", Phone.Dialog.ToString());
            Run("dialog Annuleren");
            Assert.True(Phone.Top is BrowserActivity);
            Run("link " + Server.BaseUrl + "/Close");
            WaitScreen<ConnectorActivity>();
        }

        // A logon page in a tab loads the start page again.
        [Fact]
        public void LogonPageReloadsTheStartPage()
        {
            StartProfile();
            int lLoads = Count("Page: " + App.GetEmployeeUrl());
            // Requests a vCard script with an unknown G value. The test expects a page headed
            // Inloggen and then one more load of the tab's start page.
            Run("link " + Server.BaseUrl + "/PolarServer.asp?Screen=GetBlobScript&Script=vCard&G=UNKNOWN");
            WaitLine("| Inloggen");
            Wait(() => Count("Page: " + App.GetEmployeeUrl()) == lLoads + 1, "start page again");
        }

        // A page asks for a file: chooser, with the camera for images; picked or cancelled.
        [Fact]
        public void FileUploadFromAPage()
        {
            StartProfile();
            var lFile = Path.Combine(Phone.DataFolder, "photo.jpg");
            // The file's content is irrelevant; only its path is picked and then checked.
            File.WriteAllText(lFile, "jpg");
            Run("upload application/pdf");
            WaitLine("Chooser: files of type application/pdf");
            Run("cancel");
            WaitLine("Page receives: nothing");

            Run("upload image/*");
            WaitLine("Chooser: Bestandskeuze: Kies of maak een foto: files of type image/*, camera");
            Run("cancel");
            Wait(() => Count("Page receives: nothing") == 2, "cancel with the camera offered");
            Run("upload image/*");
            // The chooser line has to offer the camera again, giving a second match.
            Wait(() => Count(", camera (pick") == 2, "chooser with the camera");
            Run("pick " + lFile);
            WaitLine("Page receives: file://" + lFile);

            Phone.RemoveApp("camera");
            Run("upload image/*");
            // With the camera app removed, the chooser offers only files.
            WaitLine("Chooser: Bestandskeuze: Kies of maak een foto: files of type image/* (pick");
            Run("pick " + lFile);
            Wait(() => Count("Page receives: file://" + lFile) == 2, "chooser without a camera app");
        }
    }
}
