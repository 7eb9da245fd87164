/*
 * Holds the app's user-facing Dutch texts together with resource names, web addresses and browser
 * script snippets, grouped into nested classes that carry only static fields. Every field is a
 * public static string or list set by its initialiser and declared neither const nor readonly, so
 * an assignment anywhere changes the value for every later reader. Instances of the nested classes
 * hold no data; fields are reached through the class name, as in Strings.ButtonTexts.OkButton.
 * Names repeat across groups, so ErrorMessages.VerificationFailed and
 * InfoMessages.VerificationFailed are distinct texts.
 */
using System.Collections.Generic;

namespace Ixnezo
{
    public static class Strings
    {
        /// <summary>
        /// Error captions and bodies; several pair up by name, such as NoMailAppFoundCaption with
        /// NoMailAppFoundDetails and VerificationFailedCaption with VerificationFailed.
        /// </summary>
        public class ErrorMessages
        {
            public ErrorMessages()
            {
            }

            public static string Failed = "Mislukt";
            public static string IntroScreenConnectionError = "Er is iets misgegaan tijdens het verbinden met de server";
            public static string CardScanErrorMessage = "Er is iets mis gegaan bij het scannen van uw pas. Controleer of u een werkende internetverbinding hebt er probeer het later opnieuw.";
            public static string SomethingWentWrong = "Er is iets mis gegaan";
            public static string NoQRDataAvailable = "";
            public static string ConnectCardFailedError = "Er is een fout opgetreden. Probeer het later opnieuw, of neem contact op met Ixnezo support";
            public static string NoMailAppFoundCaption = "Geen email app gevonden";
            public static string NoMailAppFoundDetails = "Waarschijnlijk is er geen email app geïnstalleerd op uw apparaat. Ga handmatig naar uw Inbox en verifieer daar uw pas.";
            public static string DetachCardError = "Er is iets mis gegaan bij het ontkoppelen van uw pas. Probeer het later opnieuw.";
            public static string NotLinkedToProfile = "Er is geen profiel gekoppeld. Scan je pas om deze te koppelen.";
            public static string VerificationFailedCaption = "Verificatie mislukt";
            /// <summary>
            /// Same text as ConnectCardFailedError but a separate field, so editing one leaves the
            /// other unchanged.
            /// </summary>
            public static string VerificationFailed = "Er is een fout opgetreden. Probeer het later opnieuw, of neem contact op met Ixnezo support";
            /// <summary>
            /// Unlike the Dutch messages around it, this text is in English.
            /// </summary>
            public static string PermissionsRequiredErrorMessage = "We require permissions in order to access all the features of the app. We cannot provide access to the application without these permissions.";
        }

        /// <summary>
        /// Declared static, unlike its sibling groups, so the language forbids creating an instance
        /// of it.
        /// </summary>
        public static class ButtonTexts
        {
            public static string OkButton = "Ok";
            public static string Cancel = "Annuleren";
            public static string Confirm = "Doorgaan";
            public static string OpenSettings = "Instellingen openen";
            public static string TryAgain = "Opnieuw proberen";
            public static string Result = "Resultaat";
        }

        /// <summary>
        /// Tab captions; the values differ from the field names, for example MyProfile shows
        /// 'Paspoort' and MyCard shows 'QR-code'.
        /// </summary>
        public static class TabCaptions
        {
            public static string MyProfile = "Paspoort";
            public static string MyCard = "QR-code";
            public static string Scan = "Scan";
            public static string More = "Meer";
            public static string Settings = "Instellingen";
        }

        public class InfoMessages
        {
            public InfoMessages()
            {
            }

            // Rating
            public static string AppRatingSectionTitle = "Hoe bevalt de app?";

            // Passport
            public static string AllowNotificationsTitle = "Sta berichtgeving toe";
            /// <summary>
            /// Shown under AllowNotificationsTitle; the badge title and body below follow the same
            /// title-plus-body pattern.
            /// </summary>
            public static string AllowNotificationsBody = "U heeft geen toestemming gegeven om notificaties te ontvangen. Geef de Ixnezo app toegang om notificaties te sturen om deze functie te gebruiken.";

            public static string AllowAppBadgeTitle = "Sta badge-appsymbool toe";
            public static string AllowAppBadgeBody = "U heeft geen toestemming gegeven om badges te weergeven. Geef de Ixnezo app toegang om badges te weergeven om deze functie te gebruiken.";

            // Card
            public static string VerificationMailSent = "Wij hebben een verificatie-mail gestuurd naar [EmailAddress]. In deze mail kunt u de koppeling bevestigen.";

            // Confirm
            public static string AreYouSure = "Weet u het zeker?";

            // Settings
            public static string DetachPassFromDevice = "Als u doorgaat zal uw pas worden ontkoppeld van dit apparaat.";
            /// <summary>
            /// Body text for the profile deletion warning, alongside DetachPassFromDevice for
            /// unlinking the pass.
            /// </summary>
            public static string DeleteProfileBody = "Let op! Als u doorgaat zal uw profiel worden verwijderd!";
            public static string FeedbackThanks = "Bedankt voor de feedback!";

            // Scanner
            public static string WelcomeTitle = "Scan de QR-code\nHoud deze goed in beeld";
            public static string WelcomeMessage = "";

            // General browser
            public static string BrowserRefreshingText = "Aan het verversen...";
            public static string SwipeToRefreshMessage = "Sleep naar beneden om opnieuw te laden";
            public static string AppInfoCaption = "Info";

            // Verification
            public static string VerificationSucceeded = "Verificatie gelukt. Even geduld aub.";
            /// <summary>
            /// Distinct from ErrorMessages.VerificationFailed; this variant says the user is sent
            /// back automatically and pairs with VerificationSucceeded above it.
            /// </summary>
            public static string VerificationFailed = "Verificatie mislukt. U wordt automatisch teruggestuurd.";

        }

        /// <summary>
        /// These values are identifiers, not display text, and cannot always be derived from the
        /// field name: MainStoryboard's value is just 'Main'.
        /// </summary>
        public class StoryboardNames
        {
            public StoryboardNames()
            {
            }

            public static string IntroScreenStoryboard = "IntroScreenStoryboard";
            public static string GeneralBrowserStoryboard = "GeneralBrowserStoryboard";
            public static string GeneralScanStoryboard = "GeneralScanStoryboard";
            public static string MainStoryboard = "Main";
            public static string EventMainScreenStoryboard = "EventMainScreenStoryboard";
            public static string ConfirmDetachStoryboard = "ConfirmDetach";
            public static string ConnectorStoryboard = "ConnectorStoryboard";
            public static string VerifyConfirm = "VerificationConfirmation";



        }

        /// <summary>
        /// Screen identifiers; GeneralScanController holds 'GeneralScanViewController' and
        /// VerifyConfirm holds 'VerifyConfirmController', which differs from
        /// StoryboardNames.VerifyConfirm's 'VerificationConfirmation' despite the shared field
        /// name.
        /// </summary>
        public class ViewControllerNames
        {
            public ViewControllerNames()
            {
            }

            public static string IntroScreenController = "IntroScreenController";
            public static string GeneralBrowserViewController = "GeneralBrowserViewController";
            public static string VerificationController = "VerificationController";
            public static string EventScanController = "EventScanController";
            public static string GeneralScanController = "GeneralScanViewController";
            public static string DetachViewController = "DetachViewController";
            public static string ConnectorViewController = "ConnectorViewController";
            public static string VerifyConfirm = "VerifyConfirmController";


        }

        public class SettingTitles
        {
            public SettingTitles()
            {
            }

            public static string MyEventsTitle = "Mijn evenementen";
            public static string MyWorkRelationsTitle = "Mijn werkrelaties";
            public static string PrivacyStatementTitle = "Privacy-statement";
        }

        /// <summary>
        /// Describes a sectioned settings list: SectionTitles gives one title per section index and
        /// RowTexts lists rows tagged with the index of their section.
        /// </summary>
        public class SettingLists
        {
            /// <summary>
            /// Section indexes shared by both lists, starting at 0 and matching the order of the
            /// entries in SectionTitles.
            /// </summary>
            private const int Personal_Settings_Index = 0;
            private const int General_Settings_Index = 1;
            private const int Different_Settings_Index = 2;

            // Feedback
            private const int Feedback_Section_Index = 3;

            /// <summary>
            /// A list of pairs rather than a dictionary, so a title is found by its key; keys 0, 1
            /// and 2 each appear once and in order, so here position and key coincide.
            /// </summary>
            public static List<KeyValuePair<int, string>> SectionTitles = new List<KeyValuePair<int, string>>() {
                // Personal
                new KeyValuePair<int, string>(Personal_Settings_Index, "Persoonlijke zaken"),

                // General
                new KeyValuePair<int, string>(General_Settings_Index, "Instellingen"),

                // Different
                new KeyValuePair<int, string>(Different_Settings_Index, "Overig")
            };


            /// <summary>
            /// Keys repeat, so a section's rows are the entries whose key matches it, in list
            /// order: key 1 yields 'Notificaties ontvangen' then 'App badges tonen', giving that
            /// section two rows, key 0 gives one and key 2 gives two.
            /// </summary>
            public static List<KeyValuePair<int, string>> RowTexts = new List<KeyValuePair<int, string>>() {
                // Personal settings
                new KeyValuePair<int, string>(Personal_Settings_Index, "Paspoort ontkoppelen"),

                // General settings
                new KeyValuePair<int, string>(General_Settings_Index, "Notificaties ontvangen"),
                new KeyValuePair<int, string>(General_Settings_Index, "App badges tonen"),

                // Different settings
                new KeyValuePair<int, string>(Different_Settings_Index, "Privacy statement bekijken"),
                new KeyValuePair<int, string>(Different_Settings_Index, "Vergeet mij")
            };
        }

        public class ScannerText
        {
            public ScannerText()
            {
            }

            /// <summary>
            /// The \n splits the prompt over two lines; the text equals InfoMessages.WelcomeTitle,
            /// but the two are separate fields, so a change to one does not reach the other.
            /// </summary>
            public static string DefaultTopText = "Scan de QR-code\nHoud deze goed in beeld";
            public static string DefaultBottomText = "";
        }

        public class Permissions
        {
            public Permissions()
            {
            }

            public static string CameraPermissionAlertTitle = "Cameratoegang";
            public static string CameraPermissionAlertBody = "Om QR-codes te kunnen scannen is toegang tot uw camera nodig. Ga naar instellingen om de Ixnezo app toegang te geven tot uw camera.";
        }

        /// <summary>
        /// Web addresses plus JavaScript held as strings; each script is a self-invoking function
        /// whose return value is the result handed back to the caller that evaluates it.
        /// </summary>
        public class URLs
        {
            public URLs()
            {
            }

            public static string PrivacyStatementURL = "https://portal.example/app/Privacy.html";
            public static string AppInfoURL = "https://portal.example/app/AppInfo.html";
            /// <summary>
            /// Returns 'RELOAD' when the page text begins with 'Error: No Session', whose 17
            /// characters match substring(0, 17), or when the HTML contains the SysLogonHTML
            /// comment marker; otherwise returns 'NONE'. Changing that message text means changing
            /// the 17 as well.
            /// </summary>
            public static string AnalyseLoginScreenJavaScriptExpression = "(function() {var lBody=document.getElementsByTagName('html')[0]; return (lBody.innerText.substring(0, 17)=='Error: No Session' || lBody.innerHTML.indexOf('<!--SysLogonHTML-->') >= 0 ? 'RELOAD' : 'NONE'); })();";
            /// <summary>
            /// Returns the text between the action marker and the next "--&gt;", or an empty string
            /// when no marker exists; 20 is the marker's length, so changing the marker means
            /// changing that offset too.
            /// </summary>
            public static string StandAloneBrowserGetAppActionExpression = "(function() {var lResult=''; var lHTML=document.getElementsByTagName('html')[0].innerHTML; var lPosition=lHTML.indexOf('<!--IxnezoAppAction:');if(lPosition>=0){lResult=lHTML.substring(lPosition+20,lHTML.indexOf('-->',lPosition))} ; return lResult;})();";
        }

        /// <summary>
        /// Captions for the file picker and the in-app browser; Browser_BackButtonCaption includes
        /// its own '&lt;' arrow as part of the text.
        /// </summary>
        public class SystemStrings
        {
            public SystemStrings()
            {
            }

            public static string FileChooser_SelectFileOrTakePicture = "Kies of maak een foto";
            public static string FileChooser_SelectFile = "Kies een bestand";
            public static string FileChooser_Caption = "Bestandskeuze";
            public static string Browser_BackButtonCaption = "< Terug";

            /// <summary>
            /// Titles for browser screens that show a scanned card and event details.
            /// </summary>
            public static string BrowserCaption_ScannedCard = "Gescande pas";
            public static string BrowserCaption_EventDetails = "Details evenement";


        }

        /// <summary>
        /// Title and question for a prompt asking whether to close the current screen.
        /// </summary>
        public class CloseBrowserDialog
        {
            public CloseBrowserDialog()
            {
            }

            public static string Title = "Sluit scherm";
            public static string Question = "Weet u zeker dat u dit scherm wilt sluiten?";
        }
    }
}
