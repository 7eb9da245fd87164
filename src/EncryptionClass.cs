using System;
using System.Security.Cryptography;

namespace Ixnezo
{
    /// <summary>
    /// Holds a random 16-byte AES session key, and that key encrypted with the server's RSA public
    /// key for handing to the server. Encrypt and Decrypt need the session key, so they only work
    /// when a modulus was given.
    /// </summary>
    public class EncryptionClass
    {
        // ** Fields ** //
        // Encryption control
        private bool mUseEncryption;

        // Server encryption keys
        private string mServerKeyMod = "";
        private string mServerKeyExponent = "";

        // Session encryption key
        private string mSessionKey = "";
        private string mSessionKey_Encrypted = "";

        // ** Constructor ** //
        public EncryptionClass(string pServerKeyMod, string pServerKeyExponent)
        {
            // Get server public key
            mServerKeyMod = pServerKeyMod;
            mServerKeyExponent = pServerKeyExponent;

            // Session key encryption is done only when server public key is present
            mUseEncryption = mServerKeyMod != "";

            // Created and encrypt session key
            if (mUseEncryption) CreatedAndEncryptSessionKey();
        }

        // ** Public function ** //
        public bool UseEncryption()
        {
            return mUseEncryption;
        }
        public string SessionKey_Encrypted()
        {
            return mSessionKey_Encrypted;
        }

        /// <summary>
        /// The base64 decoding and ImportParameters run outside the try, so a malformed key throws
        /// from the constructor. A failed RSA encrypt is only logged, leaving mSessionKey set and
        /// mSessionKey_Encrypted "".
        /// </summary>
        private void CreatedAndEncryptSessionKey()
        {
            // Convert public key for RSA structure
            RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider();
            RSAParameters pbKey = new RSAParameters();
            pbKey.Modulus = Convert.FromBase64String(mServerKeyMod);
            pbKey.Exponent = Convert.FromBase64String(mServerKeyExponent);
            rsaCryptoServiceProvider.ImportParameters(pbKey);

            // Generate session key and encrypt in using server's public key
            try
            {
                mSessionKey = GenerateSessionKey();
                // The raw 16 key bytes are encrypted with PKCS#1 v1.5 padding (false = no OAEP);
                // the server must decrypt with the same padding.
                mSessionKey_Encrypted = Convert.ToBase64String(rsaCryptoServiceProvider.Encrypt(Convert.FromBase64String(mSessionKey), false));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private string GenerateSessionKey()
        {
            var rng = new RNGCryptoServiceProvider();
            // 16 bytes gives AES-128 and a 24-character base64 string.
            byte[] SessionKey = new byte[16];
            rng.GetBytes(SessionKey);
            return Convert.ToBase64String(SessionKey);
        }

        /// <summary>
        /// With no session key, Convert yields an empty array and AES rejects it as a key.
        /// </summary>
        public string Encrypt(string message)
        {
            //Hier wordt de berichtout naar de server mee encrypted. 
            using AesManaged aesEncryptor = new AesManaged();

            aesEncryptor.Key = Convert.FromBase64String(mSessionKey);
            aesEncryptor.Mode = CipherMode.CBC;
            aesEncryptor.Padding = PaddingMode.PKCS7;

            // The IV is the same 16 bytes as the key (an AES block is also 16 bytes). Decrypt must
            // derive it the same way, as must the server.
            aesEncryptor.IV = Convert.FromBase64String(mSessionKey);

            using var encryptor = aesEncryptor.CreateEncryptor();

            var bytes = System.Text.Encoding.UTF8.GetBytes(message);

            // PKCS7 pads to a whole 16-byte block: a 5-byte message becomes 16 bytes, or 24 base64
            // characters. A 16-byte message becomes 32 bytes.
            var out_bytes = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);

            // Dit is het bericht dat ik verstuur
            return Convert.ToBase64String(out_bytes);
        }

        public string Decrypt(string message)
        {
            //Hier worden de berichten mee ontcijferd
            using AesManaged aesEncryptor = new AesManaged();

            aesEncryptor.Key = Convert.FromBase64String(mSessionKey);
            aesEncryptor.Mode = CipherMode.CBC;
            aesEncryptor.Padding = PaddingMode.PKCS7;

            aesEncryptor.IV = Convert.FromBase64String(mSessionKey);

            using var decryptor = aesEncryptor.CreateDecryptor();

            // Input that is not base64 throws FormatException here.
            var bytes = Convert.FromBase64String(message);

            // A wrong key or corrupted data usually fails the padding check and throws
            // CryptographicException.
            var out_bytes = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);

            //Dit zijn de berichten die ik ontvang
            return System.Text.Encoding.UTF8.GetString(out_bytes);
        }
    }
}
