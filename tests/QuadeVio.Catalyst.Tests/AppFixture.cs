/*
 * Brings up a test environment shared by every class in the "app" collection: a server process on
 * a loopback port, then the app's settings, stores and singletons, wired in order inside a
 * constructor that does its work once per process. The constructor sets HOME before anything asks
 * for the personal folder, stores the server address and the database key in SecureStorage, and
 * reads the key back for both Realm stores. Save and Until are helpers for tests. ServerLog is
 * filled from the server process's standard output. TestPlatform maps the app's platform
 * interfaces onto System.IO, Console and SHA256.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using Xamarin.Essentials;
using DeviceInfo = QuadeVio.Catalyst.Domain.DeviceInfo;
using Xunit;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// Starts the server stand-in on a free loopback port and the app's stores once for the test run,
    /// as MainApplication does: a data folder in a temporary HOME, the server address setting, the
    /// encryption key, the Realm stores, GlobalSetting, AppSingleton.Bootstrap and the command log.
    /// Offline until a test goes online, so the command log keeps what it queues.
    /// </summary>
    public class AppFixture
    {
        /// <summary>
        /// A new GUID per process gives each run its own HOME, so runs never reuse one another's
        /// stores or keys.
        /// </summary>
        static readonly string Home = Path.Combine(Path.GetTempPath(), "catalyst-tests-" + Guid.NewGuid().ToString("N"));
        // The app's data folder, the personal folder as .NET finds it under HOME.
        public static readonly string DataFolder = Path.Combine(Home, "Documents");
        /// <summary>
        /// Static, so a second fixture instance in the same process returns early instead of
        /// setting up the stores and server again.
        /// </summary>
        static bool started;

        public AppFixture()
        {
            // Locks on the one static string so that two fixtures constructed at once cannot both
            // pass the started check.
            lock (DataFolder)
            {
                if (started) return;
                Directory.CreateDirectory(DataFolder);
                Environment.SetEnvironmentVariable("HOME", Home);
                StartServer();
                SecureStorage.SetAsync(Shared.ApiKeys.ServerAddress, Server).Wait();
                Connectivity.NetworkAccess = NetworkAccess.None;
                var encryption = new DatabaseEncryption();
                // The key is read back from SecureStorage after GenerateKey, so the event log and
                // the database open with the same key.
                encryption.GenerateKey();
                var key = SecureStorage.GetAsync(Shared.Constants.DB_ENCRYPTIONKEY).Result;
                CatalystEventLog.Instance.Setup(key, DataFolder);
                CatalystDB.Instance.Setup(key, DataFolder);
                var device = new DeviceInfo(1) { Name = "test", Model = "test", OSVersion = "1", UniqueIdentifier = "device-1" };
                // Every endpoint is a path on the one server process, so all identity, device and
                // sync calls reach it.
                Shared.GlobalSetting.Instance.Bootstrap(Server + "/deviceservice", Server + "/connect/userinfo", Server + "/connect/authorize",
                    Server + "/connect/token", Server, false, new Shared.DeviceInfoModel { Name = "test", Model = "test", OSVersion = "1", PlatformName = "Android", UniqueIdentifier = "device-1" });
                AppSingleton.Instance.Bootstrap(device, DataFolder, new TestPlatform(), new TestPlatform(), new TestPlatform(),
                    Server, Server, false, AppPlatform.Catalyst, new TestPlatform(), encryption);
                var unitOfWork = new UnitOfWork();
                // A bare service collection with AddHttpClient only supplies the
                // IHttpClientFactory that RequestProvider needs; the same provider serves the
                // identity service and the command log.
                var requests = new RequestProvider(new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>());
                CommandLogService.Instance.Bootstrap(unitOfWork, new AnalyticsService(), new AuthTokenService(new IdentityService(requests)), requests);
                // Set last: if any step throws, started stays false and the next fixture runs
                // every step again, including starting another server.
                started = true;
            }
        }

        public static string Server { get; private set; }

        /// <summary>Saves the entities to the app's store in one transaction.</summary>
        public static void Save(params IEntity[] entities)
        {
            var session = AppSingleton.Instance.Session;
            // With no entities, a transaction is still begun and committed with nothing saved.
            session.BeginTransaction();
            foreach (var entity in entities) session.Save(entity);
            session.Commit();
        }

        /// <summary>Waits until the condition holds or the time is up.</summary>
        public static void Until(Func<bool> condition, int milliseconds = 10000)
        {
            // Returns on timeout without failing, so the caller must assert afterwards; with the
            // default 10000 ms and 20 ms sleeps the condition is checked about 500 times.
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.UtcNow < until) System.Threading.Thread.Sleep(20);
        }

        /// <summary>The server stand-in's log, a line at a time (each request's line shows its method, path, query and status).</summary>
        public static readonly System.Collections.Concurrent.ConcurrentQueue<string> ServerLog = new();

        static void StartServer()
        {
            // Port 0 makes the OS choose a free port; the listener is stopped right away so the
            // server process can bind that port.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Five levels up from the test output folder, then into the Debug build of the server
            // project, which must already be built.
            var dll = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Server", "bin", "Debug", "net10.0", "QuadeVio.Catalyst.Server.dll");
            // Standard output must be redirected for OutputDataReceived and BeginOutputReadLine to
            // work.
            var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Server}") { RedirectStandardOutput = true });
            AppDomain.CurrentDomain.ProcessExit += (_, _) => process.Kill();
            // A null line marks the end of the output stream and is not logged.
            process.OutputDataReceived += (_, e) => { if (e.Data != null) ServerLog.Enqueue(e.Data); };
            process.BeginOutputReadLine();
            using var client = new HttpClient();
            // Up to 100 health checks 200 ms apart, about 20 seconds; if none succeeds the method
            // returns anyway and the failure shows up in the tests.
            for (var i = 0; i < 100; i++)
            {
                // Wait wraps the request's failure in an AggregateException, which is why that
                // type is caught.
                try { client.GetStringAsync(Server + "/deviceservice/healthcheck").Wait(); return; }
                catch (AggregateException) { System.Threading.Thread.Sleep(200); }
            }
        }

        class TestPlatform : IConsole, IFileSystem, IWebStreamReader, ICrypto
        {
            public void WriteLine(string str) => Console.WriteLine(str);
            public void Write(string text) => Console.Write(text);
            public bool FileExists(string path) => File.Exists(path);
            public void DeleteFile(string path) => File.Delete(path);
            public bool DirectoryExists(string path) => Directory.Exists(path);
            public void CreateDirectory(string path) => Directory.CreateDirectory(path);
            public string[] GetFilesInFolder(string path) => Directory.GetFiles(path);
            public void WriteStreamToFile(Stream stream, string path) { using (var file = File.Create(path)) stream.CopyTo(file); }
            public Stream ReadStreamFromFile(string path) => File.OpenRead(path);
            /// <summary>
            /// Writes the stream as is, with no compression.
            /// </summary>
            public void WriteCompressedStreamToFile(Stream strm, string path) => WriteStreamToFile(strm, path);
            public Stream CreateStreamFromFile(string path) => File.Create(path);
            /// <summary>
            /// Decodes length bytes as UTF-8 starting at offset; Encoding.GetString takes its index
            /// before its count, hence the swapped order.
            /// </summary>
            public string GetByteString(byte[] bytes, int length, int offset = 0) => System.Text.Encoding.UTF8.GetString(bytes, offset, length);
            /// <summary>
            /// ToArray copies the whole buffer whatever the stream's position.
            /// </summary>
            public void CreateFileWriteStream(MemoryStream stream, string path) => File.WriteAllBytes(path, stream.ToArray());
            public Stream GetStreamForResponse(HttpWebResponse webResponse) => webResponse.GetResponseStream();
            public byte[] GetSHA256Hash(byte[] buffer) => SHA256.HashData(buffer);
        }
    }

    /// <summary>
    /// Test classes marked [Collection("app")] share one AppFixture instance and xUnit does not run
    /// them in parallel with each other.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
