/*
 * Parses one server entry of the form address;key;modulus;exponent and keeps the parts, plus a
 * flag that callers set when a web request to this server fails. Missing trailing parts come back
 * as "", and an empty modulus gives an EncryptionClass with encryption turned off.
 */
namespace Ixnezo
{
    public class ServerAddress
    {
        private int mServerID;
        private string mAddress = "";
        private string mKey = "";
        private bool mWebRequestFailed = false;
        public EncryptionClass Encryption;

        public ServerAddress(int pServerID,string pServerAddressInitString)
        {
            mServerID = pServerID;
            // Each call consumes one part of the local copy, matching ';' case-sensitively.
            mAddress = Globals.GetStringPart(ref pServerAddressInitString, ";", true);
            mKey = Globals.GetStringPart(ref pServerAddressInitString, ";", true);
            string lServerPubKeyMod = Globals.GetStringPart(ref pServerAddressInitString, ";", true);
            string lServerPubKeyExp = Globals.GetStringPart(ref pServerAddressInitString, ";", true);
            Encryption = new EncryptionClass(lServerPubKeyMod, lServerPubKeyExp);
        }

        public void SetWebRequestFailed(bool val)
        {
            mWebRequestFailed = val;
        }

        public bool GetWebRequestFailed()
        {
            return mWebRequestFailed;
        }

        public int ServerID()
        {
            return mServerID;
        }

        public string Address()
        {
            return mAddress;
        }
        public string Key()
        {
            return mKey;
        }
    }
}
