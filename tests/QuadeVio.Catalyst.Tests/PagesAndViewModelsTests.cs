/*
 * Drives the view models behind the Android app's Forms pages by building them against a per-test
 * UnitOfWork and the shared Autofac container, executing their commands, and checking either the
 * repositories or the call strings a NavigationRecorder collects. The constructor runs a one-time,
 * lock-guarded bootstrap of Forms, the container and the sync singletons. On every run it
 * registers the recorder as IMainPage, toast and cookie service, resets the idiom to phone and
 * clears the SOAP-note flags on AppSingleton. Seeding helpers write each organization, user and
 * student to both the Realm repositories and the Save path, then SignIn replaces the device
 * tokens. Dispose switches the network off, so a test that needs the Internet turns it on itself.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;
using System.Threading;
using Autofac;
using QuadeVio.Catalyst.Auth.Phone;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.StudentSelection.Phone;
using QuadeVio.Catalyst.ViewModels;
using QuadeVio.Catalyst.ViewModels.Auth;
using QuadeVio.Catalyst.ViewModels.Auth.Users;
using QuadeVio.Catalyst.ViewModels.DailyNotes;
using QuadeVio.Catalyst.ViewModels.SessionSettings;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using QuadeVio.Catalyst.ViewModels.StudentSelection;
using Xamarin.Essentials;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using UserStudent = QuadeVio.Catalyst.Core.Domain.UserStudent;
using Xamarin.Forms;
using Xunit;
using static QuadeVio.Catalyst.Tests.AppFixture;
using Realm = QuadeVio.Catalyst.RealmDomain;
using Navigation = QuadeVio.Catalyst.ViewModels.DailyNotes.Navigation;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// The view models of the Forms pages the Android app opens, and their jobs (all but sign-in and sync): each
    /// drives the command its page binds and checks the store or the navigation asked of IMainPage.
    /// IMainPage, the toast and the cookie service are a <see cref="NavigationRecorder"/>.
    /// </summary>
    [Collection("app")]
    public class PagesAndViewModelsTests : IDisposable
    {
        /// <summary>
        /// Lock object for the one-time bootstrap below; xUnit builds a new instance of this class
        /// for every test, so the guard must be static.
        /// </summary>
        static readonly object Gate = new object();
        /// <summary>
        /// Set only after every bootstrap step has finished, so later instances skip it; it is
        /// static and so lasts for the whole test process.
        /// </summary>
        static bool started;

        /// <summary>
        /// One recorder per test; its Calls list is what the navigation and alert assertions
        /// compare against, so each test sees only the calls made since its own constructor ran.
        /// </summary>
        readonly NavigationRecorder main = new NavigationRecorder();
        /// <summary>
        /// Passed into every view model the tests build, so the seeding helpers and the view model
        /// under test read and write the same repositories.
        /// </summary>
        readonly UnitOfWork store = new UnitOfWork();
        /// <summary>
        /// Resolved from the container in the constructor, so the tests and the view models that
        /// resolve IAuthTokenService from it use the same token service.
        /// </summary>
        readonly IAuthTokenService tokens;
        /// <summary>
        /// Fresh ids on every run keep this test's rows apart from rows that earlier tests left in
        /// the repositories.
        /// </summary>
        readonly Guid org = Guid.NewGuid(), user = Guid.NewGuid(), student = Guid.NewGuid();

        public PagesAndViewModelsTests(AppFixture app)
        {
            // Ensures only one instance performs the bootstrap, even if two constructors run at
            // the same time.
            lock (Gate)
            {
                if (!started)
                {
                    // Forms must be initialised before any page or view model touches
                    // Xamarin.Forms services; both arguments are passed as null here.
                    Xamarin.Forms.Forms.Init(null, null);
                    // Fills DependencySingleton's container; every Resolve below, and the C
                    // property, depend on this having run first.
                    DependencySingleton.Instance.Register();
                    // Resolves each sync dependency from the container just registered and hands
                    // it to the singletons in the same order the app starts them.
                    var c = DependencySingleton.Instance.Container;
                    // The services MainApplication starts after the stores.
                    SynchronizationService.Instance.Bootstrap(c.Resolve<ISynchronizationProvider>(), c.Resolve<IUnitOfWork>(), c.Resolve<IAuthTokenService>(),
                        c.Resolve<IDocumentDownloadService>(), c.Resolve<IRequestProvider>(), c.Resolve<IAzureClient>(), c.Resolve<IAnalyticsService>(),
                        c.Resolve<IAzureTokenService>(), c.Resolve<ISyncTokenService>());
                    // Organization sync is initialised after the main synchronization service has
                    // been bootstrapped, with the same provider, token and store instances.
                    OrganizationSyncService.Instance.Initialize(c.Resolve<ISynchronizationProvider>(), c.Resolve<IAuthTokenService>(), c.Resolve<IAnalyticsService>(),
                        c.Resolve<ISyncTokenService>(), c.Resolve<IUnitOfWork>());
                    // Student sync receives the largest set of dependencies, including the Azure
                    // client and the document download service, which are also passed to the
                    // synchronization service.
                    StudentSyncService.Instance.Initialize(c.Resolve<ISynchronizationProvider>(), c.Resolve<IAuthTokenService>(), c.Resolve<IAnalyticsService>(),
                        c.Resolve<ISyncTokenService>(), c.Resolve<IUnitOfWork>(), c.Resolve<IAzureClient>(), c.Resolve<IAzureTokenService>(),
                        c.Resolve<IRequestProvider>(), c.Resolve<IDocumentDownloadService>());
                    // Reached only if all three calls return; if one throws, started stays false
                    // and the next test's constructor tries the whole bootstrap again.
                    started = true;
                }
            }
            // Re-registered on every run, outside the gate, so that DependencyService.Get returns
            // this test's recorder rather than one left behind by an earlier test.
            DependencyService.RegisterSingleton<IMainPage>(main);
            // The same recorder also records toasts; FavouritingAStudentKeepsItOnTheUser expects
            // entries such as "Toast Added to Favorites" in main.Calls.
            DependencyService.RegisterSingleton<IToastMessage>(main);
            DependencyService.RegisterSingleton<ICookieService>(main);
            // Taken through C, the same container the view models resolve from, so tokens written
            // here are the ones they read.
            tokens = C.Resolve<IAuthTokenService>();
            // Starts every test as a phone; tests that need the tablet layout call Tablet()
            // themselves.
            Phone();
            // These AppSingleton values are static, and earlier tests may have set them through
            // the SOAP-note flows; resetting them lets assertions on OriginOfSoapNotePage check
            // only this test's effect.
            AppSingleton.Instance.NavigationIsSoapNoteOpen = false;
            AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.None;
        }

        /// <summary>
        /// Restores the defaults a test may have changed: no network and the phone idiom.
        /// </summary>
        public void Dispose()
        {
            // Leaves the network off, so later tests begin offline unless they set NetworkAccess
            // themselves, as AddingAUserNeedsTheInternet… relies on before its first command.
            Connectivity.NetworkAccess = NetworkAccess.None;
            Phone();
        }

        /// <summary>
        /// Read afresh on each access from the singleton, which the constructor populates during
        /// bootstrap.
        /// </summary>
        static IContainer C => DependencySingleton.Instance.Container;
        static IAnalyticsService Analytics => C.Resolve<IAnalyticsService>();
        /// <summary>
        /// Sets both the Essentials idiom and the Forms idiom, so that both idiom sources agree.
        /// </summary>
        static void Phone() { DeviceInfo.Idiom = DeviceIdiom.Phone; Device.SetIdiom(TargetIdiom.Phone); }
        /// <summary>
        /// Tablet counterpart of Phone; the list view models then take the side-by-side paths, such
        /// as wiring the PIN pad callbacks or opening SOAP notes beside the list.
        /// </summary>
        static void Tablet() { DeviceInfo.Idiom = DeviceIdiom.Tablet; Device.SetIdiom(TargetIdiom.Tablet); }

        #region Seeding

        /// <summary>The organization and its registration, as the sign-in keeps them.</summary>
        void SeedOrganization(Guid organizationId)
        {
            // Saved with AccountStatus.VALID; the PIN page test later overwrites the same id with
            // Expired, Suspended and Active.
            store.OrganizationRepository.Save(new Realm.Organization(organizationId, true, false, 1, "demo", (int)AccountStatus.VALID, null));
            // Both timestamps are the current time, and both trailing ids are Guid.Empty.
            store.RegistrationRepository.Save(new Realm.Registration(organizationId, null, DateTimeOffset.Now, 1, DateTimeOffset.Now, 1, Guid.Empty, Guid.Empty));
        }

        /// <summary>A user of the organization, in the Realm store (user list, PIN) and the SQLite one (teaching, SOAP notes).</summary>
        void SeedUser(Guid id, string first, string last, string pin, Guid? organizationId = null)
        {
            // Defaults to the test's own organization; FetchingTrialData… writes its user by hand
            // because it needs a different organization.
            var o = organizationId ?? org;
            // Positional constructor; the first name, last name, PIN and "Demo School" here
            // reappear in the recorded call, for example "NavigateToPinScreen Ben Ross Demo School
            // 5678 {id} False".
            store.UserRepository.Save(new Realm.User(id, o, true, first, false, last, pin, true, true, false, true, first.ToLowerInvariant(), 0, 0, "Demo School"));
            // CanEditSoapNotes is true for every seeded user, so the SOAP note tests can open the
            // editor for either Tess or Ben.
            Save(new Domain.User { PortalUserId = id, OrganizationId = o, Active = true, FirstName = first, LastName = last, IPadPin = pin, CanEditSoapNotes = true });
        }

        /// <summary>A student assigned to the user and on the device.</summary>
        void SeedStudent(Guid id, string first, string last, bool requireSoapNotes = false, bool teachingSessions = true, Guid? userId = null, bool onDevice = true)
        {
            // Defaults to Tess; AStudentTheUserNoLongerHas… passes a random id so that the student
            // is assigned to someone else.
            var u = userId ?? user;
            // The last two positional arguments are teachingSessions and requireSoapNotes; the
            // selection mode WeightedLeastFrequent is what the session settings page later shows
            // as "Weighted Least Frequent".
            store.StudentRepository.Save(new Realm.Student(id, org, first, last, null, true, 0, false, 60, "", false, false, 3, false, false, 1, 0, 1,
                Guid.Empty, false, (int)MomentumType.Suggested, 0, false, (int)TargetSelectionMode.WeightedLeastFrequent, null, false, 60, 10, 0, false, false, 10,
                false, 2, 10, 3, 2, false, false, false, teachingSessions, requireSoapNotes));
            // Mirrors the Realm student, including BaselineTrialsRequired = 3, which the playlist
            // counts are checked against.
            Save(new Domain.Student { StudentCaseId = id, OrganizationId = org, FirstName = first, LastName = last, Active = true,
                BaselineTrialsRequired = 3, BaselineTrialsPerDay = 1, CorrectionTrials = 1, MomentumType = (int)MomentumType.Suggested,
                SelectionMode = (int)TargetSelectionMode.WeightedLeastFrequent, IsUsingTeachingSessions = teachingSessions, RequireSoapNotes = requireSoapNotes, TimeZone = "" });
            // The assignment record that puts the student in the user's list of available
            // students.
            store.AssignedStudentRepository.Save(new Realm.AssignedStudent(id, u, first, last, null, "batch"));
            // With onDevice false the student stays assigned but unlinked, so
            // ManageStudentsViewModel lists them under AvailableStudents instead of
            // StudentsOnDevice.
            if (onDevice) store.UserStudentRepository.AddStudentToUserId(new UserStudent { StudentId = id, UserId = u });
        }

        /// <summary>The world most jobs start from: the organization, Tess Ward (PIN 1234) signed in, and Ann Lee on the device.</summary>
        void SeedWorld(bool requireSoapNotes = false)
        {
            // Each call below builds on the earlier ones: the organization first, then the user,
            // then the student, then the tokens, then the teaching state.
            SeedOrganization(org);
            SeedUser(user, "Tess", "Ward", "1234");
            SeedStudent(student, "Ann", "Lee", requireSoapNotes);
            // Called after the user exists; it makes Tess the only signed-in user.
            SignIn(user);
            // Points TeachingService at this test's store, so every seeded target and every change
            // the view models make go through the same repositories.
            TeachingService.Instance.Bootstrap(store, C.Resolve<IProgramService>());
            TeachingService.Instance.OrganizationId = org;
            // User and Student are read back from the Realm repositories, so TeachingService holds
            // the objects the seeding just saved.
            TeachingService.Instance.User = store.UserRepository.Get(user);
            // UpdateStudent runs before Student is assigned, and both use the same id.
            TeachingService.Instance.UpdateStudent(user, student);
            TeachingService.Instance.Student = store.StudentRepository.Get(student);
        }

        /// <summary>Replaces the device's tokens with one token per user (a JWT naming the user and organization); the last is signed in.</summary>
        void SignIn(params Guid[] users)
        {
            // Clears tokens left by earlier tests, so GetAuthenticatedUserIds returns exactly the
            // ids passed here.
            tokens.RemoveAllTokens();
            foreach (var id in users)
            {
                // A JWT built without signing credentials, carrying the user id as "sub" and the
                // test organization as "organization_id".
                var jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("sub", id.ToString()), new Claim("organization_id", org.ToString()) }));
                // Blocks until each save completes, so the tokens exist before
                // SetSelectedUserAsLoggedIn runs.
                tokens.Save(id, jwt, "refresh-" + id).Wait();
            }
            // The last id wins; for example, SignIn(other, user) leaves Tess as the logged-in
            // user.
            tokens.SetSelectedUserAsLoggedIn(users.Last()).Wait();
        }

        /// <summary>Signs in at the server stand-in (its sign-in form, then the code for tokens) and keeps the user's tokens as the login page does.</summary>
        void SignInAtServer(string login, Guid userId) => ServerSignIn.SignIn(tokens, login, userId);

        /// <summary>
        /// Builds a DTT target for the test student with ten desired trials and saves it; Name
        /// joins program and status, for example "Math Acquisition".
        /// </summary>
        Target AddTarget(string program, TargetStatus status, int trialCount = 0, string level = null, bool canCollect = false, int baselineCount = 0)
        {
            // TrialCount, MaintenanceLevelName, CanCollectMaintenance and CurrentBaselineCount
            // drive the playlist counts, the maintenance levels and the progress-bar tests.
            var target = new Target { TargetId = Guid.NewGuid(), StudentCaseId = student, Name = program + " " + status, ProgramName = program, TargetKind = (int)TargetKind.DTT, DesiredTrials = 10,
                Status = (int)status, TrialCount = trialCount, MaintenanceLevelName = level, CanCollectMaintenance = canCollect, CurrentBaselineCount = baselineCount };
            Save(target);
            return target;
        }

        /// <summary>
        /// The recorder fills two constructor roles here; tests pass studentCaseId when they read
        /// the chosen student's Playlists or use commands such as favourite, sync or session start.
        /// </summary>
        ListStudentsViewModel StudentList(string studentCaseId = null) => new ListStudentsViewModel(main, store, main, Analytics, C.Resolve<ITrialDataService>(),
            C.Resolve<IProgramService>(), tokens, org, user, studentCaseId);

        #endregion

        #region Users and PIN

        /// <summary>Two users of the device, as the sign-in leaves them.</summary>
        Guid SeedTwoUsers()
        {
            // Ben Ross is created with a fresh id and PIN 5678, beside Tess with PIN 1234.
            var other = Guid.NewGuid();
            SeedOrganization(org);
            SeedUser(user, "Tess", "Ward", "1234");
            SeedUser(other, "Ben", "Ross", "5678");
            // Tess is signed in last and so becomes the logged-in user; both users hold tokens.
            SignIn(other, user);
            return other;
        }

        /// <summary>
        /// setPin and opacity are null on the phone; on the tablet they are wired to the PIN pad
        /// shown beside the list.
        /// </summary>
        ManageUsersViewModel UserList(Action<string, string> setPin = null, Action<double> opacity = null) =>
            new ManageUsersViewModel(main, store, C.Resolve<IAuthService>(), tokens, Analytics, C.Resolve<IRequestProvider>(), setPin, opacity);

        [Fact]
        public void ChoosingARegisteredUserOpensTheirPinPad()
        {
            var other = SeedTwoUsers();
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var vm = UserList();
            // Sorted in the test itself, so the check does not depend on the order the view model
            // lists the users in.
            Assert.Equal(new[] { "Ross", "Ward" }, vm.Users.Select(x => x.LastName).OrderBy(x => x));

            vm.SelectedUser = vm.Users.Single(x => x.UserId == other);
            vm.ListViewItemSelectedCommand.Execute(null);

            // The recorded call carries first name, last name, school, PIN, user id and a final
            // False.
            Assert.Equal($"NavigateToPinScreen Ben Ross Demo School 5678 {other} False", main.WaitFor("NavigateToPinScreen"));
            // Choosing Ben also switches the logged-in token from Tess to Ben.
            Assert.Equal(other, tokens.GetUserId(tokens.GetToken().Result));
        }

        [Fact]
        public void ChoosingAUserOnATabletReadiesThePinPadBeside()
        {
            var other = SeedTwoUsers();
            Tablet();
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // A PIN pad with empty strings for its last five constructor arguments; the user list
            // fills it in through its callbacks.
            var pin = new PinScreenViewModel(C.Resolve<IOrganizationClient>(), C.Resolve<IAuthService>(), store, main, tokens, Analytics, C.Resolve<IRequestProvider>(),
                C.Resolve<IUserClient>(), C.Resolve<ISupportedMobileVersionsClient>(), "", "", "", "", "");
            // Passes the PIN pad's two setters as the list's callbacks, so choosing a user updates
            // the pad rather than navigating.
            var vm = UserList(pin.SetCorrectPinForSelectedUser, pin.SetOpacityForRightSide);
            // The pad stays disabled until a user has been chosen.
            Assert.False(pin.ButtonEnabled);

            vm.SelectedUser = vm.Users.Single(x => x.UserId == other);
            vm.ListViewItemSelectedCommand.Execute(null);

            // Polls, because the callback that enables the pad may run after Execute returns.
            Until(() => pin.ButtonEnabled);
            Assert.True(pin.ButtonEnabled);
            Assert.Equal(1, pin.Opacity);
            // On the tablet, choosing a user readies the pad beside the list instead of navigating
            // to a PIN page.
            Assert.DoesNotContain(main.Calls, x => x.StartsWith("NavigateToPinScreen"));
        }

        [Fact]
        public void RemovingUsersDropsTheirTokensAndTheLastReturnsToLogin()
        {
            var other = SeedTwoUsers();
            // Records an iPad sync time for the organization, so the test can check that it
            // survives while a user remains and is deleted with the last one.
            store.SyncLogRepository.UpdateLastSyncDate(org, SyncLogType.LastIpadSync, DateTime.Now);
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var vm = UserList();
            // Enters manage mode; the button text then reads "Done".
            vm.ManageUsersCommand.Execute(null);
            Assert.Equal("Done", vm.UserManagementState);

            vm.RemoveUserCommand.Execute(vm.Users.Single(x => x.UserId == other));
            // Polls until the removal has gone through before the tokens are checked.
            Until(() => vm.Users.Count == 1);
            Assert.Equal(new[] { user }, tokens.GetAuthenticatedUserIds().Result);
            // With Tess still signed in, the organization's sync log is kept.
            Assert.NotNull(store.SyncLogRepository.GetSyncLog(org, SyncLogType.LastIpadSync));

            // Removing the last user sends the app back to login and clears both the tokens and
            // the sync log.
            vm.RemoveUserCommand.Execute(vm.Users.Single());
            Assert.Equal("ReturnToLoginPage True", main.WaitFor("ReturnToLoginPage"));
            Assert.Empty(tokens.GetAuthenticatedUserIds().Result);
            Assert.Null(store.SyncLogRepository.GetSyncLog(org, SyncLogType.LastIpadSync));
        }

        [Fact]
        public void AddingAUserNeedsTheInternetThenOpensTheLoginToAdd()
        {
            SeedTwoUsers();
            // No network is set before this point, so the first AddUserCommand runs offline.
            var vm = UserList();
            vm.ManageUsersCommand.Execute(null);
            Assert.True(vm.AddUserVisible);

            vm.AddUserCommand.Execute(null);
            // Offline, the command shows the no-Internet alert instead of navigating.
            Assert.Equal("DisplayNoInternetAlert", main.WaitFor("DisplayNoInternetAlert"));
            // Waits 500 ms and expects no ReturnToLoginPage call at all.
            Assert.Null(main.WaitFor("ReturnToLoginPage", 500));

            Connectivity.NetworkAccess = NetworkAccess.Internet;
            vm.AddUserCommand.Execute(null);
            // With the Internet on, the same command returns to login with the flag True.
            Assert.Equal("ReturnToLoginPage True", main.WaitFor("ReturnToLoginPage"));
        }

        /// <summary>The PIN page as MainActivity shows it: a wrong PIN is refused; the right one opens the student list
        /// for an Active organization, while for an Expired or Suspended one the alert says why and the PIN page stays.</summary>
        [Fact]
        public void TheRightPinOpensTheStudentListForAnActiveAccountAndAWrongOneIsRefused()
        {
            SeedWorld();
            // Starts the Android host; the loop opens MainActivity once per account status, with
            // Active last.
            DroidApp.Start();
            try
            {
                foreach (var status in new[] { AccountStatus.Expired, AccountStatus.Suspended, AccountStatus.Active })
                {
                    // Overwrites the organization's status before each open, so each round reads
                    // the status it is testing.
                    store.OrganizationRepository.Save(new Realm.Organization(org, true, false, 1, "demo", (int)status, null));
                    DroidApp.Open<MainActivity>();
                    // Goes through the IMainPage registered at this point rather than through the
                    // recorder field.
                    DependencyService.Get<IMainPage>().NavigateToPinScreen("Tess", "Ward", "Demo School", "1234", user.ToString());
                    var vm = Assert.IsType<PinScreenViewModel>(DroidApp.Page.BindingContext);

                    if (status == AccountStatus.Active)
                    {
                        // The digits 1-2-4-3 differ from Tess's 1234, so the unlock is refused and
                        // the pad clears every dot.
                        foreach (var digit in "1243") vm.DigitCommand.Execute(digit.ToString());
                        vm.UnlockCommand.Execute(null);
                        Assert.Equal("Incorrect PIN. Please try again.", vm.ErrorMessage);
                        Assert.Equal(new[] { "pinScreenEmpty" }, vm.PinImages.Distinct());
                    }
                    // The correct PIN is entered in every round; only the account status decides
                    // what happens next.
                    foreach (var digit in "1234") vm.DigitCommand.Execute(digit.ToString());
                    vm.UnlockCommand.Execute(null);
                    if (status == AccountStatus.Active)
                    {
                        // Polls, because the student list page may appear after UnlockCommand
                        // returns.
                        Until(() => DroidApp.Page is ListStudentsPhone);
                        Assert.IsType<ListStudentsPhone>(DroidApp.Page);
                        Assert.DoesNotContain("Account Locked", DroidApp.Texts);
                    }
                    else
                    {
                        // For Expired and Suspended the alert appears and the PIN page remains the
                        // current page.
                        Until(() => DroidApp.Texts.Contains("Account Locked"));
                        Assert.Contains("Your organization's account is locked. Please contact your administrator.", DroidApp.Texts);
                        Assert.IsType<PinPhonePage>(DroidApp.Page);
                    }
                    // Closes after each round so the next status starts on a fresh activity; the
                    // finally block closes again if an assertion fails partway through.
                    DroidApp.Close();
                }
            }
            finally
            {
                DroidApp.Close();
            }
        }

        [Fact]
        public void TheBackDoorSwitchesEnvironmentClearsTheCacheAndReturnsToLogin()
        {
            // Keeps the stored environment so the finally block can put it back for other tests.
            var before = SecureStorage.GetAsync(ApiKeys.Environment).Result;
            try
            {
                var vm = new BackdoorPageViewModel(main);
                vm.SelectedEnvironment = vm.Environments.Single(x => x.Name == "Staging");
                vm.UpdateEnvironmentCommand.Execute(null);
                // Polls until the new environment has been written to SecureStorage.
                Until(() => SecureStorage.GetAsync(ApiKeys.Environment).Result == ApiKeys.EnvironmentStaging);
                Assert.Equal(ApiKeys.EnvironmentStaging, SecureStorage.GetAsync(ApiKeys.Environment).Result);
                // A fresh view model reads the stored value, which shows that the choice was
                // persisted and not just held in memory.
                Assert.Equal("Staging", new BackdoorPageViewModel(main).SelectedEnvironment.Name);

                vm.ClearCacheCommand.Execute(null);
                vm.ReturnToLoginCommand.Execute(null);
                // Exactly three calls, in this order: deleting the files, the confirmation alert,
                // then returning to login with False.
                Assert.Equal(new[] { "DeleteTempFiles", "DisplayAlert Clear Cache | The downloaded files were removed from this device.", "ReturnToLoginPage False" }, main.Calls);
            }
            finally
            {
                // Removes the key when none existed before; otherwise restores the earlier value.
                if (before == null) SecureStorage.Remove(ApiKeys.Environment); else SecureStorage.SetAsync(ApiKeys.Environment, before).Wait();
            }
        }

        #endregion

        #region Student list and detail

        /// <summary>A student on the device whom the server no longer lists for the user (the licence expired) is taken off the device.</summary>
        [Fact]
        public void AStudentTheUserNoLongerHasIsTakenOffTheDevice()
        {
            SeedWorld();
            var lapsed = Guid.NewGuid();
            // Bo Zed is assigned to another, random user and is not linked to Tess.
            SeedStudent(lapsed, "Bo", "Zed", userId: Guid.NewGuid(), onDevice: false);
            // Links Bo to Tess on the device anyway; building the list should then drop him,
            // because he is not among Tess's assigned students.
            store.UserStudentRepository.AddStudentToUserId(new UserStudent { StudentId = lapsed, UserId = user });

            var vm = StudentList();

            Assert.Equal(new[] { "Lee" }, vm.AllStudents.Select(x => x.Student.LastName));
            // The removal shows both in the list and in the device's user-student links.
            Assert.Equal(new[] { student }, store.UserStudentRepository.GetStudentsByUserId(user));
        }

        [Fact]
        public void SelectingAStudentOpensTheirDetailAndAPendingSoapNoteComesFirst()
        {
            SeedWorld();
            var other = Guid.NewGuid();
            // Bo needs SOAP notes, so the later tablet step has a due note to open first.
            SeedStudent(other, "Bo", "Zed", requireSoapNotes: true);
            var vm = StudentList();
            // Students are listed by last name: Lee, then Zed.
            Assert.Equal(new[] { "Lee", "Zed" }, vm.AllStudents.Select(x => x.Student.LastName));

            vm.StudentSelectedCommand.Execute(vm.AllStudents.First(x => x.Student.LastName == "Lee"));
            // The final "null" is the session group; on the phone, choosing Lee opens the detail
            // for Lee and makes Lee TeachingService's student.
            Assert.Equal($"NavigateToStudentDetail {org} {user} {student} null", main.WaitFor("NavigateToStudentDetail"));
            Assert.Equal(student, TeachingService.Instance.Student.StudentCaseId);

            // On a tablet the detail shows beside the list; leaving a student whose SOAP note is due opens the SOAP notes first.
            Tablet();
            // Starts this list on Bo, whose SOAP note is due.
            vm = StudentList(other.ToString());
            vm.StudentSelectedCommand.Execute(vm.AllStudents.First(x => x.Student.LastName == "Lee"));
            // Choosing Lee while on Bo opens the SOAP notes screen instead of Lee's detail, with
            // the origin StudentList.
            Assert.Equal("NavigateToSoapNotesScreen", main.WaitFor("NavigateToSoapNotesScreen"));
            Assert.Equal(SoapNoteOrigin.StudentList, AppSingleton.Instance.OriginOfSoapNotePage);
            // TeachingService stays on Bo, whose note is to be written.
            Assert.Equal(other, TeachingService.Instance.Student.StudentCaseId);
        }

        [Fact]
        public void FavouritingAStudentKeepsItOnTheUser()
        {
            SeedWorld();
            var vm = StudentList(student.ToString());

            // The first execution adds the student id to the user's favourites string, and a new
            // list shows the student once under FavoriteStudents.
            vm.FavoriteStudentCommand.Execute(null);
            Assert.Contains(student.ToString(), store.UserRepository.GetById(user.ToString()).FavoritesAsString);
            Assert.Single(StudentList().FavoriteStudents, x => x.Student.StudentCaseId == student.ToString());

            vm.FavoriteStudentCommand.Execute(null);
            // The second execution removes it; ?? "" keeps the check working if the string has
            // been left null.
            Assert.DoesNotContain(student.ToString(), store.UserRepository.GetById(user.ToString()).FavoritesAsString ?? "");
            // Each toggle shows its own toast, in order.
            Assert.Equal(new[] { "Toast Added to Favorites", "Toast Removed from Favorites" }, main.Calls);
        }

        [Fact]
        public void LockingReturnsToTheUsersUnlessASoapNoteIsDue()
        {
            SeedWorld();
            // With no SOAP note due, locking records only the navigation to user selection with
            // False.
            StudentList().LockCommand.Execute(null);
            Assert.Equal(new[] { "NavigateToUserSelectionScreen False" }, main.Calls);

            var due = Guid.NewGuid();
            // Adds Bo Zed, who needs SOAP notes, so the next lock has a note due.
            SeedStudent(due, "Bo", "Zed", requireSoapNotes: true);
            StudentList().LockCommand.Execute(null);
            // Locking now opens the SOAP notes for Bo with the origin Lock, instead of returning
            // to the users.
            Assert.Equal("NavigateToSoapNotesScreen", main.Calls.Last());
            Assert.Equal(SoapNoteOrigin.Lock, AppSingleton.Instance.OriginOfSoapNotePage);
            Assert.Equal(due, TeachingService.Instance.Student.StudentCaseId);
        }

        [Fact]
        public void TheStudentDetailListsThePlaylistsWithTheirTargetCounts()
        {
            SeedWorld();
            // Two acquisition targets in Math and Reading, so All Targets counts 2.
            AddTarget("Math", TargetStatus.Acquisition);
            AddTarget("Reading", TargetStatus.Acquisition);
            // Two baseline targets, with counts of 1 and 3; Baseline counts only 1, and the one at
            // 3 matches the student's seeded BaselineTrialsRequired.
            AddTarget("Math", TargetStatus.Baseline, baselineCount: 1);
            AddTarget("Math", TargetStatus.Baseline, baselineCount: 3);
            // Of the two maintenance targets, only one has CanCollectMaintenance, and Maintenance
            // counts 1.
            AddTarget("Math", TargetStatus.Maintenance, canCollect: true);
            AddTarget("Math", TargetStatus.Maintenance);
            // A saved session group named "Morning" becomes a further playlist of kind AllTargets,
            // with an empty count.
            store.SessionGroupRepository.Save(new Realm.SessionGroup(Guid.NewGuid(), student, "Morning", true, true, true, true, true, false, false, false, 0, 1, 0, 0, false, Guid.Empty, null, false));

            var playlists = StudentList(student.ToString()).Playlists;

            // Expected order is Baseline, All Targets, Maintenance, then the saved groups; the
            // group's title is followed by an empty count, which gives "Morning ".
            Assert.Equal(new[] { "Baseline 1", "All Targets 2", "Maintenance 1", "Morning " }, playlists.Select(x => $"{x.Title} {x.Count}"));
            Assert.Equal(new[] { SessionKind.Baseline, SessionKind.AllTargets, SessionKind.Maintenance, SessionKind.AllTargets }, playlists.Select(x => x.SessionKind));
        }

        [Fact]
        public void StartingASessionLoadsThePlaylistsTargetsAndOpensThem()
        {
            SeedWorld();
            var target = AddTarget("Math", TargetStatus.Acquisition, trialCount: 5);
            var vm = StudentList(student.ToString());

            vm.StartTeachingSessionCommand.Execute(vm.Playlists.Single(x => x.Title == "Baseline"));
            // The seeded student has no baseline targets, so starting Baseline only shows the
            // alert and opens nothing.
            Assert.Equal(new[] { "DisplayAlert No Targets | This session has no targets" }, main.Calls);

            vm.StartTeachingSessionCommand.Execute(vm.Playlists.Single(x => x.Title == "All Targets"));
            Assert.Equal("NavigateToTargetScreen", main.Calls.Last());
            // The All Targets playlist runs under the session group id "Teaching".
            Assert.Equal("Teaching", TeachingService.Instance.CurrentSessionGroupId);
            Assert.Equal(new[] { target.TargetId }, TeachingService.Instance.Targets.Select(x => x.TargetId));
            // Starting the session leaves the stored trial count of 5 as it was; compare with the
            // next test.
            Assert.Equal(5, AppSingleton.Repository.Get<Target>(target.TargetId).TrialCount);
        }

        [Fact]
        public void ClearingTheProgressBarsZeroesTheTrialCountsWhenTheSessionStarts()
        {
            SeedWorld();
            var target = AddTarget("Math", TargetStatus.Acquisition, trialCount: 5);
            var vm = StudentList(student.ToString());

            // Clearing the progress bars before the session starts sets the target's stored trial
            // count from 5 to 0.
            vm.ClearProgressBarsCommand.Execute(null);
            vm.StartTeachingSessionCommand.Execute(vm.Playlists.Single(x => x.Title == "All Targets"));

            Assert.Equal(0, AppSingleton.Repository.Get<Target>(target.TargetId).TrialCount);
        }

        [Fact]
        public void FetchingTrialDataKeepsTheServersTrialsForTheStudent()
        {
            // The server stand-in's first organization, its teacher1 and the student Sam Roe, who has two trials there.
            var seedOrg = Guid.Parse("a1000000-0000-4000-8000-000000000001");
            var teacher = Guid.Parse("b1000000-0000-4000-8000-000000000001");
            var sam = Guid.Parse("c1000000-0000-4000-8000-000000000001");
            SeedOrganization(seedOrg);
            // Built by hand because this user belongs to seedOrg, not the test's own organization;
            // "teacher1" fills the same field that SeedUser fills with the lower-cased first name.
            store.UserRepository.Save(new Realm.User(teacher, seedOrg, true, "Ann", false, "Lee", "1234", true, true, false, true, "teacher1", 0, 0, "Demo School"));
            Save(new Domain.User { PortalUserId = teacher, OrganizationId = seedOrg, Active = true, FirstName = "Ann", LastName = "Lee", IPadPin = "1234" });
            store.StudentRepository.Save(new Realm.Student(sam, seedOrg, "Sam", "Roe", "S1", true, 0, false, 60, "", false, false, 3, false, false, 1, 0, 1,
                Guid.Empty, false, 0, 0, false, 0, null, false, 60, 10, 0, false, false, 10, false, 2, 10, 3, 2, false, false, false, true, false));
            Save(new Domain.Student { StudentCaseId = sam, OrganizationId = seedOrg, FirstName = "Sam", LastName = "Roe", Active = true, TimeZone = "" });
            // Obtains real tokens for this user, so the fetch can call the server.
            SignInAtServer("demo.teacher1", teacher);
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // Built directly, because StudentList() always uses the test's own org and user.
            var vm = new ListStudentsViewModel(main, store, main, Analytics, C.Resolve<ITrialDataService>(), C.Resolve<IProgramService>(), tokens, seedOrg, teacher, sam.ToString());

            vm.FetchTrialDataCommand.Execute(null);
            // The text changes as soon as the command starts, before any data arrives.
            Assert.Equal("Fetching...", vm.FetchTrialText);

            // Waits up to 20 seconds for the fetch to complete.
            Until(() => vm.IsFetchComplete, 20000);
            Assert.Equal("Fetch Complete", vm.FetchTrialText);
            // Both trial records from the server must now be in TargetDataRepository.
            Assert.NotNull(store.TargetDataRepository.Get(Guid.Parse("9a000000-0000-4000-8000-000000000101")));
            Assert.NotNull(store.TargetDataRepository.Get(Guid.Parse("9a000000-0000-4000-8000-000000000102")));
        }

        [Fact]
        public void SyncingAStudentIsRefusedWithinFiveMinutesOfTheLastSyncAndWaitsWhenOffline()
        {
            SeedWorld();
            // A sync two minutes ago falls inside the five-minute window, so the refresh is
            // refused with an alert.
            store.SyncLogRepository.UpdateLastSyncDate(student, SyncLogType.StudentTargets, DateTime.Now.AddMinutes(-2));
            var vm = StudentList(student.ToString());

            vm.SyncRefreshCommand.Execute(null);
            Assert.Equal("DisplayAlert Recent Sync | This student's data was synced within the last 5 minutes. Please try again later.", main.WaitFor("DisplayAlert"));

            // Ten minutes ago is outside the window; the refresh then proceeds and stops at the
            // missing network.
            store.SyncLogRepository.UpdateLastSyncDate(student, SyncLogType.StudentTargets, DateTime.Now.AddMinutes(-10));
            vm.SyncRefreshCommand.Execute(null);
            // Polls until the second recorded call, the offline alert, arrives.
            Until(() => main.Calls.Count == 2);
            Assert.StartsWith("DisplayAlert No Internet Connection", main.Calls.Last());
            // The sync text shows that the sync is waiting for a connection.
            Assert.Equal("Syncing. Waiting on Internet Connection", vm.LastSyncDateText);
        }

        #endregion

        #region Managing students

        [Fact]
        public void ManagingStudentsListsSearchesAndRemovesThem()
        {
            SeedWorld();
            // Ava and Leo are assigned to Tess but not on the device, so they are listed as
            // available.
            SeedStudent(Guid.NewGuid(), "Ava", "Diaz", onDevice: false);
            SeedStudent(Guid.NewGuid(), "Leo", "Park", onDevice: false);
            // The list command only navigates; the manage page's view model is built by hand on
            // the next lines.
            StudentList().ManageStudentsClicked.Execute(null);
            Assert.Equal($"NavigateToManageStudents {org} {user}", main.Calls.Single());
            var vm = new ManageStudentsViewModel(main, store, Analytics, org, user);
            // Names read "Last, First"; only Lee is on the device.
            Assert.Equal(new[] { "Lee, Ann" }, vm.StudentsOnDevice.Select(x => x.Name));
            Assert.Equal(new[] { "Diaz, Ava", "Park, Leo" }, vm.AvailableStudents.Select(x => x.Name));

            // "par" finds Park, so the search ignores case.
            vm.SearchText = "par";
            vm.SearchEntryChangedCommand.Execute(null);
            Assert.Equal(new[] { "Park, Leo" }, vm.AvailableStudents.Select(x => x.Name));

            // Clears the search first, so Lee, once removed, shows in the full available list.
            vm.SearchText = "";
            vm.SearchEntryChangedCommand.Execute(null);
            vm.RemoveStudentCommand.Execute(student.ToString());
            // Polls until the removal has gone through.
            Until(() => vm.StudentsOnDevice.Count == 0);
            Assert.Empty(store.UserStudentRepository.GetStudentsByUserId(user));
            // Lee returns to the available list in last-name order: Diaz, Lee, Park.
            Assert.Equal(new[] { "Diaz, Ava", "Lee, Ann", "Park, Leo" }, vm.AvailableStudents.Select(x => x.Name));

            vm.ExitManageStudent.Execute(null);
            // Leaving navigates back to the student list with no student and no session chosen.
            Assert.Equal($"NavigateToListStudents {org} {user} null null", main.Calls.Last());
        }

        [Fact]
        public void AddingAStudentNeedsTheInternetThenDownloadsItOntoTheDevice()
        {
            var seedOrg = Guid.Parse("a1000000-0000-4000-8000-000000000001");
            var teacher = Guid.Parse("b1000000-0000-4000-8000-000000000001");
            var ava = Guid.Parse("c1000000-0000-4000-8000-000000000002");
            // Ava is assigned to the teacher but not on the device; the next line makes sure no
            // link remains from a previous run.
            store.AssignedStudentRepository.Save(new Realm.AssignedStudent(ava, teacher, "Ava", "Diaz", "A2", "batch"));
            store.UserStudentRepository.RemoveStudentFromUser(new UserStudent { StudentId = ava, UserId = teacher });
            SignInAtServer("demo.teacher1", teacher);
            var vm = new ManageStudentsViewModel(main, store, Analytics, seedOrg, teacher);
            var row = vm.AvailableStudents.Single(x => x.StudentCaseId == ava.ToString());

            vm.AddStudentCommand.Execute(ava.ToString());
            // Offline, adding only shows the no-Internet alert and no progress spinner.
            Assert.Equal(new[] { "DisplayNoInternetAlert" }, main.Calls);
            Assert.False(row.ShowProgress);

            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // With the Internet on, the add downloads the student; the wait below allows up to 30
            // seconds.
            vm.AddStudentCommand.Execute(ava.ToString());
            // The row moves when the download reports completion; the link to the user is written just after.
            Until(() => vm.StudentsOnDevice.Any(x => x.StudentCaseId == ava.ToString()) && store.UserStudentRepository.GetStudentsByUserId(teacher).Contains(ava), 30000);
            Assert.Contains(vm.StudentsOnDevice, x => x.StudentCaseId == ava.ToString());
            Assert.Contains(ava, store.UserStudentRepository.GetStudentsByUserId(teacher));
            // The downloaded student is now in the Realm student repository.
            Assert.NotNull(store.StudentRepository.Get(ava));
        }

        #endregion

        #region Session settings and programs

        [Fact]
        public void SessionSettingsAreKeptInTheTeachingStateAndReadBack()
        {
            SeedWorld();
            var list = StudentList(student.ToString());
            // The All Targets and Maintenance playlists send their own group ids, "Teaching" and
            // "Maintenance", with their SessionKind.
            list.NavigateToSessionSettingsCommand.Execute(list.Playlists.Single(x => x.Title == "All Targets"));
            list.NavigateToSessionSettingsCommand.Execute(list.Playlists.Single(x => x.Title == "Maintenance"));
            Assert.Equal(new[] { $"NavigateToSessionSettings {org} {student} {user} Teaching {SessionKind.AllTargets}",
                $"NavigateToSessionSettings {org} {student} {user} Maintenance {SessionKind.Maintenance}" }, main.Calls);
            // Opens the settings for the "Teaching" group; the test calls it twice, before and
            // after saving.
            SessionSettingsViewModel Open() => new SessionSettingsViewModel(store, main, Analytics, org, student, user, "Teaching", SessionKind.Teaching);
            var vm = Open();
            // With nothing saved yet, the page shows the seeded defaults: auto-advance on and
            // Weighted Least Frequent selection.
            Assert.True(vm.AutoAdvanceToggled);
            Assert.Equal("Weighted Least Frequent", vm.SelectionTypes.Single(x => x.IsChecked).Name);

            vm.AutoAdvanceToggled = false;
            vm.MomentumToggled = true;
            vm.MomentumTypeSelectedCommand.Execute(vm.MomentumTypes.Single(x => x.Name == "Random"));
            vm.SelectionTypesSelectedCommand.Execute(vm.SelectionTypes.Single(x => x.Name == "Ordered"));
            // Marks the settings as the default for the session.
            vm.SaveSessionSettingsToggled = true;
            // GoBack both saves the choices to the teaching state and navigates to the detail for
            // the "Teaching" group.
            vm.GoBack.Execute(null);

            var saved = store.TeachingStateRepository.GetState(student).SessionSettings.Single(x => x.SessionGroupId == "Teaching");
            // The saved record holds each change: auto-advance off, momentum probes on, Random,
            // Ordered, and the default flag.
            Assert.Equal((false, true, (int)MomentumType.Random, (int)TargetSelectionMode.Ordered, true),
                (saved.AutoAdvance, saved.MomentumProbes, saved.MomentumType, saved.TargetSelectionMode, saved.IsDefaultSessionSelected));
            Assert.Equal($"NavigateToStudentDetail {org} {user} {student} Teaching", main.Calls.Last());
            // A new view model reads back the saved values rather than the student's defaults.
            vm = Open();
            Assert.Equal((false, true, "Random", "Ordered", true), (vm.AutoAdvanceToggled, vm.MomentumToggled,
                vm.MomentumTypes.Single(x => x.IsChecked).Name, vm.SelectionTypes.Single(x => x.IsChecked).Name, vm.SaveSessionSettingsToggled));
        }

        [Fact]
        public void MaintenanceSettingsAreKeptInTheTeachingStateAndReadBack()
        {
            SeedWorld();
            // Two maintenance targets supply the levels Weekly and Monthly.
            AddTarget("Math", TargetStatus.Maintenance, level: "Weekly");
            AddTarget("Math", TargetStatus.Maintenance, level: "Monthly");
            MaintenanceSettingsViewModel Open() => new MaintenanceSettingsViewModel(store, main, Analytics, "Maintenance", org, student, user);
            var vm = Open();
            // Levels are listed by name and all checked while nothing is saved.
            Assert.Equal(new[] { "Monthly True", "Weekly True" }, vm.MaintenanceLevels.Select(x => $"{x.Name} {x.IsChecked}"));
            Assert.True(vm.AllMaintenanceSelected);

            // Unchecks Monthly and asks for targets not yet probed, which makes
            // AllMaintenanceSelected false in the saved record.
            vm.MaintenanceLevels.Single(x => x.Name == "Monthly").IsChecked = false;
            vm.NotYetProbedSelected = true;
            vm.SaveSessionSettingsToggled = true;
            vm.GoBack.Execute(null);

            var saved = store.TeachingStateRepository.GetState(student).MaintenanceSettings.Single(x => x.MaintenanceGroupId == "Maintenance");
            // The selected levels are stored as one comma-separated string; with only Weekly left
            // it is "Weekly".
            Assert.Equal((false, "Weekly", true), (saved.AllMaintenanceSelected, saved.CommaSeperatedSelectedMaintenanceLevels, saved.IsDefaultMaintenanceSelected));
            Assert.Equal($"NavigateToStudentDetail {org} {user} {student} Maintenance", main.Calls.Single());
            vm = Open();
            // Reopening restores the unchecked Monthly and the not-yet-probed choice.
            Assert.Equal(new[] { "Monthly False", "Weekly True" }, vm.MaintenanceLevels.Select(x => $"{x.Name} {x.IsChecked}"));
            Assert.True(vm.NotYetProbedSelected);

            // Resetting checks every level and AllMaintenanceSelected again.
            vm.ResetToDefaultCommand.Execute(null);
            Assert.True(vm.AllMaintenanceSelected && vm.MaintenanceLevels.All(x => x.IsChecked));
        }

        [Fact]
        public void SelectingProgramsKeepsTheChoiceAndTheSessionRunsOnlyThem()
        {
            SeedWorld();
            AddTarget("Math", TargetStatus.Acquisition);
            // Keeps the Reading target, so the session check at the end can match its id.
            var reading = AddTarget("Reading", TargetStatus.Acquisition);
            AddTarget("Spelling", TargetStatus.Baseline);
            var list = StudentList(student.ToString());
            list.NavigateToPlaylistProgramCommand.Execute(list.Playlists.Single(x => x.Title == "Baseline"));
            // Choosing programs for a playlist first navigates with the playlist's group id and
            // kind.
            Assert.Equal($"NavigateToSelectProgram {org} {user} Baseline {SessionKind.Baseline}", main.Calls.Single());
            SelectProgramViewModel Open(string playlist, SessionKind kind) => new SelectProgramViewModel(main, store, org, user, playlist, kind, C.Resolve<IProgramService>());
            // The Baseline playlist offers only the baseline program, Spelling.
            Assert.Equal(new[] { "Spelling" }, Open("Baseline", SessionKind.Baseline).Programs.Select(x => x.ProgramName));
            var vm = Open("Teaching", SessionKind.AllTargets);
            // All Targets lists Math and Reading, both checked by default.
            Assert.Equal(new[] { "Math True", "Reading True" }, vm.Programs.Select(x => $"{x.ProgramName} {x.IsChecked}"));

            foreach (var program in vm.Programs) program.IsChecked = false;
            vm.ExitSelectProgramCommand.Execute(null);
            // With no program checked, leaving shows the validation error and navigates nowhere,
            // so the only call is still the first one.
            Assert.True(vm.IsErrorValidationVisibile);
            Assert.Single(main.Calls);

            vm.Programs.Single(x => x.ProgramName == "Reading").IsChecked = true;
            // Checking any program hides the error again.
            Assert.False(vm.IsErrorValidationVisibile);
            vm.ExitSelectProgramCommand.Execute(null);
            Assert.Equal($"NavigateToStudentDetail {org} {user} {student} Teaching", main.Calls.Last());
            // A new view model shows the saved choice: Math unchecked and Reading checked.
            Assert.Equal(new[] { "Math False", "Reading True" }, Open("Teaching", SessionKind.AllTargets).Programs.Select(x => $"{x.ProgramName} {x.IsChecked}"));

            list.StartTeachingSessionCommand.Execute(list.Playlists.Single(x => x.Title == "All Targets"));
            // The session then loads only the checked program's target.
            Assert.Equal(new[] { reading.TargetId }, TeachingService.Instance.Targets.Select(x => x.TargetId));
        }

        #endregion

        #region SOAP notes

        /// <summary>
        /// Entry ids kept as fields, so that tests can find the text and numeric controls of any
        /// seeded form through GetControl.
        /// </summary>
        readonly Guid textEntry = Guid.NewGuid(), numberEntry = Guid.NewGuid();

        /// <summary>
        /// A SOAP note template of the organization: a header, a required text question and a numeric
        /// question from 0 to 60, also required (the form builder's entries); and, when asked, a saved note of Tess's.
        /// </summary>
        (Guid Template, Guid Form, Guid Response) SeedSoapNote(bool withNote = true, string name = "Daily SOAP note")
        {
            var template = Guid.NewGuid();
            var form = Guid.NewGuid();
            // The template links the organization to the form by id; its name is used to sort
            // templates in the chooser test.
            store.SoapNoteTemplateRepository.Save(new Realm.SoapNoteTemplates(template, org, form, name, false, false));
            // All form rows are dated ten days ago.
            var old = DateTime.UtcNow.AddDays(-10);
            // Type 1 gives the "Session" header, which has no answer; the two Type 0 entries are
            // the required questions, ordered by SortOrder.
            Save(new FormEntries { FormEntryId = Guid.NewGuid(), FormId = form, Type = 1, Text = "Session", SortOrder = 0, DateLastUpdated = old, OrganizationId = org },
                 new FormEntries { FormEntryId = textEntry, FormId = form, Type = 0, Text = "Summary", SortOrder = 1, IsRequired = true, FormAnswerName = "TextArea", DateLastUpdated = old, OrganizationId = org },
                 new FormEntries { FormEntryId = numberEntry, FormId = form, Type = 0, Text = "Minutes", SortOrder = 2, IsRequired = true, FormAnswerName = "Numeric", DateLastUpdated = old, OrganizationId = org },
                 new FormEntryParameters { Id = Guid.NewGuid(), FormEntryId = numberEntry, FormId = form, Name = "Min", Value = "0", DateLastUpdated = old },
                 new FormEntryParameters { Id = Guid.NewGuid(), FormEntryId = numberEntry, FormId = form, Name = "Max", Value = "60", DateLastUpdated = old });
            // The response id is returned even when no note is saved.
            var response = Guid.NewGuid();
            if (withNote)
            {
                // The note is dated a day ago, and its DateLastUpdated is a minute earlier than
                // its response time.
                var at = DateTime.UtcNow.AddDays(-1);
                Save(new SoapNoteResponse { SoapNoteResponseId = response, FormResponseId = response, SoapNoteTemplateId = template, FormId = form, OrganizationId = org,
                        StudentCaseId = student, PortalUserId = user, TherapistName = "Tess Ward", ResponseTimeStampUtc = at, DateLastUpdated = at.AddMinutes(-1) },
                     new FormResponseAnswers { FormResponseAnswerId = Guid.NewGuid(), FormResponseId = response, FormEntryId = textEntry, Answer = "Calm morning", ResponseTimeStampUtc = at },
                     new FormResponseAnswers { FormResponseAnswerId = Guid.NewGuid(), FormResponseId = response, FormEntryId = numberEntry, Answer = "30", ResponseTimeStampUtc = at });
            }
            return (template, form, response);
        }

        /// <summary>
        /// Builds the note list for whoever is TeachingService's current user, which SeedWorld sets
        /// to Tess.
        /// </summary>
        List<SoapNoteListViewModel> Notes() => SoapNoteDataViewModel.BuildNotes(TeachingService.Instance.User, student, store, Analytics, org);

        [Fact]
        public void TheSoapNoteListShowsTheNotesAndTheChosenOnesAnswers()
        {
            SeedWorld();
            var soap = SeedSoapNote();
            SoapNoteListViewModel edited = null;

            // This overload takes an edit callback with two arguments; the callback records the
            // note it is given.
            var tablet = new SoapNoteViewModel(store, Analytics, org, TeachingService.Instance.User, Notes(), (n, i) => edited = n, () => { }, () => { }, student, () => { }, () => { });

            // With a single note, the view model selects that note and shows its therapist name.
            Assert.Equal(soap.Response, tablet.SelectedNote.SoapNoteResponseId);
            Assert.Equal("Tess Ward", tablet.Name);
            Assert.True(tablet.EditButtonVisible);
            // The header row has an empty answer, and the two questions show their saved answers
            // in sort order.
            Assert.Equal(new[] { "Session:", "Summary:Calm morning", "Minutes:30" }, tablet.SoapNoteObjects.Select(x => $"{x.Label}:{x.Answer}"));
            tablet.EditCommand.Execute(null);
            Assert.Equal(soap.Response, edited.SoapNoteResponseId);

            // The phone list opens the chosen note's summary, which shows it again.
            var summaries = 0;
            // This overload counts how many times the summary callback runs.
            var phone = new SoapNoteViewModel(store, Analytics, org, TeachingService.Instance.User, Notes(), () => { }, student, () => { }, () => summaries++, () => { });
            // Choosing a note in this list runs the summary callback once.
            phone.SelectedNote = phone.SoapNoteItems.Single();
            Assert.Equal(1, summaries);
            // This overload is passed null for one callback; it still starts with the saved note
            // selected.
            var summary = new SoapNoteViewModel(store, Analytics, org, TeachingService.Instance.User, Notes(), (n, i) => { }, () => { }, null, student, () => { }, () => { });
            Assert.Equal(soap.Response, summary.SelectedNote.SoapNoteResponseId);
        }

        [Fact]
        public void ChoosingATemplateSelectsItsFormAndStartsTheNote()
        {
            SeedWorld();
            var first = SeedSoapNote(false, "A first");
            var second = SeedSoapNote(false, "B second");
            // Sorted by name, so "A first" comes before "B second".
            var templates = SoapNoteDataViewModel.BuildSoapNoteTemplates(store, Analytics, org).OrderBy(x => x.Name).ToList();
            var created = 0;
            var list = new SoapNoteViewModel(() => { }, () => { });
            SoapNoteTemplatesModalViewModel modal = null;
            // modal is declared first so that the hide callback can refer to it; the callback
            // hides the chooser once a template is picked.
            modal = new SoapNoteTemplatesModalViewModel(templates, () => created++, () => modal.HideTemplateModal(), list);
            modal.ShowTemplateModal();
            // Showing the chooser hides the note list behind it.
            Assert.False(list.NoteListVisible);

            modal.SelectedTemplate = modal.TemplateItems.Single(x => x.Name == "B second");

            // Picking a template stores its form and template ids in static properties of
            // SoapNoteTemplateViewModel, which the note editor reads.
            Assert.Equal((second.Form, second.Template), (SoapNoteTemplateViewModel.SelectedFormId, SoapNoteTemplateViewModel.SelectedTemplateId));
            // The selection also runs the create callback once, hides the chooser and shows the
            // note list again.
            Assert.Equal(1, created);
            Assert.False(modal.ShowModal);
            Assert.True(list.NoteListVisible);
        }

        [Fact]
        public void OnlyTheAuthorCanEditASoapNote()
        {
            SeedWorld();
            var soap = SeedSoapNote();
            var other = Guid.NewGuid();
            SeedUser(other, "Ben", "Ross", "5678");
            var note = Notes().Single();
            // Opens the note list as Ben, so the selected note is Tess's note seen by someone
            // else.
            var item = new SoapNoteViewModel(store, Analytics, org, store.UserRepository.Get(other), Notes(), (n, i) => { }, () => { }, () => { }, student, () => { }, () => { }).SelectedNote;
            Assert.Equal(soap.Response, item.SoapNoteResponseId);
            var errors = new List<string>();
            // An editor for Tess's note, opened as Ben; the last callback collects error messages.
            var edit = new CreateEditSoapNoteViewModel(store, Analytics, item, note, student, org, item.SoapNoteTemplateId, item.FormId, other, (t, m) => { }, () => { }, "en_US", (t, m) => errors.Add(m));
            // Loads the saved answers into the controls before one of them is changed.
            edit.UpdateControlsAndControlKeys(note.Answers, false, note.ResponseTimestampUTC);

            edit.GetControl(textEntry).Answer = "Changed";
            edit.SaveCommand.Execute(null);

            // Saving is refused with this single message, and the stored answer remains "Calm
            // morning".
            Assert.Equal(new[] { "Cannot edit a SOAP note you did not create" }, errors);
            Assert.Equal("Calm morning", store.FormResponseAnswerRepository.GetFormResponseAnswers(soap.Response).Single(x => x.FormEntryId == textEntry).Answer);
        }

        [Fact]
        public void SoapFieldControlsKeepTheAnswersTheirInputsGive()
        {
            // One parameter that lists three choices, separated by commas.
            var choices = new[] { new FormEntryParameters { Name = "Choices", Value = "Home,School,Clinic" } };
            // Builds a control of the given type with its entry's label "Q" and an optional
            // starting answer and parameters.
            SoapNoteControlsViewModel Control(CustomControl type, string answer = "", IList<FormEntryParameters> parameters = null) =>
                new SoapNoteControlsViewModel(Guid.NewGuid(), type.ToString(), "Q", answer, type, true, null, parameters, false);

            var single = Control(CustomControl.SingleSelect);
            single.BuildSelectList(choices);
            // Selecting the second choice, at index 1, makes "School" the answer and gives its row
            // the checked image.
            single.SelectedItemCommand.Execute(single.CheckboxItems[1]);
            Assert.Equal(("School", "circlechecked.png"), (single.Answer, single.CheckboxItems[1].ImageUrl));

            var multi = Control(CustomControl.Multiselect);
            multi.BuildSelectList(choices);
            // Selecting 0, 2 and then 0 again ticks Home, ticks Clinic, then unticks Home, so the
            // answer is "Clinic".
            foreach (var i in new[] { 0, 2, 0 }) multi.SelectedItemCommand.Execute(multi.CheckboxItems[i]);
            Assert.Equal("Clinic", multi.Answer);
            multi.SelectedItemCommand.Execute(multi.CheckboxItems[1]);
            // Adding School gives "Clinic, School", separated by a comma and a space.
            Assert.Equal("Clinic, School", multi.Answer);

            var number = Control(CustomControl.Numeric);
            number.Answer = "lots";
            // Text that is not a number is rejected: the answer is emptied and an error is shown.
            Assert.Equal(("", "Must be a valid number"), (number.Answer, number.ErrorMessage));

            var slider = Control(CustomControl.Slider, "7", new[] { new FormEntryParameters { Name = "Min", Value = "0" }, new FormEntryParameters { Name = "Max", Value = "10" } });
            // Reads Min and Max from the parameters and the starting answer "7" into the slider.
            slider.UpdateSlider();
            Assert.Equal((0d, 10d, 7d), (slider.Min, slider.Max, slider.SliderValue));
            slider.SliderValue = 3;
            // Moving the slider writes its value back to the answer as text.
            Assert.Equal("3", slider.Answer);

            var date = Control(CustomControl.Date);
            // The date text is kept as the answer unchanged.
            date.DateSelectedCommand.Execute("03/04/2024");
            Assert.Equal("03/04/2024", date.Answer);

            var time = Control(CustomControl.Time);
            time.TimePickerPropertyChangedCommand.Execute("13:30");
            // The answer is 13:30 in the current culture's short time format, and SnTime holds the
            // same time as a TimeSpan.
            Assert.Equal(new DateTime(1, 1, 1, 13, 30, 0).ToShortTimeString(), time.Answer);
            Assert.Equal(new TimeSpan(13, 30, 0), time.SnTime);
        }

        [Fact]
        public void TheSignatureIsCapturedAsTheAnswerOfItsControl()
        {
            SeedWorld();
            var soap = SeedSoapNote(false);
            var signatureEntry = Guid.NewGuid();
            // The custom entry identifier marks this entry as a signature, and it becomes a
            // control of type Signature.
            Save(new FormEntries { FormEntryId = signatureEntry, FormId = soap.Form, Type = 0, Text = "Sign", SortOrder = 3, IsRequired = true,
                CustomEntryIdentifier = SOAPNoteCustomEntryIdentifiers.SIGNATURE, DateLastUpdated = DateTime.UtcNow.AddDays(-10), OrganizationId = org });
            SoapNoteControlsViewModel shown = null;
            // This overload creates a new note; its last callback receives the control whose
            // signature is being captured.
            var vm = new CreateEditSoapNoteViewModel(store, Analytics, org, student, user, soap.Form, "Tess Ward", soap.Template, (t, m) => { }, () => { }, "en_US", (t, m) => { }, c => shown = c);
            // Called with null answers, so every control starts empty.
            vm.UpdateControlsAndControlKeys(null, false, null);
            var signature = vm.GetControl(signatureEntry);
            Assert.Equal(CustomControl.Signature, signature.ControlType);

            signature.CaptureCommand.Execute(null);
            // Capturing shows the drawing overlay, hides the form and remembers which control the
            // signature belongs to.
            Assert.Equal((true, false, signatureEntry), (vm.ShowOverlay, vm.ShowForm, vm.SignatureControlId));
            Assert.Same(signature, shown);

            // The stroke string is stored as the signature control's answer only once the
            // signature is saved.
            vm.StrokeCompletedCommand.Execute("iVBORw0KGgo=");
            vm.SaveSignatureCommand.Execute(null);
            // Saving moves the stroke into the answer, closes the overlay and shows the form
            // again.
            Assert.Equal(("iVBORw0KGgo=", false, true), (signature.Answer, vm.ShowOverlay, vm.ShowForm));

            signature.CaptureCommand.Execute(null);
            vm.ClearCompletedCommand.Execute(null);
            // After clearing, the signature's answer is empty.
            vm.ClearCompletedCommand.Execute(null);
            Assert.Equal("", signature.Answer);
        }

        #endregion

        #region Daily notes

        [Fact]
        public void CancellingADailyNoteEditAsksThenRestoresTheDraft()
        {
            SeedWorld();
            // A draft by Tess, which she will edit.
            store.NoteRepository.CreateDraft(Guid.NewGuid(), student, "Plan", "Before", user, "Tess Ward", 0);
            // A draft by another therapist, which the list does not show.
            store.NoteRepository.CreateDraft(Guid.NewGuid(), student, "Theirs", "Hidden", Guid.NewGuid(), "Ben Ross", 0);
            AlertProperties alert = null;
            var moves = new List<string>();
            // Navigation callbacks record each move as "list" or "edit", and ShowAlert keeps the
            // alert so the test can press its button.
            var vm = new DailyNotesListViewModel(new Navigation { DisplayMode = DisplayModeEnum.ListAndDetail, ToList = () => moves.Add("list"), ToEdit = () => moves.Add("edit"),
                ShowAlert = a => alert = a }, new UserData { StudentCaseId = student, TherapistId = user, TherapistName = "Tess Ward" });
            Assert.Equal(new[] { "Plan" }, vm.Notes.Select(x => x.Title));

            vm.SelectedNote = vm.Notes.Single();
            // Editing, changing the body, then cancelling asks for confirmation before anything is
            // discarded.
            vm.EditNoteCommand.Execute(null);
            vm.SelectedNote.Body = "After";
            vm.CancelCommand.Execute(null);
            Assert.Equal("Discard changes?", alert.Title);
            // The right button confirms the discard.
            alert.RightButtonAction();

            // Both the view model and the repository keep "Before", and the moves go from edit
            // back to list.
            Assert.Equal("Before", vm.SelectedNote.Body);
            Assert.Equal("Before", store.NoteRepository.GetNotes(student).Single(x => x.Title == "Plan").Body);
            Assert.Equal(new[] { "edit", "list" }, moves);
        }

        #endregion
    }
}
