/*
 * Static helpers with no state: clamping and min/max, null and empty conversion, bracket-style tag
 * strings and '&'-joined URL parameters, tokenizers, file path pieces, hex and ASCII byte
 * conversion, SHA-256 and HMAC-SHA256 to lowercase hex, a blocking HTTP request and XML lookup.
 * GetCommand and GetStringPart shorten their by-ref input on each call, so repeated calls walk
 * through a string part by part. GetCommand and GetInternetDocument report problems through a
 * by-ref message rather than by throwing.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Ixnezo {
   internal static class Globals
    {

        /// <summary>
        /// Removing the hyphens leaves 32 uppercase hex characters.
        /// </summary>
        public static string CreateGUID()
        {
            // Example: StrX = System.Guid.NewGuid().ToString().Replace("-", String.Empty) as uppercase, not lowercase
            return System.Guid.NewGuid().ToString().Replace("-", "").ToUpper();
        }



        /// <summary>
        /// With min 0 and max 10, -3 gives 0, 14 gives 10 and 7 stays 7; the lower bound is tested
        /// first, so if min exceeds max a value below min returns min.
        /// </summary>
        public static double BringInRange( double pValue, double pMinValue, double pMaxValue)
        {
            if (pValue < pMinValue)
            {
                return pMinValue;
            }
            else
            {
                if (pValue > pMaxValue)
                {
                    return pMaxValue;
                }
                else
                {
                    return pValue;
                }
            }
        }

        public static int BringInRange(int pValue, int pMinValue, int pMaxValue)
        {
            if (pValue < pMinValue)
            {
                return pMinValue;
            }
            else
            {
                if (pValue > pMaxValue)
                {
                    return pMaxValue;
                }
                else
                {
                    return pValue;
                }
            }
        }

        /// <summary>
        /// Only DBNull.Value is replaced; a plain null passes through as null.
        /// </summary>
        public static object NoNull(object pInputValue, object pNullValue)
        {
            object Result;

            if (pInputValue == DBNull.Value)
            {
                Result = pNullValue;
            }
            else
            {
                Result = pInputValue;
            }

            return Result;
        }

        /// <summary>
        /// Empty strings become null and everything else passes through; GetType is called on the
        /// input, so null throws NullReferenceException.
        /// </summary>
        public static object MakeNull(object pInputValue)
        {
            object Result = pInputValue;
            if (pInputValue.GetType().Name == "String")
            {
                if ((string)pInputValue == "")
                {
                    Result = null;
                }
            }
            return Result;
        }

        public static string NoEmpty(string pInputValue, string pEmptyValue)
        {
            string Result;

            if (string.IsNullOrEmpty(pInputValue))
            {
                Result = pEmptyValue;
            }
            else
            {
                Result = pInputValue;
            }

            return Result;
        }
        /// <summary>
        /// Reading Length means a null input throws.
        /// </summary>
        public static object MakeEmpty(string pInputValue)
        {
            object Result;
            if (pInputValue.Length > 0)
            {
                Result = pInputValue;
            }
            else
            {
                return null;
            }
            return Result;
        }



        /// <summary>
        /// A failed parse leaves 0, so "abc" yields 0; parsing uses the current culture, and a
        /// non-string argument throws InvalidCastException at the cast.
        /// </summary>
        public static double Val(object pString)
        {
            double lValue;
            double.TryParse((string)pString, out lValue);
            return lValue;
        }


        /// <summary>
        /// Finds the first match of the setting name case-insensitively and returns the text after
        /// it up to the next separator, or to the end. For "A=1]B=2]" and "B=" the tail "2]" is cut
        /// at "]" giving "2"; a missing setting gives "".
        /// </summary>
        public static string ReadTag(string pTag, string pSetting, string pSepChar = "]")
        {
            string Result = "";

            int pos = pTag.IndexOf(pSetting, StringComparison.OrdinalIgnoreCase);

            if (pos >= 0)
            {
                Result = pTag.Substring(pos + pSetting.Length);
                pos = Result.IndexOf(pSepChar);
                if (pos >= 0)
                {
                    Result = Result.Substring(0, pos);
                }
            }

            return Result;
        }
        /// <summary>
        /// Removes the first existing entry from the name through its separator, then appends the
        /// new entry at the end: SetTag("A=1]B=2]", "A=", "9") returns "B=2]A=9]". With no
        /// separator after the name, everything from the name to the end is dropped.
        /// </summary>
        public static string SetTag(string pTag, string pSetting, string pNewValue, bool pRemoveEmptySetting = false, string pSepChar = "]")
        {
            string Result = pTag;

            int pos = Result.IndexOf(pSetting, StringComparison.OrdinalIgnoreCase);

            if (pos >= 0)
            {
                int lEnd = Result.IndexOf(pSepChar, pos + pSetting.Length, StringComparison.OrdinalIgnoreCase);
                if (lEnd == -1)
                {
                    lEnd = Result.Length - 1;
                }
                Result = Result.Substring(0, pos) + Result.Substring(lEnd + 1);
            }

            // Appends unless the value is empty and removal of empty settings was requested.
            if ((!string.IsNullOrEmpty(pNewValue)) | (!pRemoveEmptySetting))
            {
                Result += pSetting + pNewValue + pSepChar;
            }

            return Result;
        }
        /// <summary>
        /// The name is matched as "&amp;NAME=" case-insensitively, so a pair not preceded by
        /// '&amp;' is not found. Example: "?x&amp;A=1&amp;B=2&amp;" with A set to 5: the next
        /// '&amp;' after "=" is at index 6, "?x&amp;" is joined to "B=2&amp;", and "A=5&amp;" is
        /// appended, giving "?x&amp;B=2&amp;A=5&amp;".
        /// </summary>
        public static string SetURLparameter(string pURL, string pParameterName, string pNewValue, bool pRemoveEmptySetting = false)
        {
            string Result = pURL;

            int pos = Result.IndexOf("&" + pParameterName.ToUpper() + "=", StringComparison.OrdinalIgnoreCase);

            if (pos >= 0)
            {
                int lEnd = Result.IndexOf("&", pos + pParameterName.Length + 2, StringComparison.Ordinal);
                if (lEnd == -1)
                {
                    lEnd = Result.Length - 1;
                }
                // pos + 1 keeps the '&' before the removed pair so the following pair stays
                // delimited.
                Result = Result.Substring(0, pos + 1) + Result.Substring(lEnd + 1);
            }

            if ((pNewValue != "") || (!pRemoveEmptySetting))
            {
                Result += pParameterName + "=" + pNewValue + "&";
            }

            return Result;
        }


        public static bool CreatePath(string pPath)
        {
            System.IO.Directory.CreateDirectory(pPath);
            return System.IO.Directory.Exists(pPath);
        }
        public static string StripFileExtension(string pFileName)
        {
            return System.IO.Path.GetFileNameWithoutExtension(pFileName);
        }
        /// <summary>
        /// For a bare name such as "a.txt" the directory part is empty, so only the separator
        /// character is returned.
        /// </summary>
        public static string GetFilePath(string pFileName)
        {
            return System.IO.Path.GetDirectoryName(pFileName) + System.IO.Path.DirectorySeparatorChar;
        }
        public static string GetFileName(string pFileName)
        {
            return System.IO.Path.GetFileName(pFileName); //includes extension
        }
        public static string GetFileExtension(string pFileName)
        {
            return System.IO.Path.GetExtension(pFileName);
        }

        /// <summary>
        /// On equal values, or when either double is NaN, the comparison is false and the second
        /// argument is returned; the same holds for the other Max and Min overloads.
        /// </summary>
        public static double Max(double pValue1, double pValue2)
        {
            if (pValue1 > pValue2)
            {
                return pValue1;
            }
            else
            {
                return pValue2;
            }
        }
        public static int Max(int pValue1, int pValue2)
        {
            if (pValue1 > pValue2)
            {
                return pValue1;
            }
            else
            {
                return pValue2;
            }
        }
        public static double Min(double pValue1, double pValue2)
        {
            if (pValue1 < pValue2)
            {
                return pValue1;
            }
            else
            {
                return pValue2;
            }
        }
        public static int Min(int pValue1, int pValue2)
        {
            if (pValue1 < pValue2)
            {
                return pValue1;
            }
            else
            {
                return pValue2;
            }
        }


        /// <summary>
        /// Cuts the first token off pInputLine at pSepChar, ignoring separators inside quotes,
        /// parentheses and, when asked, square brackets; quotes stay in the token and the input
        /// keeps the text after the separator. With ",", "a(b,c),d" returns "a(b,c)" and leaves
        /// "d", because the comma at index 3 is inside an open parenthesis. The separator defaults
        /// to "," and is written back upper-cased.
        /// </summary>
        public static string GetCommand(ref string pInputLine,ref string pSepChar ,ref string pErrorMessage, bool pRecognizeSQLbrackets = false)
        {
            int lPos = -1;
            bool lReady = false;
            bool lHasQuote = false;
            bool lHasBracket = false;
            string lQuoteType = "";
            int lParOpen = 0;

            if (string.IsNullOrEmpty(pSepChar)) {pSepChar = ",";}

            pSepChar = pSepChar.ToUpper();

            // A quote separator starts the scan inside quotes, so the token ends at the first
            // undoubled quote, which is consumed as the separator.
            if ((pSepChar == "\"") | (pSepChar == "'"))
                //Als Sep char quotes zijn dan rekenen we deze wel af in de betreffende naam
            {
                lHasQuote = true;
                lQuoteType = pSepChar;
            }

            while (!lReady)
            {
                lPos++;
                string lCH;
                lCH = Left(pInputLine.Substring(lPos), 1);
                // Since & binds tighter than |, this means: at the separator outside quotes,
                // parentheses and brackets, or past the end of the input, where Substring returns
                // "".
                if (!lHasQuote & (lParOpen == 0) & !lHasBracket & (Left(pInputLine.Substring(lPos), pSepChar.Length).ToUpper() == pSepChar) | lPos >= pInputLine.Length)
                    //Stop command at SepChar, unless we are between quotes
                {
                    lReady = true;
                }
                else if (lHasQuote)
                {
                    if (lCH == lQuoteType)
                    {
                        // Two quote characters in a row are a literal quote, so 'it''s' stays one
                        // quoted run.
                        if (Left(pInputLine.Substring(lPos + 1), 1) == lQuoteType)
                        {
                            lPos++; //we have a double quote, add it to the command
                        }
                        else
                        {
                            lHasQuote = false;
                            // True only when the separator itself is the quote character.
                            if ((lCH == pSepChar) & (lParOpen == 0))
                            {
                                lReady = true;
                            }
                        }
                    }
                }
                else if (lHasBracket)
                {
                    if (lCH == "]") //close bracket
                    {
                        lHasBracket = false;
                    }
                }
                else
                {
                    switch (lCH)
                    {
                        case "'":
                        case "\"":
                            lHasQuote = true;
                            lQuoteType = lCH;
                            break;
                        case "[":
                            if (pRecognizeSQLbrackets)
                            {
                                lHasBracket = true;
                            }
                            break;
                        case "(":
                            lParOpen += 1;
                            break;
                        case ")":
                            if (lParOpen > 0)
                            {
                                lParOpen += -1;
                            }
                            else
                            {
                                // Overwrites any earlier message, and the end checks below only
                                // fill an empty one, so this message wins.
                                pErrorMessage = "Parenthesis do not match (to many closed)";
                            }
                            break;
                    }

                }
            }

            if (lHasQuote & string.IsNullOrEmpty(pErrorMessage)) { pErrorMessage = "Quotes do not match"; }
            if ((lParOpen > 0) & string.IsNullOrEmpty(pErrorMessage)) { pErrorMessage = "Parenthesis do not match (to many opened)"; }

            string lResult = pInputLine.Substring(0, lPos);
            // Min keeps the start within the string when the scan ran to the end, leaving "".
            pInputLine = pInputLine.Substring(Min(lPos + pSepChar.Length, pInputLine.Length));

            return lResult;
        }
        /// <summary>
        /// Consumes the text up to the first separator (";" by default): "a;b;c" returns "a" and
        /// leaves "b;c", and "a;" leaves "". Matching ignores case unless pCompareBinary is set.
        /// </summary>
        public static string GetStringPart(ref string pInputString, string pSepChar = "", bool pCompareBinary = false)
        {
            if (pInputString == "") { return ""; }
            if (string.IsNullOrEmpty(pSepChar)) {pSepChar = ";";}

            int pos;

            if (pCompareBinary)
                pos = pInputString.IndexOf(pSepChar,StringComparison.Ordinal);
            else
                pos = pInputString.IndexOf(pSepChar, StringComparison.OrdinalIgnoreCase);

            if (pos == -1) { pos = pInputString.Length; }

            string Result = pInputString.Substring(0, pos);
            // With no separator pos equals the length, and Substring past the end would throw.
            if ((pos + pSepChar.Length) >= pInputString.Length)
            {
                pInputString = "";
            }
            else
            {
                pInputString = pInputString.Substring(pos + pSepChar.Length);
            }
            return Result;
        }

        /// <summary>
        /// Like GetStringPart but leaves the input unchanged; "" gives "".
        /// </summary>
        public static string GetStringPartX(string pInputString, string pSepChar = "", bool pCompareBinary = false)
        {
            if (string.IsNullOrEmpty(pSepChar)) { pSepChar = ";"; }

            int pos;

            if (pCompareBinary)
                pos = pInputString.IndexOf(pSepChar, StringComparison.Ordinal);
            else
                pos = pInputString.IndexOf(pSepChar, StringComparison.OrdinalIgnoreCase);

            if (pos == -1) { pos = pInputString.Length; }

            string Result = pInputString.Substring(0, pos);
            return Result;
        }

        public static string ExeName()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
        }

        public static string ExePath()
        {
            return GetFilePath(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Odd lengths get a leading zero: "ABC" becomes "0ABC", giving 0x0A and 0xBC. Characters
        /// are not checked; GetHexVal's arithmetic maps any char and the byte cast keeps the low
        /// eight bits.
        /// </summary>
        public static byte[] HexToByteArray(string pHexData)
        { // advantage over Convert.FromHexString: it also excepts non-hex chars
            if (pHexData.Length % 2 == 1) { pHexData = "0" + pHexData; } //add leading zero in case of odd stringlength

            byte[] lByes = new byte[pHexData.Length >> 1];

            for (int i = 0; i < pHexData.Length >> 1; ++i)
            {
                lByes[i] = (byte)((GetHexVal(pHexData[i << 1]) << 4) + (GetHexVal(pHexData[(i << 1) + 1])));
            }

            return lByes;
        }

        /// <summary>
        /// BitConverter gives "0A-BC", which becomes "0abc".
        /// </summary>
        public static string ByteArrayToHex(byte[] hash)
        {//advantage over Convert.ToHexString: it also outputs lowercase according algorithm specification
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
        /// <summary>
        /// Below code 58 subtracts 48 ('0' to '9'), below 97 subtracts 55 ('A' 65 gives 10),
        /// otherwise subtracts 87 ('a' 97 gives 10).
        /// </summary>
        private static int GetHexVal(char pHexData)
        {
            int val = pHexData;
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }
        /// <summary>
        /// Sends GET when pPostData is empty and otherwise POST with the data as ASCII bytes, then
        /// reads the whole body as text. Only the response phase is inside the try: a failure there
        /// replaces pErrorMessage and returns "", while errors in creating the request or writing
        /// the body reach the caller.
        /// </summary>
        public static string GetInternetDocument(string pURL, ref string pErrorMessage, string pPostData = "")
        {
            string lResult = "";

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(pURL);
            httpWebRequest.Method = (pPostData == "" ? "GET" : "POST");

            if (pPostData != "")
            {
                byte[] data = System.Text.Encoding.ASCII.GetBytes(pPostData);
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            try
            {
                WebResponse response = httpWebRequest.GetResponse();
                using (Stream stream = response.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            lResult = reader.ReadToEnd();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                pErrorMessage = ex.Message;
            }

            return lResult;
        }


        public static byte[] HMAC_SHA256(byte[] key, byte[] message)
        {
            return new HMACSHA256(key).ComputeHash(message);
        }

        /// <summary>
        /// Key and message are ASCII-encoded; the 32-byte digest becomes 64 lowercase hex
        /// characters.
        /// </summary>
        public static string HMAC_SHA256(string pKey, string pMessage)
        {
            return ByteArrayToHex(HMAC_SHA256(StringToByteArray(pKey), StringToByteArray(pMessage)));
        }

        public static string HMAC_SHA256_HexKey(string pKeyHex, string pMessage)
        {
            return ByteArrayToHex(HMAC_SHA256(HexToByteArray(pKeyHex), StringToByteArray(pMessage)));
        }

        public static string Sha256(string pMessage)
        {
            return ByteArrayToHex(new SHA256Managed().ComputeHash(StringToByteArray(pMessage)));
        }

        /// <summary>
        /// ASCIIEncoding turns each character outside 0 to 127 into '?'.
        /// </summary>
        public static byte[] StringToByteArray(string pInputString)
        {
            return new ASCIIEncoding().GetBytes(pInputString);
        }

        public static string Right(string pString, int pCharCount)
        {
            return pString.Substring(Max((pString.Length - pCharCount), 0));
        }
        /// <summary>
        /// Left("abc", 5) returns "abc" and Left("", 1) returns "", which GetCommand relies on at
        /// the end of its input.
        /// </summary>
        public static string Left(string pString, int pCharCount)
        {
            return pString.Substring(0, Min(pCharCount, pString.Length));

        }
        /// <summary>
        /// Environment.TickCount is a signed 32-bit millisecond count, so it becomes negative after
        /// about 24.9 days of uptime.
        /// </summary>
        public static int GetTickCount()
        {
            return (Environment.TickCount); //4bn ticks max, 49 days
        }
        /// <summary>
        /// The XPath runs from the document element; a null document or no match gives the default,
        /// and InnerText joins all descendant text.
        /// </summary>
        public static string GetXMLnodeValue(XmlDocument pXMLdocument, string pNodePath, string pDefaultValue = "")
        {
            if (pXMLdocument == null) { return pDefaultValue; }
            XmlNode lNode = pXMLdocument.DocumentElement.SelectSingleNode(pNodePath);
            if (lNode != null) { return lNode.InnerText; }
            return pDefaultValue;
        }
    }
}
