// Stand-in for the app's organisation server (PolarServer.asp): an HTTP listener on loopback that
// keeps real state per device and computes every reply from the request and that state: the server
// lookup, the ScannerDevice actions, the app's log, the card pages and the verification mail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PolarServer
{
    public class Data
    {
        public class ServerEntry { public int id { get; set; } public string key { get; set; } }
        public class Card { public string number { get; set; } public int server { get; set; } public string name { get; set; } public string email { get; set; } public List<string> events { get; set; } = new List<string>(); }
        public class Event
        {
            public string id { get; set; } public string code { get; set; } public string name { get; set; } public string description { get; set; }
            public string start { get; set; } public string end { get; set; } public string lastChange { get; set; }
            public string checkedInMsg { get; set; } public string checkedOutMsg { get; set; } public string infoUrl { get; set; }
        }
        public List<ServerEntry> servers { get; set; } = new List<ServerEntry>();
        public List<Card> cards { get; set; } = new List<Card>();
        public List<Event> events { get; set; } = new List<Event>();
    }

    public enum LinkState { Pending, Accepted, Denied }

    /// <summary>What the server keeps for one device ID.</summary>
    public class DeviceState
    {
        public string Mode = "Uninitialised", Card, EventId, ReturnMode, PushId, NotificationSetting, AppBadgeSetting;
        public List<int> FeedbackScores = new List<int>();
        public string LinkCard;
        public LinkState? Link;
        public bool ModeChanged;
        public Dictionary<string, HashSet<string>> CheckedIn = new Dictionary<string, HashSet<string>>();

        internal void SetMode(string pMode)
        {
            ModeChanged |= Mode != pMode;
            Mode = pMode;
        }
    }

    public class Server
    {
        public const string SERVER_LOOKUP_KEY = "<SERVER_LOOKUP_KEY>";
        public const string SERVER_ADDRESS_CHECK_KEY = "<SERVER_ADDRESS_CHECK_KEY>";
        public const string WEB_SERVICE_KEY = "<WEB_SERVICE_KEY>";

        readonly HttpListener mListener = new HttpListener();
        readonly RSA mKey = RSA.Create();
        readonly object mLock = new object();
        readonly List<string> mLines = new List<string>();

        public Data Data { get; }
        public string BaseUrl { get; }
        public Dictionary<string, DeviceState> Devices { get; } = new Dictionary<string, DeviceState>();
        public string PublicModulus => Convert.ToBase64String(mKey.ExportParameters(false).Modulus);
        public string PublicExponent => Convert.ToBase64String(mKey.ExportParameters(false).Exponent);

        public Server(string pUrl, string pDataFile, string pKeyFile)
        {
            BaseUrl = pUrl.TrimEnd('/');
            Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(pDataFile));
            mKey.ImportFromPem(File.ReadAllText(pKeyFile));
            mListener.Prefixes.Add(BaseUrl + "/");
        }

        public void Start()
        {
            mListener.Start();
            Print("PolarServer stand-in listening on " + BaseUrl);
            foreach (var lCard in Data.cards)
            {
                Print("Card of " + lCard.name + ": " + CardCode(lCard));
            }
            foreach (var lEvent in Data.events)
            {
                Print("Event " + lEvent.name + ": :IXNEZO:" + Data.servers[0].id + ":" + lEvent.code);
            }
            Task.Run(Listen);
        }

        public void Stop() => mListener.Close();

        // ** State for tests ** //

        public List<string> Lines { get { lock (mLines) return mLines.ToList(); } }

        public void Print(string pLine)
        {
            lock (mLines) mLines.Add(pLine);
            Console.WriteLine(pLine);
        }

        public void Reset()
        {
            lock (mLock) Devices.Clear();
            lock (mLines) mLines.Clear();
        }

        public DeviceState Device(string pDeviceId)
        {
            lock (mLock)
            {
                if (!Devices.TryGetValue(pDeviceId, out var lState))
                {
                    Devices[pDeviceId] = lState = new DeviceState();
                }
                return lState;
            }
        }

        /// <summary>The code that the holder's card shows: the number encoded as the app decodes it.</summary>
        public static string CardCode(Data.Card pCard) =>
            "https://validatie.ixnezo.com/?c=" + new string(pCard.number.Select(c => (char)(c ^ 113)).ToArray()) + "&s=" + pCard.server;

        public static string Hmac(string pKey, string pText) =>
            Convert.ToHexString(new HMACSHA256(Encoding.ASCII.GetBytes(pKey)).ComputeHash(Encoding.ASCII.GetBytes(pText))).ToLowerInvariant();

        // ** HTTP ** //

        async Task Listen()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext lContext;
                try
                {
                    lContext = await mListener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(lContext));
            }
        }

        static string Aes(byte[] pKey, string pText, bool pEncrypt)
        {
            using var lAes = System.Security.Cryptography.Aes.Create();
            lAes.Key = pKey;
            lAes.IV = pKey;
            if (pEncrypt)
            {
                var lBytes = Encoding.UTF8.GetBytes(pText);
                return Convert.ToBase64String(lAes.CreateEncryptor().TransformFinalBlock(lBytes, 0, lBytes.Length));
            }
            var lCipher = Convert.FromBase64String(pText);
            return Encoding.UTF8.GetString(lAes.CreateDecryptor().TransformFinalBlock(lCipher, 0, lCipher.Length));
        }

        void Handle(HttpListenerContext pContext)
        {
            var lRequest = pContext.Request;
            var lQuery = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string lName in lRequest.QueryString.AllKeys.Where(k => k != null))
            {
                lQuery[lName] = lRequest.QueryString[lName];
            }
            byte[] lSessionKey = null;
            string lReply, lType = "text/xml";
            int lStatus = 200;
            try
            {
                if (lQuery.TryGetValue("EncryptionKey", out var lEncryptedKey))
                {
                    lSessionKey = mKey.Decrypt(Convert.FromBase64String(lEncryptedKey), RSAEncryptionPadding.Pkcs1);
                    foreach (var lPart in Aes(lSessionKey, lQuery["Parameters"], false).Split('&').Where(p => p.Contains('=')))
                    {
                        lQuery[lPart.Substring(0, lPart.IndexOf('='))] = lPart.Substring(lPart.IndexOf('=') + 1);
                    }
                }
                var lPath = lRequest.Url.AbsolutePath.ToLowerInvariant();
                lQuery.TryGetValue("Script", out var lScript);
                Print("Request: " + lPath + " " + lScript + (lQuery.TryGetValue("Action", out var lAction) ? " " + lAction : "") +
                      (lQuery.TryGetValue("DeviceID", out var lDevice) ? " device " + lDevice.Substring(0, Math.Min(8, lDevice.Length)) : "") + (lSessionKey != null ? " (encrypted)" : ""));
                if (lPath == "/polarserver.asp")
                {
                    switch (lScript)
                    {
                        case "GetServerBaseURL": lReply = ServerBaseUrl(lQuery); break;
                        case "ScannerDevice": lReply = ScannerDevice(lQuery); break;
                        case "AppLoggerFlag": lReply = "<ScannerDevice><Result><DebugFlag>1</DebugFlag></Result></ScannerDevice>"; break;
                        case "AppLogger":
                            Print("App log " + lDevice?.Substring(0, Math.Min(8, lDevice.Length)) + ": " + lQuery.GetValueOrDefault("ErrorMessage"));
                            lReply = "<ScannerDevice><Result>Success</Result></ScannerDevice>";
                            break;
                        default: lReply = Page(lScript, lQuery); lType = "text/html"; break;
                    }
                }
                else
                {
                    lType = "text/html";
                    switch (lPath)
                    {
                        case "/verify": lReply = Verify(lQuery); break;
                        case "/close": lReply = Html("Gesloten", "<!--IxnezoAppAction:CLOSEFORM-->Dit scherm wordt gesloten."); break;
                        case "/info": lReply = Info(lQuery); break;
                        default: lStatus = 404; lReply = Html("Niet gevonden", "Pagina niet gevonden"); break;
                    }
                }
            }
            catch (Exception e)
            {
                Print("Request failed: " + e.Message);
                lStatus = 400;
                lReply = "<Error>" + WebUtility.HtmlEncode(e.Message) + "</Error>";
            }
            if (lSessionKey != null)
            {
                lReply = Aes(lSessionKey, lReply, true);
            }
            var lBytes = Encoding.UTF8.GetBytes(lReply);
            pContext.Response.StatusCode = lStatus;
            pContext.Response.ContentType = lType + "; charset=utf-8";
            pContext.Response.OutputStream.Write(lBytes, 0, lBytes.Length);
            pContext.Response.Close();
        }

        // ** Scripts ** //

        string ServerBaseUrl(Dictionary<string, string> pQuery)
        {
            var lId = int.Parse(pQuery["ServerID"]);
            var lServer = Data.servers.FirstOrDefault(s => s.id == lId);
            if (lServer == null || pQuery.GetValueOrDefault("S") != Hmac(SERVER_LOOKUP_KEY, "PolarServer" + lId + "><**" + (lId * 2)))
            {
                return "<Result/>";
            }
            var lAdress = BaseUrl + ";" + lServer.key + ";" + PublicModulus + ";" + PublicExponent;
            return new XElement("Result", new XElement("Adress", lAdress), new XElement("Key", Hmac(SERVER_ADDRESS_CHECK_KEY, lAdress))).ToString(SaveOptions.DisableFormatting);
        }

        XElement EventNode(Data.Event pEvent) => new XElement("Event",
            new XElement("EventID", pEvent.id), new XElement("StartDate", pEvent.start), new XElement("EndDate", pEvent.end),
            new XElement("LastChange", pEvent.lastChange), new XElement("EventName", pEvent.name), new XElement("Description", pEvent.description),
            new XElement("CheckedInMsg", pEvent.checkedInMsg), new XElement("CheckedOutMsg", pEvent.checkedOutMsg),
            new XElement("InfoButtonURL", pEvent.infoUrl.StartsWith("/") ? BaseUrl + pEvent.infoUrl : pEvent.infoUrl));

        static XElement Action(string pName, params object[] pContent) => new XElement("Action", new XElement("Name", pName), pContent);

        string ScannerDevice(Dictionary<string, string> pQuery)
        {
            var lAction = pQuery.GetValueOrDefault("Action") ?? "";
            var lDeviceId = pQuery.GetValueOrDefault("DeviceID") ?? "";
            if (pQuery.GetValueOrDefault("Hash") != Hmac(WEB_SERVICE_KEY, lDeviceId + "/" + lAction))
            {
                return "<ScannerDevice><ReturnCode>501</ReturnCode></ScannerDevice>";
            }
            object lResult;
            lock (mLock)
            {
                var lDevice = Device(lDeviceId);
                switch (lAction)
                {
                    case "CheckDeviceRegistered":
                        if (pQuery.TryGetValue("PushNotificationID", out var lPush)) lDevice.PushId = lPush;
                        lDevice.ModeChanged = false;
                        var lEvent = Data.events.FirstOrDefault(e => e.id == lDevice.EventId);
                        lResult = new object[]
                        {
                            new XElement("DeviceMode", lDevice.Mode),
                            lDevice.Mode == "Personal" ? new XElement("Card", new XElement("Number", lDevice.Card)) : null,
                            lDevice.Mode.StartsWith("Event") && lEvent != null ? EventNode(lEvent) : null,
                            new XElement("DebugFlag", 1)
                        };
                        break;
                    case "UpdateNotificationSettings":
                        if (pQuery.TryGetValue("NotificationSetting", out var lNotification)) lDevice.NotificationSetting = lNotification;
                        if (pQuery.TryGetValue("AppBadgeSetting", out var lBadge)) lDevice.AppBadgeSetting = lBadge;
                        lResult = "Success";
                        break;
                    case "RenewNotificationID":
                        lDevice.PushId = pQuery["PushNotificationID"];
                        lResult = "Success";
                        break;
                    case "SendFeedback":
                        lDevice.FeedbackScores.Add(int.Parse(pQuery["FeedbackScore"]));
                        lResult = "Success";
                        break;
                    case "DisconnectCard":
                        if (lDevice.Mode == "Personal")
                        {
                            lDevice.SetMode("Uninitialised");
                            lDevice.Card = null;
                            lResult = "Success";
                        }
                        else
                        {
                            lResult = "NotConnected";
                        }
                        break;
                    case "ConnectCard":
                        var lKnown = Data.cards.FirstOrDefault(c => c.number == pQuery.GetValueOrDefault("CardNumber"));
                        if (lKnown != null)
                        {
                            lDevice.SetMode("Personal");
                            lDevice.Card = lKnown.number;
                        }
                        lResult = new XElement("Message", lKnown != null ? "Pas van " + lKnown.name + " is gekoppeld" : "Deze pas is onbekend");
                        break;
                    case "CheckVerificationStatus":
                        lResult = lDevice.Link?.ToString() ?? "";
                        break;
                    case "CardScanned":
                    case "ConnectCard_V2":
                        lResult = CardScanned(lDeviceId, lDevice, lAction, pQuery.GetValueOrDefault("CardNumber") ?? "");
                        break;
                    default:
                        lResult = new object[] { new XElement("Error", "UnknownAction"), new XElement("ErrorMessage", "Onbekende actie " + lAction) };
                        break;
                }
            }
            return new XElement("ScannerDevice", new XElement("Result", lResult)).ToString(SaveOptions.DisableFormatting);
        }

        object CardScanned(string pDeviceId, DeviceState pDevice, string pAction, string pCode)
        {
            var lCode = pCode.StartsWith(":IXNEZO:") ? pCode.Substring(8) : pCode;
            var lCard = Data.cards.FirstOrDefault(c => c.number == lCode);
            var lEvent = Data.events.FirstOrDefault(e => e.code == lCode && pCode.StartsWith(":IXNEZO:"));
            var lInEvent = pDevice.Mode.StartsWith("Event");
            if (pCode == ":IXNEZO:NOTIFICATION")
            {
                return pDevice.ModeChanged ? Action("Restart") : new XElement("Message", "Er zijn geen nieuwe berichten");
            }
            if (pCode == ":IXNEZO:EXIT" && lInEvent)
            {
                pDevice.SetMode(pDevice.ReturnMode ?? "Uninitialised");
                pDevice.EventId = null;
                return Action("Exit");
            }
            if (lEvent != null)
            {
                if (!lInEvent)
                {
                    pDevice.ReturnMode = pDevice.Mode;
                }
                pDevice.SetMode(pDevice.ReturnMode == "Personal" ? "Event_Temporary" : "Event");
                pDevice.EventId = lEvent.id;
                return new object[] { Action("GoToEvent"), EventNode(lEvent) };
            }
            if (lCard == null)
            {
                return new object[] { new XElement("Error", "UnknownCode"), new XElement("ErrorMessage", "Deze code is onbekend") };
            }
            if (pAction == "ConnectCard_V2")
            {
                pDevice.LinkCard = lCard.number;
                if (string.IsNullOrEmpty(lCard.email))
                {
                    pDevice.Link = LinkState.Accepted;
                    pDevice.SetMode("Personal");
                    pDevice.Card = lCard.number;
                    return new object[] { Action("GoToConnector"), new XElement("Message", "Uw pas wordt gekoppeld, een ogenblik geduld."), new XElement("EmailValidationSkipped", 1) };
                }
                pDevice.Link = LinkState.Pending;
                var lVerify = BaseUrl + "/Verify?DeviceID=" + pDeviceId + "&Answer=";
                Print("Mail to " + lCard.email + ": bevestig de koppeling met " + lVerify + "Accepted of weiger met " + lVerify + "Denied");
                return new object[]
                {
                    Action("GoToConnector"),
                    new XElement("Message", "Wij hebben een verificatie-mail gestuurd naar " + lCard.email + ". In deze mail kunt u de koppeling bevestigen."),
                    new XElement("Label", "E-mail verifiëren")
                };
            }
            if (lInEvent)
            {
                var lCurrent = Data.events.First(e => e.id == pDevice.EventId);
                if (!lCard.events.Contains(lCurrent.id))
                {
                    return new object[] { new XElement("Error", "PersonNotAuthorised"), new XElement("ErrorMessage", lCard.name + " heeft geen toegang tot " + lCurrent.name) };
                }
                if (!pDevice.CheckedIn.TryGetValue(lCurrent.id, out var lPresent))
                {
                    pDevice.CheckedIn[lCurrent.id] = lPresent = new HashSet<string>();
                }
                if (lPresent.Remove(lCard.number))
                {
                    return new object[] { Action("CheckedOut"), new XElement("Message", lCurrent.checkedOutMsg) };
                }
                lPresent.Add(lCard.number);
                return new object[] { new XElement("Message", lCurrent.checkedInMsg), new XElement("Duration", new XElement("Ms", 3000)), new XElement("Color", "#2E7D32") };
            }
            return Action("GoToURL", new XElement("CardNumber", lCard.number));
        }

        // ** Pages ** //

        static string Html(string pTitle, string pBody, string pScript = "") =>
            "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(pTitle) + "</title>" +
            (pScript != "" ? "<script>" + pScript + "</script>" : "") + "</head><body>" + pBody + "</body></html>";

        static string LogonPage() => Html("Inloggen", "<!--SysLogonHTML--><p>Uw sessie is verlopen. Log opnieuw in.</p>");

        string Page(string pScript, Dictionary<string, string> pQuery)
        {
            var lCard = Data.cards.FirstOrDefault(c => c.number == pQuery.GetValueOrDefault("G"));
            if (lCard == null || (pScript != "vCard" && pScript != "PassportSettings"))
            {
                return LogonPage();
            }
            if (pScript == "PassportSettings")
            {
                return Html("Instellingen", "<p>Instellingen van de pas van " + WebUtility.HtmlEncode(lCard.name) + "</p>");
            }
            if (pQuery.GetValueOrDefault("type") == "Digicard")
            {
                return Html("Digitale pas", "<p>Digitale pas van " + WebUtility.HtmlEncode(lCard.name) + "</p><p id=\"code\">" + WebUtility.HtmlEncode(CardCode(lCard)) + "</p>");
            }
            bool lOwnDevice;
            lock (mLock)
            {
                lOwnDevice = pQuery.TryGetValue("DeviceID", out var lDeviceId) && Devices.TryGetValue(lDeviceId, out var lDevice) && lDevice.Card == lCard.number;
            }
            var lMain = "<p>Paspoort van " + WebUtility.HtmlEncode(lCard.name) + "</p>";
            var lSettings = "<a id=\"appBackButton\" href=\"#\">Terug</a><p>Paspoortinstellingen van " + WebUtility.HtmlEncode(lCard.name) + "</p>";
            var lScript =
                "var mSettings = false;" +
                "function GetBreadcrumbs() { return mSettings ? 'PassportSettings' : 'Organisation;Paspoort'; }" +
                "function ShowSettings(pShow) { mSettings = pShow; var lPart = document.getElementById('part'); lPart.innerHTML = pShow ? " + JsonSerializer.Serialize(lSettings) + " : " + JsonSerializer.Serialize(lMain) + ";" +
                "  if (pShow) { document.getElementById('appBackButton').addEventListener('click', function() { ShowSettings(false); }); } }" +
                "function GetParent() { return { DoAction: function(pAction, pScript) { if (pAction != 'RunScript') return;" +
                "  if (pScript.indexOf('InteractivePassport_UserAction;PassportSettings') == 0) ShowSettings(true);" +
                "  else if (pScript.indexOf('InteractivePassport_ClosePassportSettings;') == 0) ShowSettings(false); } }; }";
            var lBody = "<div id=\"part\">" + lMain + "</div>";
            if (!lOwnDevice)
            {
                lBody += "<!--IxnezoAppAction:CONFIRMCLOSE--><a id=\"close\" href=\"" + BaseUrl + "/Close\">Sluiten</a>";
            }
            return Html(lCard.name, lBody, lScript);
        }

        string Verify(Dictionary<string, string> pQuery)
        {
            lock (mLock)
            {
                var lDevice = Devices.GetValueOrDefault(pQuery.GetValueOrDefault("DeviceID") ?? "");
                if (lDevice?.Link != LinkState.Pending)
                {
                    return Html("Verificatie", "<p>Deze koppeling is niet (meer) geldig.</p>");
                }
                lDevice.Link = pQuery.GetValueOrDefault("Answer") == "Accepted" ? LinkState.Accepted : LinkState.Denied;
                if (lDevice.Link == LinkState.Accepted)
                {
                    lDevice.SetMode("Personal");
                    lDevice.Card = lDevice.LinkCard;
                }
                Print("Link " + lDevice.Link + " for card " + lDevice.LinkCard);
                return Html("Verificatie", lDevice.Link == LinkState.Accepted ? "<p>Uw pas is gekoppeld.</p>" : "<p>De koppeling is geweigerd.</p>");
            }
        }

        string Info(Dictionary<string, string> pQuery)
        {
            var lEvent = Data.events.FirstOrDefault(e => e.id == pQuery.GetValueOrDefault("Event"));
            return lEvent == null ? Html("Niet gevonden", "Onbekend evenement") : Html(lEvent.name, "<p>" + WebUtility.HtmlEncode(lEvent.description) + "</p>");
        }
    }
}
