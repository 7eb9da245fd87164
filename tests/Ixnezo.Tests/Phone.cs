/*
 * Sets up one server and one phone for every test class in the "Phone" collection. The fixture
 * starts the server on a free loopback port, gives SystemManager's static fields the server's
 * address and public key, and starts the phone in a new temporary folder. PhoneTest resets the
 * phone, the server and the app's shared state before each test. It also offers helpers to launch
 * the app, send the phone text commands, and wait on its log lines or top screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.StandIn;
using Ixnezo.Droid.logic;
using Xunit;

namespace Ixnezo.Tests
{
    /// <summary>The server stand-in on a free loopback port and the app on the phone stand-in, shared by every test.</summary>
    public class PhoneFixture : IDisposable
    {
        /// <summary>
        /// The setter is private because StartServer replaces the server, for example after a test
        /// has stopped it.
        /// </summary>
        public PolarServer.Server Server { get; private set; }
        public Device Phone { get; }
        /// <summary>
        /// Kept so that a restarted server binds the same address the app was already given.
        /// </summary>
        readonly string mUrl;

        public PhoneFixture()
        {
            // Port 0 makes the system pick a free port. The listener only learns that port and is
            // stopped, so the server can bind it.
            var lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            mUrl = "http://127.0.0.1:" + ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            StartServer();
            // The app's static server address and key fields are pointed at this server before the
            // phone starts.
            SystemManager.DEFAULT_SERVER_ADRESS = Server.BaseUrl;
            SystemManager.SERVER_PUBKEY_MOD = Server.PublicModulus;
            SystemManager.SERVER_PUBKEY_EXP = Server.PublicExponent;
            // A new GUID-named temporary folder keeps each run's phone files apart.
            Phone = Device.Start(typeof(SystemManager).Assembly, Path.Combine(Path.GetTempPath(), "ixnezo-phone-" + Guid.NewGuid().ToString("N")));
        }

        public void StartServer()
        {
            // The server's data and key files are read from the test output folder.
            Server = new PolarServer.Server(mUrl, Path.Combine(AppContext.BaseDirectory, "data.json"), Path.Combine(AppContext.BaseDirectory, "server-key.pem"));
            Server.Start();
        }

        public void Dispose()
        {
            // The phone is reset before the server is stopped.
            Phone.Reset();
            Server.Stop();
        }
    }

    /// <summary>
    /// xUnit creates one PhoneFixture for all classes in this collection and does not run them in
    /// parallel, so they share the phone and server one at a time.
    /// </summary>
    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture> { }

    /// <summary>Each test begins from a clean phone and a clean server.</summary>
    [Collection("Phone")]
    public abstract class PhoneTest
    {
        /// <summary>
        /// These are card numbers from the server data. CardCode looks them up and throws when a
        /// number is not there.
        /// </summary>
        protected const string Anna = "A4C123B1612DD272D1371C17149D4395", Bram = "36B3216FDAEEB975729FAE923D5A4FD1", Chris = "2AABFE228F219E9CB0EB53F16947CCF2";
        protected readonly PhoneFixture Fixture;
        protected Device Phone => Fixture.Phone;
        protected PolarServer.Server Server => Fixture.Server;
        protected static AndroidSystemManager App => AndroidSystemManager.Instance;

        /// <summary>
        /// Everything shared is reset here, because the fixture lives across tests. That includes
        /// the web service key, which one scan test changes.
        /// </summary>
        protected PhoneTest(PhoneFixture pFixture)
        {
            Fixture = pFixture;
            Phone.Reset();
            Server.Reset();
            App.SetLastScannedQR("");
            WebService.Instance.WebServiceKey = "<WEB_SERVICE_KEY>";
        }

        /// <summary>
        /// The server keeps device records by this ID, so ServerDevice always reads the current
        /// app's record.
        /// </summary>
        protected string DeviceId => App.GetAppIdentifier();
        protected PolarServer.DeviceState ServerDevice => Server.Device(DeviceId);
        protected string CardCode(string pNumber) => PolarServer.Server.CardCode(Server.Data.cards.First(c => c.number == pNumber));

        protected void Run(string pCommand) => Phone.Execute(pCommand);

        /// <summary>
        /// On a timeout, the assertion message includes the whole phone log.
        /// </summary>
        protected void Wait(Func<bool> pCondition, string pWhat, int pTimeoutMs = 45000) =>
            Assert.True(Phone.WaitFor(pCondition, pTimeoutMs), pWhat + "\n" + string.Join("\n", Phone.Lines));

        protected void WaitLine(string pText, int pTimeoutMs = 45000) => Wait(() => Phone.Lines.Any(l => l.Contains(pText)), "line: " + pText, pTimeoutMs);

        /// <summary>
        /// A screen that is already finishing does not count, so the wait only passes on the screen
        /// that stays on top.
        /// </summary>
        protected void WaitScreen<T>() => Wait(() => Phone.Top is T && Phone.Top.IsFinishing == false, "screen " + typeof(T).Name);

        protected int Count(string pText) => Phone.Lines.Count(l => l.Contains(pText));

        /// <summary>Launches the app with its permissions granted, on a device the server keeps in the given mode.</summary>
        protected void Start(string pMode = "Uninitialised", string pCard = null, string pEvent = null)
        {
            // Permissions are granted and the server record is set before launch, so the first
            // registration check already sees this mode, card and event.
            Phone.Grant(Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage);
            var lDevice = ServerDevice;
            lDevice.Mode = pMode;
            lDevice.Card = pCard;
            lDevice.EventId = pEvent;
            Phone.Launch();
        }
    }
}
