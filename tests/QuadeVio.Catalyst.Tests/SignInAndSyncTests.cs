/*
 * Exercises sign-in, token refresh, PIN unlock, organization and student downloads, command
 * uploads and blob-store transfers with the app's own service classes against the server at
 * AppFixture.Server. The constructor builds one set of services per test, re-initializes the
 * shared OrganizationSyncService and StudentSyncService singletons with them, and switches
 * Xamarin.Essentials connectivity on. Dispose switches it off again. Most tests begin with SignIn,
 * which drives the authorize page through Browse, exchanges the code and saves teacher1's tokens.
 * Singletons, SecureStorage and the local database outlive each test, so several tests clear or
 * restore shared state before or after they run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.ViewModels.Auth;
using Xamarin.Essentials;
using Xunit;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>Sign-in, tokens, PIN unlock, downloads and uploads through the app's classes against the server stand-in.</summary>
    [Collection("app")]
    public class SignInAndSyncTests : IDisposable
    {
        // Seed ids (stubs/Server/seed.json): the organization, teacher1, Sam, his quantity target and his behaviour plan.
        static readonly Guid Org = Guid.Parse("a1000000-0000-4000-8000-000000000001"), Teacher1 = Guid.Parse("b1000000-0000-4000-8000-000000000001"),
            Sam = Guid.Parse("c1000000-0000-4000-8000-000000000001"), SamsQuantityTarget = Guid.Parse("d1000000-0000-4000-8000-000000000105"), SamsPlan = Guid.Parse("85000000-0000-4000-8000-000000000101");
        /// <summary>
        /// Shared by every Browse call. Redirects are not followed so the Location header can be
        /// read, and the handler keeps cookies between the page GET and the form POST by default.
        /// </summary>
        static readonly HttpClient Browser = new(new HttpClientHandler { AllowAutoRedirect = false });

        readonly RequestProvider requests = new(new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>());
        readonly UnitOfWork unitOfWork = new();
        readonly AnalyticsService analytics = new();
        readonly IdentityService identity;
        readonly AuthTokenService tokens;
        readonly SynchronizationProvider provider;
        readonly AzureClient azure = new();
        readonly AzureTokenService azureTokens = new();

        public SignInAndSyncTests(AppFixture app)
        {
            identity = new IdentityService(requests);
            tokens = new AuthTokenService(identity);
            provider = new SynchronizationProvider(unitOfWork, requests, azureTokens, tokens, azure);
            var refresh = new SyncTokenRefreshService(analytics, tokens);
            // The singletons keep whatever was passed last, so each test instance rebinds them to
            // its own provider, tokens and unit of work.
            OrganizationSyncService.Instance.Initialize(provider, tokens, analytics, refresh, unitOfWork);
            StudentSyncService.Instance.Initialize(provider, tokens, analytics, refresh, unitOfWork, azure, azureTokens, requests,
                new DocumentDownloadService(identity, tokens, unitOfWork, requests, azure));
            // xUnit builds a new instance for each test and disposes it afterwards, so the network
            // is on only while a test runs. Tests in the "app" collection run one at a time.
            Connectivity.NetworkAccess = NetworkAccess.Internet;
        }

        public void Dispose() => Connectivity.NetworkAccess = NetworkAccess.None;

        /// <summary>The browser's part of sign-in: opens the authorize page and posts its form; the redirect, or null when the form comes back.</summary>
        static async Task<string> Browse(string authorizeUrl, string user, string password)
        {
            var page = await Browser.GetStringAsync(authorizeUrl);
            // Collects every name/value input pair on the page, hidden fields included, and
            // HTML-decodes the values. A repeated field name makes ToDictionary throw. The next
            // line sets or adds username and password.
            var form = Regex.Matches(page, "name=\"(\\w+)\" value=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            (form["username"], form["password"]) = (user, password);
            var action = new Uri(new Uri(authorizeUrl), Regex.Match(page, "action=\"([^\"]+)\"").Groups[1].Value);
            // OriginalString keeps the Location exactly as sent. A missing header, as when the
            // form page is returned again, gives null through the ?. operator.
            return (await Browser.PostAsync(action, new FormUrlEncodedContent(form))).Headers.Location?.OriginalString;
        }

        /// <summary>Signs teacher1 in as the login page does, without the page: code, token exchange, stored tokens.</summary>
        async Task<string> SignIn()
        {
            // Takes the code value up to the next & or #.
            var code = Regex.Match(await Browse(identity.CreateAuthorizationRequest(), "teacher1", "catalyst"), "code=([^&#]+)").Groups[1].Value;
            var token = await identity.GetTokenAsync(code);
            Assert.False(await tokens.Save(Teacher1, token.AccessToken, token.RefreshToken));
            return token.AccessToken;
        }

        /// <summary>Waits for an organization sync that another screen left waiting for the network: it starts when the network comes back.</summary>
        static async Task OrganizationSyncIdle()
        {
            while (OrganizationSyncService.Instance.IsSyncing) await Task.Delay(50);
        }

        [Fact]
        public async Task SigningInRegistersTheDeviceSavesTheTokensAndSyncsTheOrganizationAndStudents()
        {
            Xamarin.Forms.Forms.Init(null, null);
            // Calls on the IMainPage proxy go to MainPageRecorder.Invoke. The cast on the next
            // line reaches its Done task.
            var page = DispatchProxy.Create<IMainPage, MainPageRecorder>();
            var screens = (MainPageRecorder)page;
            var login = new LoginViewModel(identity, new AuthService(new AuthProvider(unitOfWork, requests, tokens), requests, unitOfWork, tokens),
                new AuthProvider(unitOfWork, requests, tokens), page, tokens, new InternetConnectivity(), null, analytics, provider);
            login.SignInCommand.Execute(null);
            var stored = await SecureStorage.GetAsync("Token");

            // A wrong password returns the form page without a redirect, so Browse yields null.
            Assert.Null(await Browse(login.LoginUrl, "teacher1", "wrong"));
            // Navigating to the login URL itself carries no code. The view model must stay on
            // login, open no screen and leave the stored token unchanged.
            login.NavigateCommand.Execute(login.LoginUrl);
            Assert.True(login.IsLogin && !screens.Done.Task.IsCompleted);
            Assert.Equal(stored, await SecureStorage.GetAsync("Token"));

            var redirect = await Browse(login.LoginUrl, "teacher1", "catalyst");
            // Lets an organization sync that is already running finish before the redirect starts
            // the sign-in's own work.
            await OrganizationSyncIdle();
            login.NavigateCommand.Execute(redirect);
            // Done holds the name of the first Navigate* or Display* call. Expecting the
            // user-selection screen means no alert came first. WaitAsync fails the test after one
            // minute.
            Assert.Equal(nameof(IMainPage.NavigateToUserSelectionScreen), await screens.Done.Task.WaitAsync(TimeSpan.FromMinutes(1)));
            Assert.Equal(Teacher1, tokens.GetUserId(await tokens.GetToken()));
            Assert.NotNull(unitOfWork.RegistrationRepository.GetRegistration(Org.ToString()));
            Assert.Equal("demo", unitOfWork.OrganizationRepository.Get(Org).UsernamePrefix);
            Assert.Equal("1234", unitOfWork.UserRepository.GetById(Teacher1.ToString()).IPadPin);
            Assert.Equal(new[] { "Ava", "Leo", "Sam" }, unitOfWork.AssignedStudentRepository.GetUserAssignedStudents(Teacher1).Select(x => x.FirstName).OrderBy(x => x));
        }

        [Fact]
        public async Task ATokenOlderThan45MinutesIsRefreshed()
        {
            var old = await SignIn();
            // The tokens live in SecureStorage under "Token" as serialized UserTokens. Editing and
            // writing them back ages the logged-in token.
            var stored = JsonConvert.DeserializeObject<UserTokens>(await SecureStorage.GetAsync("Token"));
            // Fifty minutes back puts the token past the 45-minute age the test name gives.
            stored.GetLoggedInToken().LastUpdateDate = DateTime.Now.AddMinutes(-50);
            await SecureStorage.SetAsync("Token", JsonConvert.SerializeObject(stored));

            await new SyncTokenRefreshService(analytics, tokens).Refresh();

            Assert.NotEqual(old, await tokens.GetToken());
            Assert.Equal(Teacher1, tokens.GetUserId(await tokens.GetToken()));
            // A last-update time within the past minute shows that the refresh rewrote the stored
            // token.
            Assert.True(DateTime.Now - (await tokens.GetTokenLastUpdate()).Value < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public async Task ThePinUnlocksItsUserAndTheAccountChecksSetTheirFlags()
        {
            var token = await SignIn();
            // Registration, organization and user are fetched first so that Unlock finds the
            // organization and user in the local store.
            Assert.True(await provider.RegistrationClient.SaveUserRegistrationAsync(Org, Teacher1, 1));
            Assert.True(provider.OrganizationService.GetOrganizationsAsync(Org, token, 0));
            Assert.True(provider.UserClient.GetUserAsync(Org, Teacher1, token, 0));
            var auth = new AuthService(new AuthProvider(unitOfWork, requests, tokens), requests, unitOfWork, tokens);

            var unlocked = await auth.Unlock("1234", Teacher1.ToString());
            Assert.True(unlocked.IsValid && !unlocked.Logout && !unlocked.IsAccountSuspended && !unlocked.IsAccountLocked && !unlocked.IsAccountDeactivated);
            Assert.Equal("demo.teacher1", unlocked.UserName);
            Assert.False((await auth.Unlock("9999", Teacher1.ToString())).IsValid);

            // Realm objects can only be changed inside a write transaction.
            Realms.Realm.GetInstance(Infrastructure.Databases.CatalystDB.Instance.Config).Write(() =>
            {
                unitOfWork.OrganizationRepository.Get(Org).AccountStatus = (int)AccountStatus.Suspended;
                unitOfWork.UserRepository.GetById(Teacher1.ToString()).Active = false;
            });
            var refused = await auth.Unlock("1234", Teacher1.ToString());
            // The organization's Suspended status and the user's Active = false must together
            // raise all three flags.
            Assert.True(refused.IsAccountSuspended && refused.IsAccountLocked && refused.IsAccountDeactivated);
            // The server's values again, for the other tests.
            provider.OrganizationService.GetOrganizationsAsync(Org, token, 0);
            provider.UserClient.GetUserAsync(Org, Teacher1, token, 0);
        }

        [Fact]
        public async Task TheOrganizationAndAStudentDownloadFillTheLocalStores()
        {
            var token = await SignIn();
            await OrganizationSyncIdle();
            // Drops the organization's Default sync log, which an earlier sync may have written,
            // before syncing again.
            unitOfWork.SyncLogRepository.DeleteSyncLog(Org, SyncLogType.Default);

            Assert.True(await OrganizationSyncService.Instance.Sync(token));
            // Sam's queue entry stays while another download holds the queue. The loop retries the
            // sync up to 50 times, 100 ms apart, and falls through to the assertions without
            // failing by itself.
            await StudentSyncService.Instance.Sync(Sam, Org, Teacher1, StudentSyncAction.Sync);
            // A download another screen left waiting for the network holds the queue; Sam's entry waits its turn.
            for (var i = 0; i < 50 && unitOfWork.StudentSyncQueueRepository.GetStudentSyncQueueByStudentId(Sam, Teacher1) != null; i++)
            {
                await Task.Delay(100);
                await StudentSyncService.Instance.Sync(Sam, Org, Teacher1, StudentSyncAction.Sync);
            }

            // The expected counts and names are those of the server's seed data.
            Assert.Equal(5, unitOfWork.PromptCodeRepository.GetPromptCodes(Org).Count);
            Assert.Equal(2, unitOfWork.FormsRepository.GetForms(Org).Count);
            Assert.Equal("Sam", AppSingleton.Repository.Get<Student>(Sam).FirstName);
            Assert.Equal(11, unitOfWork.TargetRepository.GetStudentTargets(Sam).Count);
            Assert.Equal(new[] { "Aggression", "Humming", "Off task", "Out of seat", "Tantrum" }, AppSingleton.Repository.GetBehaviors(Sam).Select(x => x.Name));
            Assert.Equal("Morning session", unitOfWork.SessionGroupRepository.GetSessionGroupForStudent(Sam.ToString()).Single().Name);
        }

        [Fact]
        public async Task ARecordedCommandIsUploadedAndComesBackWithTheTrialData()
        {
            await SignIn();
            Assert.True(await provider.TargetClient.GetTargetsAsync(Org, Sam, 0));
            // The other tests' commands belong to organizations the server does not know; they would block the queue.
            foreach (var log in CommandLogService.Instance.GetAllCommandLogs()) unitOfWork.CommandLogRepository.RemoveCommandLog(log);
            // The quantity 12 is what the fetch from the server must bring back later.
            var record = new RecordQuantity(SamsQuantityTarget, Teacher1, null, 12, SessionKind.Teaching, 0);

            CommandLogService.Instance.AddToCommandLog(record, Teacher1, Org);
            await UploadQueue();

            Assert.Empty(CommandLogService.Instance.GetAllCommandLogs());
            // Deleting the local row for DataId means the value checked below can only come from
            // the server's trial data.
            AppSingleton.Repository.BatchQuery("DELETE FROM TargetQuantityData WHERE TargetDataId = ?", record.DataId);
            Assert.True(await new TrialDataClient(tokens, requests, unitOfWork, new SyncTokenRefreshService(analytics, tokens)).GetNewRemoteTrialData(Org, Sam));
            Assert.Equal(12, unitOfWork.TargetQuantityDataRepository.Get(record.DataId).Quantity);
            await UploadQueue(); // the trial counts the fetch records go up too, so no upload outlives the test
        }

        static async Task UploadQueue()
        {
            // Restarts the upload up to 100 times, 100 ms apart, and stops early once the log is
            // empty. It does not fail by itself; callers assert on the log.
            for (var i = 0; i < 100 && CommandLogService.Instance.GetAllCommandLogs().Count > 0; i++)
            {
                CommandLogService.Instance.StartUpload();
                await Task.Delay(100);
            }
        }

        [Fact]
        public async Task AVideoIsUploadedAndADocumentDownloadedThroughTheBlobStore()
        {
            var token = await SignIn();
            // The "video" container's SAS is saved for Sam and read back later to check the blob.
            await azureTokens.SaveVideoSAS(Sam, await azure.GetSASForContainer(requests, new[] { Sam }, "video", token));
            Directory.CreateDirectory(Paths.VideoFolder);
            var video = Path.Combine(Paths.VideoFolder, Guid.NewGuid() + ".mp4");
            // A 1.5 MB zero-filled file gives the upload something to send.
            File.WriteAllBytes(video, new byte[1_500_000]);

            await provider.SaveVideoService.UploadCapturedVideo(Teacher1, Sam, video, "Snack time");

            Assert.Equal((int)RealmDomain.VideoTransmissionLog.VideoSyncStatus.SyncHardwareSuccess, unitOfWork.VideoLogRepository.GetByName(Path.GetFileName(video)).Status);
            // A successful upload removes the local file.
            Assert.False(File.Exists(video));
            Assert.True(azure.IsFileOnServer(Path.GetFileName(video), (await azureTokens.GetVideoSAS(Sam))[Sam]));

            Assert.True(await provider.DocumentClient.GetDocumentsAsync(Org, Sam, 0));
            var plan = Path.Combine(Paths.Documents, SamsPlan + ".txt");
            // File.Delete does not throw for a missing file. Removing the plan first means its
            // contents can only come from this download.
            File.Delete(plan);
            var documents = new DocumentDownloadService(identity, tokens, unitOfWork, requests, azure);
            // Documents use a separate SAS, issued for the "documents" container.
            documents.Download(unitOfWork.DocumentRepository.GetById(SamsPlan), token, await azure.GetSASForContainer(requests, new[] { Sam }, "documents", token));
            Assert.True(documents.IsDownloaded);
            Assert.StartsWith("Behaviour plan for Sam Roe.", File.ReadAllText(plan));
        }

        /// <summary>The app's main page as the view model sees it: remembers the first screen it is sent to or alert it shows.</summary>
        public class MainPageRecorder : DispatchProxy
        {
            /// <summary>
            /// Completes with the first matching call only; TrySetResult ignores later calls.
            /// </summary>
            public readonly TaskCompletionSource<string> Done = new();
            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name.StartsWith("Navigate") || method.Name.StartsWith("Display")) Done.TrySetResult(method.Name);
                // Value-type results get their default value, for example false for bool. Void and
                // reference-type results get null.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }
    }
}
