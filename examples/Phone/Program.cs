// The start: does what Android and the app's build would do and no more. It points the app at the
// server (IXNEZO_SERVER) and its public key, then hands the app to the phone (IXNEZO_PHONE_DATA),
// which starts the launcher activity and reads commands.
using System;
using System.IO;
using System.Security.Cryptography;
using Android.StandIn;
using Ixnezo;

namespace Phone
{
    static class Program
    {
        static void Main()
        {
            SystemManager.DEFAULT_SERVER_ADRESS = Environment.GetEnvironmentVariable("IXNEZO_SERVER") ?? "http://127.0.0.1:5080";
            using (var lKey = RSA.Create())
            {
                lKey.ImportFromPem(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server-key.pem")));
                var lPublic = lKey.ExportParameters(false);
                SystemManager.SERVER_PUBKEY_MOD = Convert.ToBase64String(lPublic.Modulus);
                SystemManager.SERVER_PUBKEY_EXP = Convert.ToBase64String(lPublic.Exponent);
            }
            var lPhone = Device.Start(typeof(SystemManager).Assembly, Environment.GetEnvironmentVariable("IXNEZO_PHONE_DATA") ?? ".phone");
            lPhone.Launch();
            lPhone.RunConsole(Console.In);
        }
    }
}
