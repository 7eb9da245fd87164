/*
 * Talks to a remote server through HTTP GET requests that carry an action, the device ID, a server
 * ID and an HMAC hash, encrypted when the server address asks for it, and parses the XML replies.
 * RetrieveServerAdressForID sets the shared mServerAddress, either from its cache or by asking the
 * default server and checking the returned address against a key. ExecuteWebServiceRequest then
 * needs that address to build a request, while ExecuteWebServiceRequest_Core sends it and turns
 * any failure into a canned error document instead of throwing. The public calls map XML nodes
 * onto result objects. CardScanned can hold an event that ReceivedEventData later hands out once.
 * Logging runs fire-and-forget through LogMessageOnServer and is gated by static debug flags.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Xamarin.Forms;
using System.Threading;
using Ixnezo.Interfaces.DependencyService;
using System.Xml;
using System.Globalization;
using System.IO;
using Ixnezo.Droid.logic;
using System.Threading.Tasks;

namespace Ixnezo
{
    /// <summary>
    /// Result of CheckDeviceRegistered. It holds the parsed device mode, an event in the Event
    /// modes, a profile URL in Personal mode, and the server's error text and type. ProfileURL
    /// starts as "" so that the fallback checks compare against empty rather than null.
    /// </summary>
    public class CheckDeviceRegisteredResult
    {
        public DeviceRegisteredType DeviceMode;
        public Models.Event EventObject;
        public string errorMessage;
        public string errorType;
		public string ProfileURL = "";
	}

	/// <summary>
	/// Outcome of CardScanned. The string fields start empty because CardScanned tests them against
	/// "". Label keeps its default text unless the response has a non-empty Label node. SoundType
	/// starts at Error, and only the early-return error paths leave it there.
	/// </summary>
	public class CardScannedResult
	{
		public string ReceivedType = "", Action = "", Error = "", EventURL = "", URL = "", Message = "", Label = "E-mail verifiëren", Color = "";
        public int Duration;
        public bool EmailValidationSkipped;
        public SoundType SoundType = SoundType.Error;
	}

	public class WebService
    {
        /// <summary>
        /// The server the request methods talk to. RetrieveServerAdressForID and CardScanned set
        /// it, and a lookup clears it while it runs. When it is null, ExecuteWebServiceRequest
        /// returns a null document, and LogMessageOnServer uses the default server.
        /// </summary>
        private ServerAddress mServerAddress;
        /// <summary>
        /// Event parsed from a GoToEvent scan, held until ReceivedEventData returns it and clears
        /// it.
        /// </summary>
        private Ixnezo.Models.Event ReceivedEvent;
        private static WebService instance = null;

        public ServerAddress LastUsedServerAddress()
        {
            return mServerAddress;
        }

        /// <summary>
        /// Verified server addresses keyed by server ID. RetrieveServerAdressForID adds an entry
        /// only after a cache miss, so repeat lookups of the same ID skip the network.
        /// </summary>
        private List<KeyValuePair<int, ServerAddress>> mKnownServerAddresses = new List<KeyValuePair<int, ServerAddress>>();
        /// <summary>
        /// HMAC key that signs deviceID + "/" + action in the Hash parameter of every request built
        /// by ExecuteWebServiceRequest.
        /// </summary>
        public string WebServiceKey = "<WEB_SERVICE_KEY>";
		public WebService()
        {
		}
        //Singleton class
        public static WebService Instance
        {
            // Creates the shared instance on first access and returns that same object afterwards.
            get
            {
                if (instance == null)
                    instance = new WebService();
                return instance;
            }
        }
        /// <summary>
        /// Resolves the server first, then sends the CheckDeviceRegistered action and maps the
        /// DeviceMode node onto a result. It returns null when no document comes back, when the
        /// mode is not recognised, or when an exception is caught and logged. Unless
        /// DoNotUpdateNotificationSettings is set, it also pushes the notification and badge flags
        /// as "1"/"0" before parsing the reply.
        /// </summary>
        public async System.Threading.Tasks.Task<CheckDeviceRegisteredResult> CheckDeviceRegistered(string pDeviceID, string OSInfo, string Platform, string DeviceInfo, bool NotificationsEnabled, bool AppBadgeEnabled, string NotificationID = null, Models.Event CurrentEvent = null, bool DoNotUpdateNotificationSettings = false)
        {
		  LogMessageOnServer("WebService:CheckDeviceRegistered:OSInfo=" + OSInfo + "&Platform=" + Platform + "&DeviceInfo=" + DeviceInfo + "&CurrentEvent=" + CurrentEvent, pDeviceID);

			// Starts negative so the saved-ID lookups run in order: a negative value from the
			// event-server lookup falls through to the plain saved server ID.
			int lServerID = -1;
			if (lServerID < 0)
			{
				lServerID = Droid.logic.AndroidSystemManager.Instance.RetrieveSavedEventServerID();
			}
			//As we know no event data, get the last used server address.
			if (lServerID < 0)
			{
				lServerID = Droid.logic.AndroidSystemManager.Instance.RetrieveSavedServerID();
			}

			try
            {
                // The returned address is ignored here. What matters is that this call sets
                // mServerAddress, which ExecuteWebServiceRequest below reads. If the lookup fails,
                // mServerAddress stays null and the request yields a null document.
                await RetrieveServerAdressForID(lServerID, pDeviceID);

				LogMessageOnServer("WebService:CheckDeviceRegistered:ServerID=" + lServerID, pDeviceID);

				// Values are joined without URL encoding, so they go as given into either the
				// plain query string or the encrypted parameter block.
				string lAdditionalQuerystring = "&OSInfo=" + OSInfo + "&Platform=" + Platform + "&DeviceInfo=" + DeviceInfo;
                if ((NotificationID != null) && (NotificationID != ""))
                {
					lAdditionalQuerystring += "&PushNotificationID=" + NotificationID;
                }
                if (CurrentEvent != null)
                {
					lAdditionalQuerystring += "&LastDeviceUpdate=" + CurrentEvent.LastChangedDate;
                }
				var lWebServiceResult = await ExecuteWebServiceRequest("CheckDeviceRegistered", lAdditionalQuerystring, pDeviceID, 10000);

                // XMLToString turns a null document into "", so a missing reply logs as an empty
                // string.
                LogMessageOnServer("WebService:CheckDeviceRegistered:" + XMLToString(lWebServiceResult), pDeviceID);

				if (!DoNotUpdateNotificationSettings)
                {
					LogMessageOnServer("WebService:DoNotUpdateNotificationSettings=" + DoNotUpdateNotificationSettings, pDeviceID);

					// Awaited before the reply is parsed. UpdateNotificationSettings catches its
					// own exceptions, and its bool result is ignored here.
					await UpdateNotificationSettings(pDeviceID, NotificationsEnabled ? "1" : "0", AppBadgeEnabled ? "1" : "0");
                }

                // A failed request inside the core method comes back as the canned error document,
                // which carries no DeviceMode node.
                if (lWebServiceResult != null)
                {
                    // Stored statically; when true, LogMessageOnServer posts log lines to this
                    // connected server.
                    mDebugFlagConnectedServer = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/DebugFlag", "0") == "1";
                    CheckDeviceRegisteredResult lResult = new CheckDeviceRegisteredResult();

                    switch (Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/DeviceMode", ""))
                    {
                        case "Uninitialised":
                            lResult.DeviceMode = DeviceRegisteredType.Uninitialised;
                            break;
                        case "Personal":
                            lResult.DeviceMode = DeviceRegisteredType.Personal;
                            if (lResult.ProfileURL == "")
							{
								lResult.ProfileURL = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Card/ProfileURL", "");
								if (lResult.ProfileURL != "")
								{
									lResult.ProfileURL = mServerAddress.Address() + lResult.ProfileURL;
								}
							}
                            // Falls back to building the profile URL from the card number when the
                            // response had no ProfileURL node.
                            if (lResult.ProfileURL == "")
							{
								string lCardNumber = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Card/Number", "");
								if (lCardNumber != "")
								{
									lResult.ProfileURL = Droid.logic.AndroidSystemManager.Instance.CreateCardProfileURLfromGUID(mServerAddress, lCardNumber);
								}
							}
							break;
                        case "Event":
                            lResult.DeviceMode = DeviceRegisteredType.Event;
							// EventFromNode returns null when the Event node is missing, so
							// EventObject can be null even in Event mode.
							lResult.EventObject = EventFromNode(lWebServiceResult.DocumentElement.SelectSingleNode("/ScannerDevice/Result/Event"));
							break;
                        case "Event_Temporary":
                            lResult.DeviceMode = DeviceRegisteredType.Event_Temporary;
                            lResult.EventObject = EventFromNode(lWebServiceResult.DocumentElement.SelectSingleNode("/ScannerDevice/Result/Event"));
							break;
                        // A missing or unknown mode is treated like a failed call: logged, then
                        // null.
                        default:
							LogMessageOnServer("WebService:CheckDeviceRegistered:DeviceMode:NO DEVICE MODE - NULL RETURNED", pDeviceID);
							return null;
                    }
                    lResult.errorMessage = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/ErrorMessage", "");
                    lResult.errorType = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Error", "");
                    return lResult;
                }
                return null;
            }
            catch (Exception _ex)
            {
				LogMessageOnServer("WebService:CheckDeviceRegistered:Exception caught:" + _ex, pDeviceID);
            }
            return null;
        }

		/// <summary>
		/// Serialises a document for logging. doc?.WriteTo skips a null document, which leaves the
		/// writer empty and returns "".
		/// </summary>
		private string XMLToString(XmlDocument doc)
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter tx = new XmlTextWriter(sw);
			doc?.WriteTo(tx);
			return sw.ToString();
		}

		/// <summary>
		/// Collects known child elements by name and ignores others; a repeated element overwrites
		/// the earlier value. Returns null for a null node. Dates are parsed only in the 14-digit
		/// yyyyMMddHHmmss form with the invariant culture.
		/// </summary>
		private Models.Event EventFromNode(XmlNode EventNode)
        {
            if (EventNode != null)
            {
                string lEventID = null, lStartDate = null, lEndDate = null, lEventInfoChanged = null, lDescription = null, lEventName = null, lCIMSG = null, lCOMSG = null, lLogoURL = null, lInfoButtonURL = null;

                foreach (XmlNode _ChildNode in EventNode.ChildNodes)
                {
                    switch (_ChildNode.Name)
                    {
                        case "EventID":
                            lEventID = _ChildNode.InnerText;
                            break;
                        case "StartDate":
                            lStartDate = _ChildNode.InnerText.Replace("-", "/");
                            break;
                        case "EndDate":
                            lEndDate = _ChildNode.InnerText.Replace("-", "/");
                            break;
                        case "LastChange":
                            lEventInfoChanged = _ChildNode.InnerText;
                            break;
                        case "Description":
                            lDescription = _ChildNode.InnerText;
                            break;
                        case "EventName":
                            lEventName = _ChildNode.InnerText;
                            break;
                        case "CheckedInMsg":
                            lCIMSG = _ChildNode.InnerText;
                            break;
                        case "CheckedOutMsg":
                            lCOMSG = _ChildNode.InnerText;
                            break;
                        case "OrganisationLogo":
                            lLogoURL = _ChildNode.InnerText;
                            break;
                        case "InfoButtonURL":
                            lInfoButtonURL = _ChildNode.InnerText;
                            break;
                    }
                }
				byte[] lLogoImgData = null;

				// The OrganisationLogo text is decoded as base64. Malformed text throws
				// FormatException out of this method: CheckDeviceRegistered catches it, while
				// CardScanned lets it reach its caller.
				if (lLogoURL != null)
				{
					lLogoImgData = Convert.FromBase64String(lLogoURL);
				}

				string lDateFormat = "yyyyMMddHHmmss";
                System.DateTime lStartDateTime, lEndDateTime;
                // The TryParseExact results are ignored, so a missing or unparseable date leaves
                // DateTime.MinValue in the event.
                DateTime.TryParseExact(lStartDate, lDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out lStartDateTime);
                DateTime.TryParseExact(lEndDate, lDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out lEndDateTime);

                return new Models.Event(lEventID, lStartDateTime, lEndDateTime, lEventInfoChanged, lEventName, lDescription, lCIMSG, lCOMSG, lInfoButtonURL, lLogoImgData);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns true only when the Result text equals "Success". Exceptions are logged and give
        /// false. Uses a 30 s timeout.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> DisconnectCard(string pDeviceID, string OSInfo, string Platform)
        {
            try
            {
				var lWebServiceResult = await ExecuteWebServiceRequest("DisconnectCard", "&OSInfo=" + OSInfo + "&Platform=" + Platform, pDeviceID, 30000);
				return (Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result", "") == "Success");
            }
            catch (Exception lError)
            {
				LogMessageOnServer("DisconnectCard: Error: " + lError.ToString(), pDeviceID);
                return false;
            }
        }
        /// <summary>
        /// Returns the Message node text, else the whole Result text, else "". Exceptions are
        /// logged and give "". Uses a 3 s timeout.
        /// </summary>
        public async System.Threading.Tasks.Task<string> ConnectCard(string pCardNumber, string pDeviceID, string OSInfo, string Platform)
        {
            try
            {
                var lWebServiceResult = await ExecuteWebServiceRequest("ConnectCard", "&OSInfo=" + OSInfo + "&Platform=" + Platform + "&CardNumber=" + pCardNumber, pDeviceID, 3000);
				return Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Message", Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result", ""));
            }
            catch (Exception lError)
            {
				LogMessageOnServer("ConnectCard: Error: " + lError.ToString(), pDeviceID);
                return "";
            }
        }
        /// <summary>
        /// Runs the full registration check, including the notification settings update, without a
        /// notification ID, and returns only its event (null when there is none).
        /// </summary>
        public async System.Threading.Tasks.Task<Models.Event> GetEventData(string pDeviceID, string OSInfo, string Platform, string DeviceInfo, bool NotificationsEnabled, bool AppBadgeEnabled, Models.Event CurrentEvent = null)
        {
            var lWebServiceResult = await CheckDeviceRegistered(pDeviceID, OSInfo, Platform, DeviceInfo, NotificationsEnabled, AppBadgeEnabled, null, CurrentEvent);
            return (lWebServiceResult == null ? null : lWebServiceResult.EventObject);
        }
        /// <summary>
        /// A null or empty device ID returns true without contacting the server. Otherwise the
        /// failed requests return the canned error document, so false comes only from a null server
        /// address or from an escaping exception.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> NotifyNotificationIDChangedForDevice(string NewNotificationID, string pDeviceID)
        {
            if ((pDeviceID != null) && (pDeviceID != ""))
            {
                try
                {
                    var lWebServiceResult = await ExecuteWebServiceRequest("RenewNotificationID", "&PushNotificationID=" + NewNotificationID, pDeviceID, 1000);
					return (lWebServiceResult != null);
                }
                catch (Exception lError)
                {
                    this.LogMessageOnServer("Notify notification id changed for device: Error: " + lError.ToString(), pDeviceID);
                    return false;
                }
            }
            else { return true; }
        }
        /// <summary>
        /// Same pattern as above with a 30 s timeout; exceptions are swallowed without logging and
        /// give false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SendFeedback(int FeedbackScore, string pDeviceID, string OSInfo, string Platform)
        {
            try
            {
                var lWebServiceResult = await ExecuteWebServiceRequest("SendFeedback", "&OSInfo=" + OSInfo + "&Platform=" + Platform + "&FeedbackScore=" + FeedbackScore.ToString(), pDeviceID, 30000);
                return (lWebServiceResult != null);
            }
            catch (Exception lError)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the request URL for the current server. With encryption on, the action, device
        /// ID, server ID, extra parameters and hash are encrypted into Parameters, with the
        /// encrypted session key alongside; otherwise they go in plain text. Extra parameters gain
        /// a leading "&amp;" if they lack one, so "Foo=1" becomes "&amp;Foo=1" and "" adds nothing.
        /// Hash is HMAC_SHA256(WebServiceKey, e.g. "dev1/ConnectCard").
        /// </summary>
        public Task<XmlDocument> ExecuteWebServiceRequest(string pAction, string pAdditionalQueryString, string pDeviceID, int pTimeoutMs)
        {
			if (mServerAddress == null)
			{
				// Without a resolved server nothing is sent; callers receive a completed task
				// holding null.
				return Task.FromResult<XmlDocument>(null);
			}

			string lUrl;
            if (mServerAddress.Encryption.UseEncryption())
            {
                lUrl = mServerAddress.Address() + "/PolarServer.ASP?Screen=GetBlobScript&Script=ScannerDevice&WebServiceRequest=1" +
                    "&EncryptionKey=" + WebUtility.UrlEncode(mServerAddress.Encryption.SessionKey_Encrypted()) +
                    "&Parameters=" + WebUtility.UrlEncode(mServerAddress.Encryption.Encrypt("&Action=" + pAction + "&DeviceID=" + pDeviceID +
                    "&ServerID=" + mServerAddress.ServerID() +
                    (pAdditionalQueryString == "" ? "" : (Globals.Left(pAdditionalQueryString, 1) == "&" ? "" : "&") + pAdditionalQueryString) +
                    "&Hash=" + Globals.HMAC_SHA256(this.WebServiceKey, pDeviceID + "/" + pAction)));
            }
            else
            {
				lUrl = mServerAddress.Address() + "/PolarServer.ASP?Screen=GetBlobScript&Script=ScannerDevice&WebServiceRequest=1" +
                        "&Action=" + pAction + "&DeviceID=" + pDeviceID +
                        "&ServerID=" + mServerAddress.ServerID() +
                        (pAdditionalQueryString == "" ? "" : (Globals.Left(pAdditionalQueryString, 1) == "&" ? "" : "&") + pAdditionalQueryString) +
                        "&Hash=" + Globals.HMAC_SHA256(this.WebServiceKey, pDeviceID + "/" + pAction);
            }
			return ExecuteWebServiceRequest_Core(lUrl, pDeviceID, pTimeoutMs);
        }

        
		/// <summary>
		/// Appends the UI language, a saved server ID when none is present, and the app version. It
		/// then sends a GET with the given timeout, reads the whole body, decrypts it, and parses
		/// it as XML. Network, timeout, decryption and XML failures all yield the canned error
		/// document instead of an exception or null. Log requests pass pAllowDebugging false, so
		/// their own failures neither mark the server failed nor log again.
		/// </summary>
		public async Task<System.Xml.XmlDocument> ExecuteWebServiceRequest_Core(string pURL, string pDeviceID, int pTimeoutMs = 10000, bool pAllowDebugging = true)
		{
			// Appended before the try, e.g. "&Language=en" from the current UI culture.
			pURL += "&Language=" + System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

			XmlDocument lReturnResult;
			try
			{
				//Add the serverID if not added already
				if (!pURL.Contains("&ServerID"))
				{
					pURL += "&ServerID=" + Droid.logic.AndroidSystemManager.Instance.RetrieveSavedServerID();
				}
				pURL += "&AppVersion=" + GetAppVersion();
				WebRequest lWebRequest = WebRequest.Create(new Uri(pURL));
				lWebRequest.Timeout = pTimeoutMs;
				lWebRequest.Method = "GET";

				WebResponse lWebResponse = await lWebRequest.GetResponseAsync();
				Stream lStream = lWebResponse.GetResponseStream();

				string lResultContent = "";

				using (StreamReader lStreamReader = new StreamReader(lStream))
				{
					lResultContent = await lStreamReader.ReadToEndAsync();
				}
				// Decryption follows the current address's setting. During a lookup mServerAddress
				// is null, so lookup replies go through the static mEncryption instead.
				if (mServerAddress != null)
				{
					if (mServerAddress.Encryption.UseEncryption())
					{
						lResultContent = mServerAddress.Encryption.Decrypt(lResultContent);
					}
				}
				else
				{
					if (mEncryption.UseEncryption())
					{
						lResultContent = mEncryption.Decrypt(lResultContent);
					}
				}
				lReturnResult = new System.Xml.XmlDocument();
				lReturnResult.LoadXml(lResultContent);
			}
            catch (Exception lWebRequestException)
            {
				string lContent = "<ScannerDevice><Result><Message>" + Strings.ErrorMessages.CardScanErrorMessage + "</Message><Duration><Ms>7500</Ms></Duration></Result></ScannerDevice>";
				lReturnResult = new System.Xml.XmlDocument();
				lReturnResult.LoadXml(lContent);

				if (pAllowDebugging)
                {
                    if (mServerAddress != null)
                    {
                        // Marks the server failed, so the next LogMessageOnServer call takes the
                        // default-server branch and resets this flag.
                        mServerAddress.SetWebRequestFailed(true);
                    }
					LogMessageOnServer("REQUEST ERROR \n\n Tried to access URL:" + pURL + "\n\nWebRequest error: " + lWebRequestException.ToString(), pDeviceID);
				}
			}
            return lReturnResult;
		}

        private string GetAppVersion()
        {
            // Uses the platform's IAppVersion implementation registered with the Xamarin.Forms
            // DependencyService.
            return DependencyService.Get<IAppVersion>().GetVersion();
        }
		/// <summary>
		/// Returns the pending event and clears it, so each parsed event is handed out once; null
		/// when none is waiting.
		/// </summary>
		public Models.Event ReceivedEventData()
        {
            var lResult = ReceivedEvent;
            if (lResult != null)
            {
                ReceivedEvent = null;
                return lResult;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Normalises the scanned data, switches server if the data names one, and sends pAction
        /// (or "CardScanned" when empty). The XML reply is then mapped onto a result. There is no
        /// try/catch here, so exceptions from parsing reach the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<CardScannedResult> CardScanned(string CardData, string pDeviceID, string OSInfo, string Platform, string pAction)
        {
            CardScannedResult lCardScannedResult = new CardScannedResult();

			// Turning "?" into "&" lets ReadTag find a link's first query parameter, e.g.
			// "x?CWappAction=abc" becomes "x&CWappAction=abc". The URL-decoded value then replaces
			// the card data.
			CardData = CardData.Replace("?", "&");
			//Workaround for app links:
			string lAppAction = Globals.ReadTag(CardData, "&CWappAction=", "&");
			if (lAppAction != "")
			{
				CardData = System.Net.WebUtility.UrlDecode(lAppAction);
			}

			//Ixnezo NFC taginitialisation codes are in the format IXNEZO:serverID:cardnumber
			if (CardData.Contains(":IXNEZO:") && CardData.IndexOf(':', 8) >= 0)
            {
				//Remove 'IXNEZO:'
				var lTemp = CardData.Remove(0, 8);

				//Find first instance of a ':'
				var index = lTemp.IndexOf(':');
				//Extract value from CardData value before ':'
				string lServerIDFromNFC = lTemp.Substring(0, index);
				//Convert string to value
				int lServerID = 0;
				Int32.TryParse(lServerIDFromNFC, out lServerID);
				// When the lookup fails this stores null, so the request below returns null and
				// the result keeps its defaults, ending with the CheckIn sound.
				mServerAddress = await RetrieveServerAdressForID(lServerID, pDeviceID);

				//Remove serverID and ':' from card-data
				CardData = CardData.Remove(8, index + 1);
			}

			// The card data is not URL-encoded, and Ts uses the current culture's date format in
			// UTC.
			string lAdditionalQuerystring = "&OSInfo=" + OSInfo + "&Platform=" + Platform + "&CardNumber=" + CardData + "&Ts=" + DateTime.UtcNow.ToString();
			var lWebServiceResult = await ExecuteWebServiceRequest(pAction == "" ? "CardScanned" : pAction, lAdditionalQuerystring, pDeviceID, 30000);
			if (lWebServiceResult != null)
			{
				// A 501 return code gives a generic error shown for 5000 ms. Returning here skips
				// the sound mapping, so SoundType stays Error.
				if (Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/ReturnCode", "") == "501")
				{
					lCardScannedResult.ReceivedType = "Error";
					lCardScannedResult.Message = Strings.ErrorMessages.CardScanErrorMessage;
					lCardScannedResult.Duration = 5000;
					return lCardScannedResult;
				}
				else
				{
					lCardScannedResult.Error = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Error", "");
					// A server error returns early as well, so SoundType stays Error and Duration
					// stays 0. ErrorMessage is preferred, falling back to Message.
					if (lCardScannedResult.Error != "")
					{
						lCardScannedResult.ReceivedType = "Error";
						lCardScannedResult.Message = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/ErrorMessage", Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Message", ""));
						return lCardScannedResult;
					}
					else
					{
						// Display time in milliseconds, taken from the Duration/Ms node and
						// truncated to int.
						lCardScannedResult.Duration = (int)Globals.Val(Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Duration/Ms", ""));
						lCardScannedResult.EventURL = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/EventURL", "");
						lCardScannedResult.Action = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Action/Name", "");

						if (lCardScannedResult.Action != "")
						{
							lCardScannedResult.ReceivedType = "Action";
							switch (lCardScannedResult.Action)
							{
								case "GoToEvent":
									// Parked for ReceivedEventData; it replaces any event that has
									// not been collected yet.
									ReceivedEvent = (EventFromNode(lWebServiceResult.DocumentElement.SelectSingleNode("/ScannerDevice/Result/Event")));
									break;
								case "GoToURL":
									// URL is still empty here. A relative Action/URL is prefixed
									// with the server address; otherwise the URL is built from the
									// card number.
									if (lCardScannedResult.URL == "")
									{
										lCardScannedResult.URL = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Action/URL", "");
										if (lCardScannedResult.URL != "")
										{
											lCardScannedResult.URL = mServerAddress.Address() + lCardScannedResult.URL;
										}
									}

									if (lCardScannedResult.URL == "")
									{
										string lCardNumber = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Action/CardNumber", "");
										if (lCardNumber != "")
										{
											lCardScannedResult.URL = Droid.logic.AndroidSystemManager.Instance.CreateCardProfileURLfromGUID(mServerAddress, lCardNumber);
										}

									}
									// Signs the URL only once: a URL that already has "&kx=" is
									// left alone.
									if ((lCardScannedResult.URL != "") && (!lCardScannedResult.URL.Contains("&kx=")))
									{
										string AppID = Droid.logic.AndroidSystemManager.Instance.GetAppIdentifier();

										// Appends DeviceID=AppID and kx, an outer HMAC under a
										// fixed key over an inner HMAC keyed by the G value plus
										// AppID over the server's Key(). For example, "...&G=abc"
										// with AppID "app1" keys the inner HMAC with "abcapp1".
										lCardScannedResult.URL = lCardScannedResult.URL + "&DeviceID=" + AppID + "&kx=" + Globals.HMAC_SHA256("<URL_SIGNING_KEY>", Globals.HMAC_SHA256(Globals.ReadTag(lCardScannedResult.URL, "&G=", "&") + AppID, LastUsedServerAddress().Key()));
									}
									break;

								case "GoToConnector":
									// Saves the current server's ID so that later registration
									// checks fall back to it through RetrieveSavedServerID.
									Droid.logic.AndroidSystemManager.Instance.SaveServerID(Droid.logic.AndroidSystemManager.Instance.GetWebService().LastUsedServerAddress().ServerID());
									break;
							}

						}

						// Overrides the default Label only with non-empty text.
						var lLabel = Globals.GetXMLnodeValue (lWebServiceResult, "/ScannerDevice/Result/Label", "");
						if((lLabel != null) && (lLabel != "")){
							lCardScannedResult.Label = lLabel;
						}

						lCardScannedResult.Message = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Message", "");

						string emailValidationSkiped = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/EmailValidationSkipped", "0");
						if (emailValidationSkiped == "1")
						{
							lCardScannedResult.EmailValidationSkipped = true;
						}

						// "Message" is used only when no Action was set and there is text to show.
						if ((lCardScannedResult.ReceivedType == "") && (lCardScannedResult.Message != ""))
						{
							lCardScannedResult.ReceivedType = "Message";
						}

						// Strips '#', so "#FF0000" becomes "FF0000".
						lCardScannedResult.Color = Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/Color", "").Replace("#", "");
					}
				}
			}

			// "CheckedOut" and "Exit" play the check-out sound and "Error" the error sound.
			// Anything else, including an empty Action, plays check-in.
			switch (lCardScannedResult.Action)
			{
				case "CheckedOut":
				case "Exit":
					lCardScannedResult.SoundType = SoundType.CheckOut;
					break;
				case "Error":
					lCardScannedResult.SoundType = SoundType.Error;
					break;
				default:
					lCardScannedResult.SoundType = SoundType.CheckIn; //Standaard waardes Ixnezo geluiden, 
					break;
			}

			return lCardScannedResult;
		}

		/// <summary>
		/// Set by CheckDeviceRegistered from the connected server's DebugFlag node.
		/// </summary>
		public static bool mDebugFlagConnectedServer = false;
		/// <summary>
		/// Marks the default server's flag as fetched, even when that fetch returned nothing, so it
		/// is asked only once per process.
		/// </summary>
		public static bool mDebugFlagLiveServerInitialised = false;
		public static bool mDebugFlagLiveServer = false;

		/// <summary>
		/// A cache hit sets mServerAddress and returns it. On a miss it asks the default server,
		/// signing with S = HMAC over a fixed prefix + id + "&gt;&lt;**" + id*2 (id 7 gives
		/// "...7&gt;&lt;**14"). The plain request also asks for ReturnPublicKey. The returned
		/// address is accepted and cached only if its Key node matches the HMAC of that address;
		/// otherwise the result is null and mServerAddress stays null.
		/// </summary>
		public async Task<ServerAddress> RetrieveServerAdressForID(int pServerID, string pDeviceID)
        {
            foreach (KeyValuePair<int, ServerAddress> lPair in mKnownServerAddresses)
            {
                if (lPair.Key == pServerID)
                {
                    mServerAddress = lPair.Value;
                    return mServerAddress;
                }
            }

  			string lUrl = "";
			if (mEncryption.UseEncryption())
			{
				lUrl = SystemManager.DEFAULT_SERVER_ADRESS + "/PolarServer.ASP?Screen=GetBlobScript&Script=GetServerBaseURL&WebServiceRequest=1" +
						"&EncryptionKey=" + WebUtility.UrlEncode(mEncryption.SessionKey_Encrypted()) +
						"&Parameters=" + WebUtility.UrlEncode(mEncryption.Encrypt("&ServerID=" + pServerID +
				"&S=" + Globals.HMAC_SHA256("<SERVER_LOOKUP_KEY>", "PolarServer" + pServerID.ToString() + "><**" + (pServerID * 2).ToString())));
			}
			else
			{
                lUrl = SystemManager.DEFAULT_SERVER_ADRESS + "/PolarServer.ASP?Screen=GetBlobScript&Script=GetServerBaseURL&WebServiceRequest=1" +
                        "&ServerID=" + pServerID +
						"&ReturnPublicKey=1" +
						"&S=" + Globals.HMAC_SHA256("<SERVER_LOOKUP_KEY>", "PolarServer" + pServerID.ToString() + "><**" + (pServerID * 2).ToString());
			}

            // While null, the core request decrypts with the static mEncryption, and a failed
            // lookup cannot mark a previously used server as failed.
            mServerAddress = null; //so we don't use the logging address

  			var lWebServiceResult = await ExecuteWebServiceRequest_Core(lUrl, pDeviceID, 60000);
			if (lWebServiceResult != null)
			{
				string lServerAddress = Globals.GetXMLnodeValue(lWebServiceResult, "/Result/Adress", "");
				if (Globals.GetXMLnodeValue(lWebServiceResult, "/Result/Key", "") == Globals.HMAC_SHA256("<SERVER_ADDRESS_CHECK_KEY>", lServerAddress))
				{
					mServerAddress = new ServerAddress(pServerID, lServerAddress);
					mKnownServerAddresses.Add(new KeyValuePair<int, ServerAddress>(pServerID, mServerAddress));
					LogMessageOnServer("The retrieved web server address is: " + mServerAddress, pDeviceID);
					return mServerAddress;

                }
			}
			// Reached both when no document arrives and when the returned key does not match the
			// address.
			LogMessageOnServer("The web service result was null", pDeviceID);
            return null;
        }
        /// <summary>
        /// Returns the Result text, or "" on exception; uses a 3 s timeout.
        /// </summary>
        public async System.Threading.Tasks.Task<string> CheckVerificationStatus(string pDeviceID)
        {
            try
            {
                var lWebServiceResult = await ExecuteWebServiceRequest("CheckVerificationStatus", "", pDeviceID, 3000);
                return Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result", "");
            }
            catch (Exception lError)
            {
                return "";
            }
        }
        /// <summary>
        /// Null settings are left out of the query. True only when the Result text equals
        /// "Success"; an exception gives false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateNotificationSettings(string pDeviceID, string NotificationSetting = null, string AppBadgeSetting = null)
        {
            string lAdditionalQueryString = "";
            if (NotificationSetting != null)
            {
                lAdditionalQueryString += "&NotificationSetting=" + NotificationSetting;
            }
            if (AppBadgeSetting != null)
            {
                lAdditionalQueryString += "&AppBadgeSetting=" + AppBadgeSetting;
            }
            try
            {
                var lWebServiceResult = await ExecuteWebServiceRequest("UpdateNotificationSettings", lAdditionalQueryString, pDeviceID, 30000);
                return (Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result", "") == "Success");
            }
            catch (Exception lError)
            {
                return false;
            }
        }
        /// <summary>
        /// Only URLs based on the server script are checked. Any "/APPPOOL_&lt;tag&gt;/" segment is
        /// removed from the new URL, and then the two parts that GetStringPartX returns for "?" are
        /// compared in upper case. A mismatch means the new URL opens in a separate browser.
        /// </summary>
        public bool URLmustBeLoadedInSeparateBrowser(string pBaseURL, string pNewURL)
        {
            bool lResult = false;
            string lDomeinNaam = Globals.GetStringPartX(pBaseURL, "?").ToUpper();
            if (lDomeinNaam.EndsWith("POLARSERVER.ASP"))
            {
                string lNewURL = pNewURL.ToUpper();
                if (lNewURL.IndexOf("/APPPOOL_") >= 0)
                {
                    lNewURL = lNewURL.Replace("/APPPOOL_" + Globals.ReadTag(lNewURL, "/APPPOOL_", "/") + "/", "/");
                }
                if (Globals.GetStringPartX(lNewURL, "?").ToUpper() != lDomeinNaam)
                {
                    lResult = true;
                }
            }
            return lResult;
        }

		/// <summary>
		/// async void, so callers cannot await it and its exceptions are caught here. When the
		/// current server is usable and not marked failed, it posts only if that server's debug
		/// flag is set. Otherwise it uses the default server and fetches that server's flag once.
		/// Log requests are started without awaiting and pass pAllowDebugging false to avoid
		/// logging their own failures.
		/// </summary>
		public async void LogMessageOnServer(string pMessage, string pDeviceID)
        {
            string lDefaultFallbackServer = SystemManager.DEFAULT_SERVER_ADRESS;
            try
            {
                if ((mServerAddress != null) && (mServerAddress.Address() != "") && (!mServerAddress.GetWebRequestFailed()))
                {
                    if (mDebugFlagConnectedServer)
                    {
                        string lLogURL = mServerAddress.Address() + "/PolarServer.asp?Screen=GetBlobScript&Script=AppLogger&WebServiceRequest=1&DeviceID=" + pDeviceID + "&ErrorMessage=" + WebUtility.UrlEncode(pMessage);
						_ = ExecuteWebServiceRequest_Core(lLogURL, pDeviceID, 2000, false);
					}
				}
                else
                {
                    if (mServerAddress != null)
                    {
                        // Clearing the flag lets the next call try the connected server again.
                        mServerAddress.SetWebRequestFailed(false); //reset so we don't get stuck
                    }
                    if (!mDebugFlagLiveServerInitialised)
                    {
                        string lServerFlagURL = lDefaultFallbackServer + "/PolarServer.asp?Screen=GetBlobScript&Script=AppLoggerFlag&WebServiceRequest=1&DeviceID=" + pDeviceID;
						// Awaited because the flag it reads decides whether this message is
						// posted.
						var lWebServiceResult = await ExecuteWebServiceRequest_Core(lServerFlagURL, pDeviceID, 2000, false);
						if (lWebServiceResult != null)
						{
							mDebugFlagLiveServer = (Globals.GetXMLnodeValue(lWebServiceResult, "/ScannerDevice/Result/DebugFlag", "0") == "1");
						}
                        mDebugFlagLiveServerInitialised = true;
                    }
                    if (mDebugFlagLiveServer)
                    {
                        string lLogURL = lDefaultFallbackServer + "/PolarServer.asp?Screen=GetBlobScript&Script=AppLogger&WebServiceRequest=1&DeviceID=" + pDeviceID + "&ErrorMessage=" + WebUtility.UrlEncode(pMessage);
						_ = ExecuteWebServiceRequest_Core(lLogURL, pDeviceID, 2000, false);
					}
				}
            }
            catch (Exception lOuterException)
            {
                //DO NOT HANDLE THIS OR YOU DRIVE YOURSELF MAD!!!
            }
		}
		/// <summary>
		/// Static encryption built from the server's public key modulus and exponent. Server
		/// lookups use it, and so does decryption of any reply that arrives while no server address
		/// is set.
		/// </summary>
		private static EncryptionClass mEncryption = new EncryptionClass(SystemManager.SERVER_PUBKEY_MOD, SystemManager.SERVER_PUBKEY_EXP);

	}
}
