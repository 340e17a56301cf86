/*
 * Exercises the student list and manage-students pages and three view models (the two list pages,
 * the PIN screen and the list-students view model) against the shared dependency container. Each
 * test works with a recording navigation object and a unit of work seeded with one organization,
 * one teacher and two students. The constructor registers the container once under a lock and
 * bootstraps the synchronization service. It swaps this test's recorder in as main page and toast,
 * then writes the teacher and students both as Realm records and through Save. Tests build a page
 * or view model and assert on visible labels, view-model lists or recorded calls. Dispose resets
 * the idiom and network access that tests change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.StudentSelection.Phone;
using QuadeVio.Catalyst.StudentSelection.Tablet;
using QuadeVio.Catalyst.ViewModels.Auth;
using QuadeVio.Catalyst.ViewModels.StudentSelection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static QuadeVio.Catalyst.Tests.AppFixture;
using Realm = QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// The jobs of the student screens that <see cref="PagesAndViewModelsTests"/> leaves out: folding the favourites
    /// and the other students on the list pages, a favourite kept when the PIN refreshes the user from the server, and a
    /// session started from one of the student's own session groups.
    /// </summary>
    [Collection("app")]
    public class StudentScreensTests : IDisposable
    {
        /// <summary>
        /// Serves as both IMainPage and IToastMessage for this test; assertions read its Calls and
        /// the result of WaitFor.
        /// </summary>
        readonly NavigationRecorder main = new NavigationRecorder();
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own unit of work
        /// here and new Guids on the next line.
        /// </summary>
        readonly UnitOfWork store = new UnitOfWork();
        /// <summary>
        /// Fresh ids per test, so records seeded by one test cannot be mistaken for another's by
        /// id.
        /// </summary>
        readonly Guid org = Guid.NewGuid(), user = Guid.NewGuid(), ann = Guid.NewGuid(), bo = Guid.NewGuid();

        /// <summary>
        /// The order matters: Forms and the container first, then the sync service that resolves
        /// from it, then this test's recorder, then the seed data.
        /// </summary>
        public StudentScreensTests(AppFixture app)
        {
            // Locking on one shared object keeps two constructors from both seeing a null
            // container and registering it twice.
            lock (typeof(DependencySingleton))
            {
                Forms.Init(null, null);
                // Registers only on the first run; later test instances reuse the same container.
                if (DependencySingleton.Instance.Container == null) DependencySingleton.Instance.Register();
                // The sync service MainApplication starts after the stores (the PIN pad counts its unsynced items).
                SynchronizationService.Instance.Bootstrap(C.Resolve<ISynchronizationProvider>(), C.Resolve<IUnitOfWork>(), C.Resolve<IAuthTokenService>(),
                    C.Resolve<IDocumentDownloadService>(), C.Resolve<IRequestProvider>(), C.Resolve<IAzureClient>(), C.Resolve<IAnalyticsService>(),
                    C.Resolve<IAzureTokenService>(), C.Resolve<ISyncTokenService>());
            }
            // Registered per test so that calls resolved through DependencyService for these two
            // interfaces reach this test's recorder.
            DependencyService.RegisterSingleton<IMainPage>(main);
            DependencyService.RegisterSingleton<IToastMessage>(main);
            // Cleared so that a value set by an earlier test in the collection does not carry into
            // this one.
            AppSingleton.Instance.NavigationIsSoapNoteOpen = false;

            // The teacher exists twice with the same id, organization and PIN: as a Realm user in
            // this store and as a domain user through Save.
            store.UserRepository.Save(new Realm.User(user, org, true, "Tess", false, "Ward", "1234", true, true, false, true, "tess", 0, 0, "Demo School"));
            Save(new Domain.User { PortalUserId = user, OrganizationId = org, Active = true, FirstName = "Tess", LastName = "Ward", IPadPin = "1234" });
            // Both students get the same seeding, so the list pages have exactly the labels "Lee,
            // Ann" and "Zed, Bo" that StudentsShown looks for.
            foreach (var (id, first, last) in new[] { (ann, "Ann", "Lee"), (bo, "Bo", "Zed") })
            {
                store.StudentRepository.Save(new Realm.Student(id, org, first, last, null, true, 0, false, 60, "", false, false, 3, false, false, 1, 0, 1,
                    Guid.Empty, false, 0, 0, false, 0, null, false, 60, 10, 0, false, false, 10, false, 2, 10, 3, 2, false, false, false, true, false));
                Save(new Domain.Student { StudentCaseId = id, OrganizationId = org, FirstName = first, LastName = last, Active = true, TimeZone = "" });
                // The link from teacher to student, without which the student would not be among
                // this teacher's students.
                store.UserStudentRepository.AddStudentToUserId(new Core.Domain.UserStudent { StudentId = id, UserId = user });
            }
        }

        public void Dispose()
        {
            // Tests may switch to tablet or turn the network on; both are put back so the next
            // test starts on a phone with no network access.
            Tablet(false);
            Connectivity.NetworkAccess = NetworkAccess.None;
        }

        /// <summary>
        /// The container that the constructor registers; null until then.
        /// </summary>
        static IContainer C => DependencySingleton.Instance.Container;

        /// <summary>
        /// Sets both the Xamarin.Essentials idiom and the Forms idiom so that code reading either
        /// one sees the same device kind.
        /// </summary>
        static void Tablet(bool tablet)
        {
            Xamarin.Essentials.DeviceInfo.Idiom = tablet ? Xamarin.Essentials.DeviceIdiom.Tablet : Xamarin.Essentials.DeviceIdiom.Phone;
            Device.SetIdiom(tablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
        }

        /// <summary>
        /// Depth-first: the element itself, then each logical child's subtree in order, so labels
        /// come out in the order the page holds them.
        /// </summary>
        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>Whether the element and every element holding it are visible, as the page shows it.</summary>
        static bool Shown(Element element) => element is not VisualElement v || (v.IsVisible && (v.Parent == null || Shown(v.Parent)));

        /// <summary>A tap on the header labelled <paramref name="text"/>: its own tap, or the one of the layout holding it.</summary>
        static void TapHeader(Page page, string text)
        {
            // Single throws when the header is missing or appears twice, so the test fails here
            // rather than tapping the wrong thing.
            Element at = All(page).OfType<Label>().Single(x => x.Text == text);
            while (at is View view && !view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) at = at.Parent;
            // The loop climbs from the label to the first ancestor with a tap recognizer and fires
            // each of its taps. If no View up the chain has one, the loop ends on a non-View or
            // null, and this line throws.
            foreach (var tap in ((View)at).GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped((View)at);
        }

        /// <summary>
        /// Only the two seeded students are looked for, so other labels on the page do not affect
        /// the arrays compared.
        /// </summary>
        static string[] StudentsShown(Page page) =>
            All(page).OfType<Label>().Where(x => Shown(x) && (x.Text == "Lee, Ann" || x.Text == "Zed, Bo")).Select(x => x.Text).ToArray();

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheFavouritesAndTheOtherStudentsFoldAndUnfoldUnderTheirHeaders(bool tablet)
        {
            // The idiom is set before the page is built, so the page lays itself out for that
            // device.
            Tablet(tablet);
            // Making Ann a favourite puts her under "Favorites", while Bo stays under "All
            // Students".
            store.UserRepository.AddStudentToUserFavorite(user, ann.ToString());
            Page page = tablet ? new ListStudentsTablet(org, user) : new ListStudentsPhone(org, user);
            page.SendAppearing();
            // Both sections start unfolded, Ann's section first.
            Assert.Equal(new[] { "Lee, Ann", "Zed, Bo" }, StudentsShown(page));

            // Folding Favorites hides Ann only; the next assertion checks that the header itself
            // stays visible.
            TapHeader(page, "Favorites");
            Assert.Equal(new[] { "Zed, Bo" }, StudentsShown(page));
            Assert.True(Shown(All(page).OfType<Label>().Single(x => x.Text == "Favorites")));

            // With both sections folded, neither student label is shown.
            TapHeader(page, "All Students");
            Assert.Empty(StudentsShown(page));

            // Tapping each header a second time unfolds it, giving the first picture again.
            TapHeader(page, "Favorites");
            TapHeader(page, "All Students");
            Assert.Equal(new[] { "Lee, Ann", "Zed, Bo" }, StudentsShown(page));
        }

        [Fact]
        public void ThePhonesManageStudentsSearchFiltersTheStudentsAvailableForDownload()
        {
            // Two students assigned to the teacher but not yet on the device; they are what the
            // manage page offers for download.
            foreach (var (first, last) in new[] { ("Ava", "Diaz"), ("Leo", "Park") })
                store.AssignedStudentRepository.Save(new Realm.AssignedStudent(Guid.NewGuid(), user, first, last, null, "batch"));
            var page = new ManageStudentsPhone(org, user);
            page.SendAppearing();

            // Only the entry's Text is set; the assertion relies on that text reaching the view
            // model, where "par" keeps "Park, Leo" and drops "Diaz, Ava".
            All(page).OfType<Entry>().Single(x => x.Placeholder == "Search...").Text = "par";

            Assert.Equal(new[] { "Park, Leo" }, ((ManageStudentsViewModel)page.BindingContext).AvailableStudents.Select(x => x.Name));
        }

        /// <summary>The manage students page, hidden by another screen (its fragment pauses) and shown again (it resumes),
        /// comes back with its search bound to the page's view model.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheManageStudentsPageComesBackWhenItsFragmentResumes(bool tablet)
        {
            Tablet(tablet);
            store.AssignedStudentRepository.Save(new Realm.AssignedStudent(Guid.NewGuid(), user, "Leo", "Park", null, "batch"));
            ContentPage page = tablet ? new ManageStudentsTablet(org, user) : new ManageStudentsPhone(org, user);
            // CreateSupportFragment hosts the Forms page in an Android fragment; resume, pause,
            // then resume again imitates hiding the page behind another screen and showing it once
            // more.
            var fragment = (EmbeddedSupportFragment)page.CreateSupportFragment(null);
            fragment.OnResume();
            fragment.OnPause();
            fragment.OnResume();

            // SingleOrDefault plus NotNull gives a clear failure if the search entry is gone after
            // the resume, instead of an exception from Single.
            var search = All(page).OfType<Entry>().SingleOrDefault(x => x.Placeholder == "Search...");
            Assert.NotNull(search);
            search.Text = "par";
            Assert.Equal(new[] { "Park, Leo" }, ((ManageStudentsViewModel)page.BindingContext).AvailableStudents.Select(x => x.Name));
        }

        [Fact]
        public void AFavouriteOutlastsTheRefreshOfTheUserWhenThePinUnlocks()
        {
            // teacher1 of the server stand-in, registered on this device, with Sam as a favourite.
            var seedOrg = Guid.Parse("a1000000-0000-4000-8000-000000000001");
            // The teacher and student ids are written out in full so that they match the records
            // the server returns for this sign-in.
            var teacher = Guid.Parse("b1000000-0000-4000-8000-000000000001");
            var sam = Guid.Parse("c1000000-0000-4000-8000-000000000001").ToString();
            var tokens = C.Resolve<IAuthTokenService>();
            // A registration for the organization, saved before the unlock runs.
            store.RegistrationRepository.Save(new Realm.Registration(seedOrg, null, DateTimeOffset.Now, 1, DateTimeOffset.Now, 1, Guid.Empty, Guid.Empty));
            // The local record carries "Old School", so the assertion on "Demo School" shows the
            // unlock replaced the user with the server's copy.
            store.UserRepository.Save(new Realm.User(teacher, seedOrg, true, "Ann", false, "Lee", "1234", true, true, false, true, "teacher1", 0, 0, "Old School"));
            store.UserRepository.AddStudentToUserFavorite(teacher, sam);
            // Signs in through the app's token service, so the refresh made by the unlock is
            // authorized.
            ServerSignIn.SignIn(tokens, "demo.teacher1", teacher);
            // Network access is on so that the unlock can reach the server; Dispose sets it back
            // to none.
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var pin = new PinScreenViewModel(C.Resolve<IOrganizationClient>(), C.Resolve<IAuthService>(), store, main, tokens, C.Resolve<IAnalyticsService>(),
                C.Resolve<IRequestProvider>(), C.Resolve<IUserClient>(), C.Resolve<ISupportedMobileVersionsClient>(), "Ann", "Lee", "Old School", "1234", teacher.ToString());

            // The PIN is entered one digit at a time through DigitCommand, as the pad's buttons
            // do, before UnlockCommand runs.
            foreach (var digit in "1234") pin.DigitCommand.Execute(digit.ToString());
            pin.UnlockCommand.Execute(null);

            // Waits up to 30000 ms for the navigation, since the refresh goes over the network.
            // The two trailing nulls are the call's last two arguments as the recorder prints
            // them.
            Assert.Equal($"NavigateToListStudents {seedOrg} {teacher} null null", main.WaitFor("NavigateToListStudents", 30000));
            // The server's organization name replaced the local one, yet the favourite saved
            // before the unlock is still on the refreshed user.
            Assert.Equal("Demo School", store.UserRepository.GetById(teacher.ToString()).OrgName);
            Assert.Equal(sam, store.UserRepository.GetById(teacher.ToString()).FavoritesAsString);
        }

        [Fact]
        public void StartingOneOfTheStudentsSessionGroupsOpensTheTargetScreenWithItsTargetsOnly()
        {
            // The two targets differ only in name and program; both are DTT targets in acquisition
            // for Ann, with 10 desired trials.
            Target AddTarget(string program) => new Target { TargetId = Guid.NewGuid(), StudentCaseId = ann, Name = program + " target", ProgramName = program,
                TargetKind = (int)TargetKind.DTT, DesiredTrials = 10, Status = (int)TargetStatus.Acquisition };
            var math = AddTarget("Math");
            var reading = AddTarget("Reading");
            var group = Guid.NewGuid();
            // The session group and its one target, as the student's sync keeps them: in both stores.
            Save(math, reading, new SessionGroup { SessionGroupId = group, StudentCaseId = ann, Name = "Morning", RunMonday = true },
                new SessionGroupAssignment { SessionGroupAssignmentId = Guid.NewGuid(), SessionGroupId = group, TargetId = reading.TargetId, OrderNumber = 1 });
            // The Realm copy of the same group, so the list's playlists (read from this store)
            // include "Morning".
            store.SessionGroupRepository.Save(new Realm.SessionGroup(group, ann, "Morning", true, true, true, true, true, false, false, false, 0, 1, 0, 0, false, Guid.Empty, null, false));
            // The recorder is passed in two places, so both its navigation and its other role land
            // in Calls.
            var vm = new ListStudentsViewModel(main, store, main, C.Resolve<IAnalyticsService>(), C.Resolve<ITrialDataService>(), C.Resolve<IProgramService>(),
                C.Resolve<IAuthTokenService>(), org, user, ann.ToString());

            // Starts the "Morning" playlist as a tap on it would.
            vm.StartTeachingSessionCommand.Execute(vm.Playlists.Single(x => x.Title == "Morning"));

            // Exactly one navigation, straight to the target screen.
            Assert.Equal(new[] { "NavigateToTargetScreen" }, main.Calls);
            Assert.Equal(group.ToString(), TeachingService.Instance.CurrentSessionGroupId);
            // Only the reading target is assigned to the group, so the math target, though it
            // belongs to Ann, is left out of the session.
            Assert.Equal(new[] { reading.TargetId }, TeachingService.Instance.Targets.Select(x => x.TargetId));
        }
    }
}
