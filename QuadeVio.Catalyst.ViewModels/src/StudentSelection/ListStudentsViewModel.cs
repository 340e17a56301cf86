/*
 * Drives the student-selection screen. It builds favorite and non-favorite student lists for the
 * current user from local repositories and tracks which student is selected. On tablets it shows
 * that student's session playlists with target counts, and on phones it navigates to a separate
 * detail screen. The constructor bootstraps the shared TeachingService with the user, the
 * organization and an optional preselected student, then loads the lists and the details. Choosing
 * a new student can first divert to the SOAP notes screen, with the pending choice kept in
 * AppSingleton. Sync status comes from StudentSyncService, whose last-sync event is subscribed in
 * RegisterHandlers and removed in CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Core.ExtensionMethods;
using QuadeVio.Catalyst.Core.RealmDomain;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared.Enums;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Log = Serilog.Log;
using Student = QuadeVio.Catalyst.RealmDomain.Student;

namespace QuadeVio.Catalyst.ViewModels.StudentSelection
{
    /// <summary>
    /// The command properties further down are expression-bodied, so each read of one of them
    /// builds a new Command instance bound to the same private handler.
    /// </summary>
    public class ListStudentsViewModel : ViewBaseModel
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly IMainPage mainPage;
        private readonly IAnalyticsService analyticsService;
        private readonly ITrialDataService trialDataService;
        private readonly IToastMessage toastMessage;
        private readonly IAuthTokenService authTokenService;
        /// <summary>
        /// Fixed at construction. The constructor also copies this value into
        /// TeachingService.Instance.OrganizationId, which several methods read instead of this
        /// field, so both hold the same value unless the singleton is changed elsewhere.
        /// </summary>
        private readonly Guid orgId;
        private readonly Guid userId;
        /// <summary>
        /// Holds the sessionGroupId passed to the constructor, or an empty string.
        /// LoadStudentDetails compares it against SessionKind names and session group ids to decide
        /// which playlist cells start selected; an empty value selects the All Targets cell.
        /// </summary>
        private string LastSelectedPlaylist;
        /// <summary>
        /// Month/day/year with a 12-hour clock and an AM/PM designator, used both by
        /// SetLastSyncDate and by the sync event handler so the two texts look alike.
        /// </summary>
        private const string LastSyncDateFormat = "MM/dd/yyyy hh:mm tt";
        /// <summary>
        /// Guards CleanUp so the sync event handler is removed only once for each RegisterHandlers
        /// call; RegisterHandlers sets it back to false.
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Shown in LastSyncDateText when there is no internet access, both by LoadStudentDetails
        /// and by SyncRefresh.
        /// </summary>
        private const string NoInternetSyncText = "Syncing. Waiting on Internet Connection";

        private bool trialDataFetched;
        public bool TrialDataFetched
        {
            get => trialDataFetched;
            set
            {
                trialDataFetched = value;
                RaisePropertyChanged(() => TrialDataFetched);
            }
        }

        /// <summary>
        /// Whether the selected student is a favorite. The constructor sets it from the user's
        /// favorites string, SetStudentSelected sets it false, SetFavoriteStudent sets it true, and
        /// FavoriteStudent flips it before saving the change.
        /// </summary>
        private bool isStudentFavorite;

        public bool IsStudentFavorite
        {
            get => isStudentFavorite;
            set
            {
                isStudentFavorite = value;
                RaisePropertyChanged(() => IsStudentFavorite);
            }
        }

        private const string PageNameAnalytics = "Students List";

        /// <summary>
        /// Starts visible; LoadStudentsOnDevice and FavoriteStudent set it from the favorites
        /// count, and ToggleFavorites flips it.
        /// </summary>
        private bool isFavoritesSectionVisible = true;
        public bool IsFavoritesSectionVisible
        {
            get => isFavoritesSectionVisible;
            set
            {
                isFavoritesSectionVisible = value;
                RaisePropertyChanged(() => IsFavoritesSectionVisible);
            }
        }

        /// <summary>
        /// Starts visible; LoadStudentsOnDevice and FavoriteStudent set it from the non-favorite
        /// count, and ToggleAllStudents flips it.
        /// </summary>
        private bool isAllStudentsVisible = true;
        public bool IsAllStudentsVisible
        {
            get => isAllStudentsVisible;
            set
            {
                isAllStudentsVisible = value;
                RaisePropertyChanged(() => IsAllStudentsVisible);
            }
        }

        /// <summary>
        /// True when either section had students at load time; UpdateStudentDetailsVisibility
        /// derives the alert and details flags from it.
        /// </summary>
        private bool isListVisible;
        public bool IsListVisible
        {
            get => isListVisible;
            set
            {
                isListVisible = value;
                RaisePropertyChanged(() => IsListVisible);
            }
        }

        /// <summary>
        /// Derived only in UpdateStudentDetailsVisibility: true when the list has students and one
        /// of them is selected.
        /// </summary>
        private bool isStudentDetailsVisible;
        public bool IsStudentDetailsVisible
        {
            get => isStudentDetailsVisible;
            set
            {
                isStudentDetailsVisible = value;
                RaisePropertyChanged(() => IsStudentDetailsVisible);
            }
        }

        /// <summary>
        /// Derived only in UpdateStudentDetailsVisibility: true when the list has students but none
        /// is selected yet.
        /// </summary>
        private bool selectStudentAlertVisible;
        public bool SelectStudentAlertVisible
        {
            get => selectStudentAlertVisible;
            set
            {
                selectStudentAlertVisible = value;
                RaisePropertyChanged(() => SelectStudentAlertVisible);
            }
        }

        /// <summary>
        /// Non-favorite cells sorted by FullName. A cell sits in this list or in FavoriteStudents,
        /// never both, depending on its IsFavorite flag. The whole collection is often replaced
        /// rather than edited so the bound list receives a property change.
        /// </summary>
        private ObservableCollection<StudentCell> allStudents = new ObservableCollection<StudentCell>();
        public ObservableCollection<StudentCell> AllStudents
        {
            get => allStudents;
            set
            {
                allStudents = value;
                RaisePropertyChanged(() => AllStudents);
            }
        }

        /// <summary>
        /// Favorite cells sorted by FullName; kept apart from AllStudents by the IsFavorite flag of
        /// each cell.
        /// </summary>
        private ObservableCollection<StudentCell> favoriteStudents = new ObservableCollection<StudentCell>();
        public ObservableCollection<StudentCell> FavoriteStudents
        {
            get => favoriteStudents;
            set
            {
                favoriteStudents = value;
                RaisePropertyChanged(() => FavoriteStudents);
            }
        }

        /// <summary>
        /// Null until the constructor preselects a student or the user taps one.
        /// NavigateToSessionSetting, NavigateToStudentList, FetchTrialData and SyncRefresh read its
        /// members directly, so they expect a student to be selected.
        /// </summary>
        private Student selectedStudent;
        public Student SelectedStudent
        {
            get => selectedStudent;
            set
            {
                selectedStudent = value;
                RaisePropertyChanged(() => SelectedStudent);
            }
        }

        /// <summary>
        /// The order matters: TeachingService is bootstrapped and given the user and organization
        /// before LoadStudentsOnDevice reads TeachingService.Instance.OrganizationId. The
        /// preselected student is set before the list loads so the tablet path can highlight it.
        /// </summary>
        public ListStudentsViewModel(IMainPage mainPage, IUnitOfWork unitOfWork, IToastMessage toastMessage,
            IAnalyticsService analyticsService, ITrialDataService trialDataService, IProgramService programService, IAuthTokenService authTokenService, Guid orgId, Guid userId, string studentCaseId = null, string sessionGroupId = null)
        {
            this.mainPage = mainPage;
            this.unitOfWork = unitOfWork;
            this.orgId = orgId;
            this.userId = userId;
            this.toastMessage = toastMessage;
            this.analyticsService = analyticsService;
            this.trialDataService = trialDataService;
            this.authTokenService = authTokenService;

            TeachingService.Instance.Bootstrap(unitOfWork, programService);

            var user = unitOfWork.UserRepository.Get(userId);

            // A missing user is only logged and tracked. Construction carries on, and
            // TeachingService.Instance.User becomes null.
            if (user == null)
            {
                analyticsService.TrackAction(PageNameAnalytics, "User Returned null");
                Log.Information("Error retrieving user");
            }

            TeachingService.Instance.User = user;
            TeachingService.Instance.ResetThermometers = false;
            TeachingService.Instance.OrganizationId = orgId;

            // While a SOAP-note navigation is pending, the student stored for it replaces the
            // studentCaseId argument. Coming back from the notes screen therefore preselects the
            // student the user had tapped before being diverted.
            if (AppSingleton.Instance.NavigationIsSoapNoteOpen)
            {
                studentCaseId = AppSingleton.Instance.NavigationSoapNoteStudentCaseId;
            }

            // Preselection sets the displayed name, the favorite flag and TeachingService's
            // current student without going through SetStudentSelected. Highlighting the cell is
            // left to the tablet branch at the end of LoadStudentsOnDevice.
            if (studentCaseId != null)
            {
                var student = unitOfWork.StudentRepository.GetById(studentCaseId);
                SelectedStudent = student;
                SelectedStudentFullname = student.StudentNameOrCode();

                var user1 = unitOfWork.UserRepository.GetById(userId.ToString());

                // FavoritesAsString is a comma-separated list of student case ids, and null gives
                // an empty list. For example, "a,b" becomes ["a", "b"]. The check below is an
                // exact string match, so stored ids must be written exactly as StudentCaseId is.
                var favoriteStudentsArray =
                    user1.FavoritesAsString?
                        .Split(',')
                        .ToList() ??
                    new List<string>();

                IsStudentFavorite = favoriteStudentsArray.Contains(studentCaseId);

                TeachingService.Instance.UpdateStudent(userId, Guid.Parse(student.StudentCaseId));
                TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(student.StudentCaseId.ToGuid().Value);
            }

            // A null sessionGroupId becomes an empty string, which makes All Targets the selected
            // playlist in LoadStudentDetails.
            LastSelectedPlaylist = sessionGroupId == null ? String.Empty : sessionGroupId;
            RegisterHandlers();
            // The returned task is not awaited. Everything in LoadStudentsOnDevice before its
            // first await still runs synchronously, so the list counts sent to analytics below are
            // already filled in.
            LoadStudentsOnDevice();

            var eventData = new Dictionary<string, string>
            {
                {"All Students Count", AllStudents.Count.ToString()},
                {"Favorite Students Count", FavoriteStudents.Count.ToString()}
            };

            analyticsService.TrackEvent(PageNameAnalytics, eventData);

            // Builds playlists only when a student was preselected above; otherwise it leaves
            // Playlists empty.
            LoadStudentDetails();
        }

        /// <summary>
        /// First turns students queued on the device into user-student links. It then reads the
        /// user's linked students, drops duplicates, unknown ids and unassigned students, and
        /// splits the rest into favorite and non-favorite lists. It finishes by setting the
        /// visibility flags and, on tablets, reselecting any preselected student.
        /// </summary>
        private async Task LoadStudentsOnDevice()
        {
            var studentsCollection = new ObservableCollection<StudentCell>();
            var studentQueueForUser = unitOfWork.QueueRepository.GetStudentsOnDevice(TeachingService.Instance.OrganizationId, userId);

            // Each queued student is linked to this user and then taken off the queue, so a queue
            // entry is handled only once.
            if (studentQueueForUser.Count > 0)
            {
                foreach (var student in studentQueueForUser)
                {
                    var userStudent = new UserStudent
                    {
                        StudentId = new Guid(student.StudentCaseId),
                        UserId = userId
                    };

                    unitOfWork.UserStudentRepository.AddStudentToUserId(userStudent);
                    unitOfWork.QueueRepository.RemoveStudent(new Guid(student.StudentCaseId));
                }
            }

            //Get a list of AssignedStudents for this user.
            var assignedStudents = unitOfWork.AssignedStudentRepository.GetUserAssignedStudents(userId);

            // The same student may be linked more than once. For example, ids [A, B, A] give 2
            // distinct of 3, so analytics records it and the list becomes [A, B].
            var studentIds = unitOfWork.UserStudentRepository.GetStudentsByUserId(userId);

            if (studentIds.Distinct().Count() != studentIds.Count)
            {
                analyticsService.TrackAction(PageNameAnalytics, "Duplicates Exist");

                studentIds = studentIds.Distinct().ToList();
            }

            var user = unitOfWork.UserRepository.GetById(userId.ToString());

            var favoriteStudentsArray =
                user.FavoritesAsString?
                    .Split(',')
                    .ToList() ??
                new List<string>();

            // Ids that have no local student record are skipped without notice.
            foreach (var studentId in studentIds)
            {
                var student = unitOfWork.StudentRepository.GetById(studentId.ToString());

                if (student == null)
                {
                    continue;
                }

                // When the user has any assigned students, a linked student who is not among them
                // is unlinked and left out. An empty assignment list turns this filter off, so
                // every linked student is shown.
                if (assignedStudents.Count > 0 &&
               assignedStudents.FirstOrDefault(x => x.StudentCaseId == student.StudentCaseId) == null)
                {
                    analyticsService.TrackAction(PageNameAnalytics, "Student Removed due to expired license");
                    unitOfWork.UserStudentRepository.RemoveStudentFromUser(user.PortalUserId, student.StudentCaseId);
                    continue;
                }

                studentsCollection.Add(new StudentCell
                {
                    FullName = student.StudentNameOrCode(),
                    IsFavorite = favoriteStudentsArray.Contains(student.StudentCaseId),
                    Student = student,
                });
            }

            // Both lists are rebuilt from scratch and ordered by FullName, so any earlier
            // selection highlight on old cells is dropped.
            AllStudents = new ObservableCollection<StudentCell>(
                studentsCollection
                    .Where(x => !x.IsFavorite)
                    .OrderBy(x => x.FullName));

            FavoriteStudents = new ObservableCollection<StudentCell>(studentsCollection
                .Where(x => x.IsFavorite)
                .OrderBy(x => x.FullName));

            // These assignments also override any section the user had collapsed with the toggle
            // commands.
            IsFavoritesSectionVisible = FavoriteStudents.Count > 0;
            IsAllStudentsVisible = AllStudents.Count > 0;

            IsListVisible = IsFavoritesSectionVisible || IsAllStudentsVisible;

            UpdateStudentDetailsVisibility();

            // On tablets, the preselected student is selected again through the path that matches
            // its list, with favorites checked first, so its cell is highlighted and its details
            // load. A student found in neither list stays selected but is not highlighted. Phones
            // skip this because selecting there navigates away.
            if (Device.Idiom == TargetIdiom.Tablet && SelectedStudent != null)
            {
                if (FavoriteStudents.Any(x => x.Student.StudentCaseId == SelectedStudent.StudentCaseId))
                {
                    await SetFavoriteStudent(FavoriteStudents.FirstOrDefault(x => x.Student.StudentCaseId == SelectedStudent.StudentCaseId));
                }
                else if (AllStudents.Any(x => x.Student.StudentCaseId == SelectedStudent.StudentCaseId))
                {
                    await SetStudentSelected(AllStudents.FirstOrDefault(x => x.Student.StudentCaseId == SelectedStudent.StudentCaseId));
                }
            }
        }

        private void ToggleFavorites()
        {
            analyticsService.TrackAction(PageNameAnalytics, "Toggle Favorite Section Visible");
            IsFavoritesSectionVisible = !IsFavoritesSectionVisible;
        }

        private void ToggleAllStudents()
        {
            analyticsService.TrackAction(PageNameAnalytics, "Toggle All Students Section Visible");
            IsAllStudentsVisible = !IsAllStudentsVisible;
        }

        /// <summary>
        /// Before going back to user selection, any listed student who still needs SOAP notes
        /// forces the notes screen. The first such student in AllStudents wins, then the first in
        /// FavoriteStudents. The draft-accepted flag is cleared and Lock is recorded as the origin
        /// so the notes screen knows where it was opened from.
        /// </summary>
        private void Lock()
        {
            analyticsService.TrackAction(PageNameAnalytics, "Lock");

            if (AllStudents.Any(x => x.Student.RequireSoapNotes))
            {
                AppSingleton.Instance.SoapDraftAccepted = false;

                var studentSoapStatus = AllStudents.FirstOrDefault(x => x.Student.RequireSoapNotes);

                AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.Lock;
                TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(studentSoapStatus.Student.StudentCaseId.ToGuid().Value);
                mainPage.NavigateToSoapNotesScreen();
            }
            else if (FavoriteStudents.Any(x => x.Student.RequireSoapNotes))
            {
                AppSingleton.Instance.SoapDraftAccepted = false;

                var studentSoapStatus = FavoriteStudents.FirstOrDefault(x => x.Student.RequireSoapNotes);

                AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.Lock;

                TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(studentSoapStatus.Student.StudentCaseId.ToGuid().Value);

                mainPage.NavigateToSoapNotesScreen();
            }
            else
            {
                mainPage.NavigateToUserSelectionScreen(false);
            }
        }

        /// <summary>
        /// Uses the selected student's organization id and case id, parsed with Guid.Parse, which
        /// throws on a malformed string. The therapist is the current user.
        /// </summary>
        private void NavigateToSessionSetting(PlaylistCell cell)
        {
            analyticsService.TrackAction(PageNameAnalytics, "Session Setting");

            mainPage.NavigateToSessionSettings(
                orgId: Guid.Parse(this.SelectedStudent.OrganizationId),
                studentCaseId: Guid.Parse(this.SelectedStudent.StudentCaseId),
                therapistId: userId,
                sessionGroupId: cell.SessionGroupId,
                sessionKind: cell.SessionKind);
        }

        /// <summary>
        /// Sets the cell's SessionGroupId before navigating, and changes the cell passed in.
        /// Baseline and Maintenance cells always use their kind's name. An All Targets cell uses
        /// the kind name only when it has no group id, so the fixed cell keeps "Teaching" and a
        /// custom group keeps its own id.
        /// </summary>
        private void NavigateToSelectProgram(PlaylistCell playlistCell)
        {
            analyticsService.TrackAction(PageNameAnalytics, "Select Program");

            if (playlistCell.SessionKind == SessionKind.Baseline)
            {
                playlistCell.SessionGroupId = SessionKind.Baseline.ToString();
            }
            else if (playlistCell.SessionKind == SessionKind.Maintenance)
            {
                playlistCell.SessionGroupId = SessionKind.Maintenance.ToString();
            }
            else if (playlistCell.SessionKind == SessionKind.AllTargets && string.IsNullOrWhiteSpace(playlistCell.SessionGroupId))
            {
                playlistCell.SessionGroupId = SessionKind.AllTargets.ToString();
            }
            else if (!string.IsNullOrWhiteSpace(playlistCell.SessionGroupId))
            {
                playlistCell.SessionGroupId = playlistCell.SessionGroupId;
            }

            analyticsService.TrackAction(PageNameAnalytics, "Select Program");
            mainPage.NavigateToSelectProgram(TeachingService.Instance.OrganizationId, userId, playlistCell.SessionGroupId, playlistCell.SessionKind);
        }

        /// <summary>
        /// Flips IsStudentFavorite first and then saves the new state for the user. On phones it
        /// only saves and shows a toast. On tablets it also moves the cell between the two visible
        /// lists.
        /// </summary>
        private void FavoriteStudent()
        {
            analyticsService.TrackAction(PageNameAnalytics, "Click Student From Favorite");

            if (SelectedStudent == null) return;
            IsStudentFavorite = !IsStudentFavorite;

            var user = unitOfWork.UserRepository.GetById(userId.ToString());

            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (IsStudentFavorite)
                {
                    unitOfWork.UserRepository.AddStudentToUserFavorite(userId, SelectedStudent.StudentCaseId);
                    toastMessage.LongToast("Added to Favorites");
                }
                else
                {
                    unitOfWork.UserRepository.RemoveStudentFromUserFavorite(userId, SelectedStudent.StudentCaseId);
                    toastMessage.LongToast("Removed from Favorites");
                }
            }
            else
            {
                if (IsStudentFavorite)
                {
                    unitOfWork.UserRepository.AddStudentToUserFavorite(userId, SelectedStudent.StudentCaseId);

                    // First throws when nothing matches, so this branch expects the selected cell
                    // to be in AllStudents. That holds when IsStudentFavorite was false before the
                    // flip, as SetStudentSelected leaves it.
                    var studentCellToMove = AllStudents.First(x => x.Student.StudentCaseId == SelectedStudent.StudentCaseId);
                    studentCellToMove.IsFavorite = true;
                    if (studentCellToMove == null) return;

                    // The collection changes run on the main thread because the collections are
                    // bound to the UI. Add appends at the end, so both lists are rebuilt in
                    // FullName order afterwards. For example, adding Brown to [Adams, Young] gives
                    // [Adams, Young, Brown] and then [Adams, Brown, Young].
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AllStudents.Remove(studentCellToMove);
                        FavoriteStudents.Add(studentCellToMove);
                        IsFavoritesSectionVisible = FavoriteStudents.Count > 0;
                        IsAllStudentsVisible = AllStudents.Count > 0;
                        FavoriteStudents = new ObservableCollection<StudentCell>(favoriteStudents.OrderBy(x => x.FullName));
                        AllStudents = new ObservableCollection<StudentCell>(allStudents.OrderBy(x => x.FullName));
                        toastMessage.LongToast("Added to Favorites");
                    });
                }
                else
                {
                    unitOfWork.UserRepository.RemoveStudentFromUserFavorite(userId, SelectedStudent.StudentCaseId);

                    // Mirrors the add branch: the cell is expected in FavoriteStudents, as
                    // SetFavoriteStudent leaves IsStudentFavorite true before the flip.
                    var studentCellToMove = FavoriteStudents.First(x => x.Student.StudentCaseId == SelectedStudent.StudentCaseId);
                    studentCellToMove.IsFavorite = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AllStudents.Add(studentCellToMove);
                        FavoriteStudents.Remove(studentCellToMove);
                        IsFavoritesSectionVisible = FavoriteStudents.Count > 0;
                        IsAllStudentsVisible = AllStudents.Count > 0;
                        FavoriteStudents = new ObservableCollection<StudentCell>(favoriteStudents.OrderBy(x => x.FullName));
                        AllStudents = new ObservableCollection<StudentCell>(allStudents.OrderBy(x => x.FullName));
                        toastMessage.LongToast("Removed from Favorites");
                    });
                }
            }
        }

        /// <summary>
        /// Starts a background sync of the student, then awaits an auth token and starts a
        /// background organization sync with it. Both run on every call.
        /// </summary>
        private async Task SyncStudentAndOrgIfNeeded(string studentId)
        {
            StudentSyncService.Instance.BackgroundSyncStudent(new Guid(studentId), orgId, userId);
            var token = await authTokenService.GetToken();
            OrganizationSyncService.Instance.BackgroundSyncOrganization(token);
        }

        /// <summary>
        /// async void so it can serve as a command handler. The sync starts before the same-student
        /// check, so tapping the student who is already selected still starts a sync but changes
        /// nothing else.
        /// </summary>
        private async void StudentSelected(StudentCell studentCell)
        {
            var student = studentCell.Student;

            await SyncStudentAndOrgIfNeeded(student.StudentCaseId);
            
            analyticsService.TrackAction(PageNameAnalytics, "Click Student From All Students");

            if (SelectedStudent != null && studentCell.Student.StudentCaseId == SelectedStudent.StudentCaseId)
            {
                return;
            }

            // When the previous student needs SOAP notes and no notes navigation is pending, the
            // tapped student is stored as pending and the notes screen opens for the previous
            // student. The constructor later picks up the pending id to select the tapped student.
            if (SelectedStudent != null && SelectedStudent.RequireSoapNotes && !AppSingleton.Instance.NavigationIsSoapNoteOpen)
            {
                AppSingleton.Instance.NavigationStudentCaseId = null;
                AppSingleton.Instance.NavigationIsSoapNoteOpen = true;
                AppSingleton.Instance.NavigationSoapNoteStudentCaseId = studentCell.Student.StudentCaseId;
                AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.StudentList;
                TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(SelectedStudent.StudentCaseId.ToGuid().Value);
                AppSingleton.Instance.SoapDraftAccepted = false;
                mainPage.NavigateToSoapNotesScreen();
            }
            else
            {
                await SetStudentSelected(studentCell);
            }
        }

        /// <summary>
        /// Three cases. With an empty list, both flags are false. With students but no selection,
        /// only the alert is shown. With a selected student, only the details are shown.
        /// </summary>
        private void UpdateStudentDetailsVisibility()
        {
            SelectStudentAlertVisible = IsListVisible && SelectedStudent == null;
            IsStudentDetailsVisible = IsListVisible && !SelectStudentAlertVisible;
        }

        /// <summary>
        /// Clears the pending SOAP navigation and resets the fetch button. It then moves the
        /// highlight to the matching AllStudents cell; First throws if the cell is absent, so
        /// callers pass a non-favorite cell. Next it records the student in this view model,
        /// TeachingService and AppSingleton, and finally navigates on phones or reloads the details
        /// on tablets.
        /// </summary>
        private async Task SetStudentSelected(StudentCell studentCell)
        {
            AppSingleton.Instance.NavigationIsSoapNoteOpen = false;

            ResetFetchTrialButton();

            AllStudents.ForEach(x => x.IsStudentCellSelected = false);
            FavoriteStudents.ForEach(x => x.IsStudentCellSelected = false);

            var studentCellToSelect = AllStudents.First(x => x.Student.StudentCaseId == studentCell.Student.StudentCaseId);
            studentCellToSelect.IsStudentCellSelected = true;

            SelectedStudent = studentCell.Student;
            // Built as "LastName, FirstName" here, while the list cells and the constructor use
            // StudentNameOrCode.
            SelectedStudentFullname = studentCell.Student.LastName + ", " + studentCell.Student.FirstName;

            IsStudentFavorite = false;

            UpdateStudentDetailsVisibility();

            // Wrapping the same cells in new collections raises change notifications for
            // AllStudents and FavoriteStudents, so bound views rebind and read the updated
            // selection flags.
            AllStudents = new ObservableCollection<StudentCell>(AllStudents);
            FavoriteStudents = new ObservableCollection<StudentCell>(FavoriteStudents);

            TeachingService.Instance.UpdateStudent(userId, Guid.Parse(studentCell.Student.StudentCaseId));

            TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(studentCell.Student.StudentCaseId.ToGuid().Value);

            AppSingleton.Instance.NavigationStudentCaseId = studentCell.Student.StudentCaseId;

            // Phones open a separate detail screen after a 300 ms delay, while tablets refresh the
            // details panel on the same screen.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                await Task.Delay(300);
                mainPage.NavigateToStudentDetail(TeachingService.Instance.OrganizationId, userId, studentCell.Student.StudentCaseId);
            }
            else
            {
                 LoadStudentDetails();
            }
        }

        private void SetLastSyncDate(SyncLog studentSyncLog)
        {
            // A null log gives "N/A"; otherwise the log date is shown in LastSyncDateFormat.
            LastSyncDateText = studentSyncLog is null ? "N/A" : $"Last Sync: {studentSyncLog?.LastSyncDate.ToString(LastSyncDateFormat)}";
        }

        /// <summary>
        /// Does nothing without a selected student. The sync text is the last log date when online
        /// and the waiting text when offline. A queued sync for this student overrides both with
        /// "Syncing..." and greys the refresh button. The method then computes target counts and
        /// rebuilds Playlists.
        /// </summary>
        private void LoadStudentDetails()
        {
            if (SelectedStudent != null)
            {
                var studentGuid = new Guid(SelectedStudent.StudentCaseId);

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    var studentSyncLog = unitOfWork.SyncLogRepository.GetSyncLog(studentGuid, SyncLogType.StudentTargets);
                    SetLastSyncDate(studentSyncLog);
                }
                else
                {
                    LastSyncDateText = NoInternetSyncText;
                }

                if (unitOfWork.StudentSyncQueueRepository.GetStudentSyncQueueByStudentId(new Guid(SelectedStudent.StudentCaseId), userId) != null)
                {
                    IsSyncRefreshButtonGreyedOut = true;
                    LastSyncDateText = "Syncing...";
                }

                // The targets the All Targets session teaches (TeachingService.LoadTeachingTargets).
                var allInProgressCount = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Acquisition, studentGuid).Count;

                // Counts only baseline targets that still need trials. For example, with
                // BaselineTrialsRequired 3 and targets at 0, 2 and 3 trials, the count is 2.
                var baselineCount =
                    AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Baseline, studentGuid)
                    .Where(x => x.CurrentBaselineCount < SelectedStudent.BaselineTrialsRequired).Count();

                var teachingState = unitOfWork.TeachingStateRepository.GetState(studentGuid);

                var maintenanceCount = 0;

                if (teachingState != null)
                {
                    // Starts from the settings whose group id is "Maintenance", then replaces it
                    // with the settings flagged as default if there is one. SingleOrDefault throws
                    // if more than one is flagged. When the chosen settings has
                    // AllMaintenanceSelected, every maintenance target is counted; otherwise, or
                    // with no teaching state, the regular maintenance list is counted.
                    var maintenanceSettings =
                        teachingState.MaintenanceSettings
                            .FirstOrDefault(x => x.MaintenanceGroupId == "Maintenance");

                    maintenanceSettings = teachingState.MaintenanceSettings
                                              .SingleOrDefault(x => x.IsDefaultMaintenanceSelected) ??
                                          maintenanceSettings;

                    if (maintenanceSettings != null && maintenanceSettings.AllMaintenanceSelected)
                    {
                        maintenanceCount = AppSingleton.Repository.GetAllMaintenanceTargets(studentGuid).Count;
                    }
                    else
                    {
                        maintenanceCount = AppSingleton.Repository.GetMaintenanceTargets(studentGuid).Count;
                    }
                }
                else
                {
                    maintenanceCount = AppSingleton.Repository.GetMaintenanceTargets(studentGuid).Count;
                }

                // Three fixed playlists come first, followed by the student's session groups in
                // name order. The All Targets cell is selected when LastSelectedPlaylist is empty
                // or equals "AllTargets"; its SessionGroupId is "Teaching", not the kind name.
                var playlists = new List<PlaylistCell>
                {
                    new PlaylistCell
                    {
                        Title = "Baseline",
                        SessionGroupId = "Baseline",
                        IsSessionSettingsVisible = false,
                        SessionKind = SessionKind.Baseline,
                        ToggleCellCommand = new Command<PlaylistCell>(ToggleCell),
                        StartSessionCommand = new Command(StartSession),
                        IsSelected = LastSelectedPlaylist == SessionKind.Baseline.ToString(),
                        Count = baselineCount
                    },
                    new PlaylistCell
                    {
                        Title = "All Targets",
                        IsSessionSettingsVisible = true,
                        SessionGroupId = "Teaching",
                        SessionKind = SessionKind.AllTargets,
                        ToggleCellCommand = new Command<PlaylistCell>(ToggleCell),
                        StartSessionCommand = new Command(StartSession),
                        IsSelected = LastSelectedPlaylist == SessionKind.AllTargets.ToString() || LastSelectedPlaylist == string.Empty,
                        Count = allInProgressCount
                    },
                    new PlaylistCell
                    {
                        Title = "Maintenance",
                        SessionGroupId = "Maintenance",
                        IsSessionSettingsVisible = true,
                        SessionKind = SessionKind.Maintenance,
                        ToggleCellCommand = new Command<PlaylistCell>(ToggleCell),
                        StartSessionCommand = new Command(StartSession),
                        IsPlaylistsSeparator = true,
                        IsSelected = LastSelectedPlaylist == SessionKind.Maintenance.ToString(),
                        Count = maintenanceCount
                    }
                };
                // Each custom session group runs as an All Targets kind under its own group id.
                // Count is left unset, so StartTeachingSession never blocks these cells as empty.
                unitOfWork
                    .SessionGroupRepository
                    .GetSessionGroupForStudent(selectedStudent.StudentCaseId)
                    .OrderBy(x => x.Name)
                    .ForEach(x => playlists.Add(new PlaylistCell
                    {
                        Title = x.Name,
                        SessionGroupId = x.SessionGroupId,
                        SessionKind = SessionKind.AllTargets,
                        IsSessionSettingsVisible = true,
                        ToggleCellCommand = new Command<PlaylistCell>(ToggleCell),
                        StartSessionCommand = new Command(StartSession),
                        IsSelected = LastSelectedPlaylist == x.SessionGroupId,
                    }));
                Playlists = new ObservableCollection<PlaylistCell>(playlists);
            }
        }

        /// <summary>
        /// Only records analytics; teaching sessions are started through
        /// StartTeachingSessionCommand.
        /// </summary>
        private void StartSession()
        {
            analyticsService.TrackAction(PageNameAnalytics, "Start Session");
            return;
        }

        /// <summary>
        /// Toggles the PlaylistCell IsSelected property
        /// </summary>
        /// <param name="cell"></param>
        private void ToggleCell(PlaylistCell cell)
        {
            Playlists.FirstOrDefault(x => x == cell).IsSelected = !Playlists.FirstOrDefault(x => x == cell).IsSelected;
            return;
        }

        /// <summary>
        /// The favorites-list counterpart of StudentSelected. It syncs first, ignores the
        /// already-selected student, may divert to SOAP notes, and otherwise ends in
        /// SetFavoriteStudent. It records no analytics action.
        /// </summary>
        private async void FavoriteStudentSelected(StudentCell studentCell)
        {
            await SyncStudentAndOrgIfNeeded(studentCell.Student.StudentCaseId);

            if (SelectedStudent != null && studentCell.Student.StudentCaseId == SelectedStudent.StudentCaseId)
            {
                return;
            }

            if (SelectedStudent != null && SelectedStudent.RequireSoapNotes && !AppSingleton.Instance.NavigationIsSoapNoteOpen)
            {
                AppSingleton.Instance.NavigationStudentCaseId = null;
                AppSingleton.Instance.NavigationIsSoapNoteOpen = true;
                AppSingleton.Instance.NavigationSoapNoteStudentCaseId = studentCell.Student.StudentCaseId;
                AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.StudentList;
                TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(SelectedStudent.StudentCaseId.ToGuid().Value);

                AppSingleton.Instance.SoapDraftAccepted = false;
                mainPage.NavigateToSoapNotesScreen();
            }
            else
            {
                await SetFavoriteStudent(studentCell);
            }
        }

        /// <summary>
        /// Matches SetStudentSelected, except that the highlighted cell must be in
        /// FavoriteStudents, where First throws if it is absent, and IsStudentFavorite is set to
        /// true.
        /// </summary>
        private async Task SetFavoriteStudent(StudentCell studentCell)
        {
            AppSingleton.Instance.NavigationIsSoapNoteOpen = false;

            ResetFetchTrialButton();

            AllStudents.ForEach(x => x.IsStudentCellSelected = false);
            FavoriteStudents.ForEach(x => x.IsStudentCellSelected = false);

            var studentToSelect = FavoriteStudents.First(x => x.Student.StudentCaseId == studentCell.Student.StudentCaseId);

            SelectedStudent = studentCell.Student;
            SelectedStudentFullname = studentCell.Student.LastName + ", " + studentCell.Student.FirstName;

            IsStudentFavorite = true;

            UpdateStudentDetailsVisibility();

            studentToSelect.IsStudentCellSelected = true;

            FavoriteStudents = new ObservableCollection<StudentCell>(FavoriteStudents);
            AllStudents = new ObservableCollection<StudentCell>(AllStudents);

            TeachingService.Instance.UpdateStudent(userId, studentCell.Student.StudentCaseId.ToGuid().Value);

            TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(studentCell.Student.StudentCaseId.ToGuid().Value);

            AppSingleton.Instance.NavigationStudentCaseId = studentCell.Student.StudentCaseId;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                AppSingleton.Instance.NavigationStudentCaseId = studentCell.Student.StudentCaseId;
                await Task.Delay(300);
                mainPage.NavigateToStudentDetail(TeachingService.Instance.OrganizationId, userId, studentCell.Student.StudentCaseId);
            }
            else
            {
                LoadStudentDetails();
            }
        }

        /// <summary>
        /// Puts the fetch button back in its enabled starting state whenever the selection changes,
        /// so one student's "Fetch Complete" does not show for the next.
        /// </summary>
        private void ResetFetchTrialButton()
        {
            IsFetchComplete = false;
            IsFetchButtonGreyedOut = false;
            FetchTrialText = "Fetch Trial Data";
        }

        /// <summary>
        /// Requires a selected student. When that student needs SOAP notes, the notes screen opens
        /// first; otherwise the student list page is opened again. Unlike StudentSelected, it does
        /// not mark a SOAP navigation as pending.
        /// </summary>
        private void NavigateToStudentList()
        {
            if (SelectedStudent.RequireSoapNotes)
            {
                AppSingleton.Instance.NavigationStudentCaseId = null;
                AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.StudentList;
                TeachingService.Instance.Student = unitOfWork.StudentRepository.Get(SelectedStudent.StudentCaseId.ToGuid().Value);
                AppSingleton.Instance.SoapDraftAccepted = false;
                mainPage.NavigateToSoapNotesScreen();
            }
            else
            {
                mainPage.NavigateToListStudents(TeachingService.Instance.OrganizationId, userId);
            }
        }

        public ICommand ManageStudentsClicked => new Command(
            () => mainPage.NavigateToManageStudents(this.orgId, this.userId));

        public ICommand ToggleFavoritesCommand => new Command(ToggleFavorites);

        public ICommand ToggleAllStudentsCommand => new Command(ToggleAllStudents);

        public ICommand LockCommand => new Command(Lock);

        public ICommand FavoriteStudentCommand => new Command(FavoriteStudent);

        public ICommand StudentSelectedCommand => new Command<StudentCell>(StudentSelected);

        public ICommand FavoriteStudentSelectedCommand => new Command<StudentCell>(FavoriteStudentSelected);

        public ICommand NavigateToStudentListCommand => new Command(NavigateToStudentList);

        /// <summary>
        /// A parameter that is not a PlaylistCell reaches the handler as null.
        /// </summary>
        public ICommand NavigateToSessionSettingsCommand => new Command<object>(x => NavigateToSessionSetting(x as PlaylistCell));

        public ICommand ClearProgressBarsCommand => new Command(ClearProgressBars);

        public ICommand FetchTrialDataCommand => new Command(FetchTrialData);

        public ICommand StartTeachingSessionCommand => new Command<object>(x => StartTeachingSession(x as PlaylistCell));

        public ICommand NavigateToPlaylistProgramCommand => new Command<object>(x => NavigateToSelectProgram(x as PlaylistCell));

        public ICommand SyncRefreshCommand => new Command(SyncRefresh);

        private ObservableCollection<PlaylistCell> playlists = new ObservableCollection<PlaylistCell>();
        public ObservableCollection<PlaylistCell> Playlists
        {
            get => playlists;
            set
            {
                playlists = value;
                RaisePropertyChanged(() => Playlists);
            }
        }

        /// <summary>
        /// Only sets a flag on TeachingService. Each new instance of this view model sets the flag
        /// back to false in its constructor.
        /// </summary>
        private void ClearProgressBars()
        {
            analyticsService.TrackAction(PageNameAnalytics, "ClearProgressBars");
            TeachingService.Instance.ResetThermometers = true;
        }

        private string fetchTrialText = "Fetch Trial Data";
        public string FetchTrialText
        {
            get => fetchTrialText;
            set
            {
                fetchTrialText = value;
                RaisePropertyChanged(() => FetchTrialText);
            }
        }

        private bool isSyncRefreshButtonGreyedOut;
        public bool IsSyncRefreshButtonGreyedOut
        {
            get => isSyncRefreshButtonGreyedOut;
            set
            {
                isSyncRefreshButtonGreyedOut = value;
                RaisePropertyChanged(() => IsSyncRefreshButtonGreyedOut);
            }
        }

        private bool isFetchButtonGreyedOut;
        public bool IsFetchButtonGreyedOut
        {
            get => isFetchButtonGreyedOut;
            set
            {
                isFetchButtonGreyedOut = value;
                RaisePropertyChanged(() => IsFetchButtonGreyedOut);
            }
        }

        private bool isSyncRefreshComplete;
        public bool IsSyncRefreshComplete
        {
            get => isSyncRefreshComplete;
            set
            {
                isSyncRefreshComplete = value;
                RaisePropertyChanged(() => IsSyncRefreshComplete);
            }
        }

        private bool isFetchComplete;
        public bool IsFetchComplete
        {
            get => isFetchComplete;
            set
            {
                isFetchComplete = value;
                RaisePropertyChanged(() => IsFetchComplete);
            }
        }

        private string selectedStudentFullname;
        public string SelectedStudentFullname
        {
            get => selectedStudentFullname;
            set
            {
                selectedStudentFullname = value;
                RaisePropertyChanged(() => SelectedStudentFullname);
            }
        }

        private string lastSyncDateText;
        public string LastSyncDateText
        {
            get => lastSyncDateText;
            set
            {
                lastSyncDateText = value;
                RaisePropertyChanged(() => LastSyncDateText);
            }
        }

        /// <summary>
        /// Greys the button, then runs the remote fetch on the thread pool so the UI thread stays
        /// free. On success it waits 1.5 seconds before showing "Fetch Complete". A false result
        /// leaves the "Fetching..." text and the greyed state until ResetFetchTrialButton runs on
        /// the next selection.
        /// </summary>
        private async void FetchTrialData()
        {
            IsFetchButtonGreyedOut = true;
            FetchTrialText = "Fetching...";

            var organizationId = TeachingService.Instance.OrganizationId;
            var studentCaseId = SelectedStudent.StudentCaseId.ToGuid().Value;

            var result = await Task.Run(() => trialDataService.GetNewRemoteTrialData(organizationId, studentCaseId));

            if (result)
            {
                await Task.Delay(1500);
                FetchTrialText = "Fetch Complete";
                IsFetchComplete = true;
            }

            analyticsService.TrackAction(PageNameAnalytics, "FetchTrialData");
        }

        private void StartTeachingSession(PlaylistCell cell)
        {
            // Blocks only a cell whose Count is set and is zero. Custom session group cells have
            // no Count and always go ahead.
            if (cell.Count != null && cell.Count == 0)
            {
                mainPage.DisplayAlert("No Targets", "This session has no targets");
                return;
            }

            // The session group id is stored on TeachingService before the programs for the cell's
            // kind are looked up, marked as selected, and the session is started.
            TeachingService.Instance.CurrentSessionGroupId = cell.SessionGroupId;
            var programs = TeachingService.Instance.GetPrograms(sessionKind: cell.SessionKind);
            TeachingService.Instance.SetSelectedPrograms(programs, cell.SessionGroupId);

            analyticsService.TrackAction(PageNameAnalytics, "StartTeachingSession");

            TeachingService.Instance.StartTeachingSession(cell.SessionGroupId, cell.SessionKind);
            mainPage.NavigateToTargetScreen();
        }

        /// <summary>
        /// Ignored while the button is greyed. Without a sync log it syncs at once and changes no
        /// text. A sync less than 5 minutes old shows an alert instead: 3 minutes stops here, while
        /// 7 minutes goes on. When offline it shows an alert and the waiting text but still asks
        /// for a sync; when online it greys the button until the sync event arrives.
        /// </summary>
        private async void SyncRefresh()
        {
            if (IsSyncRefreshButtonGreyedOut)
            {
                return;
            }

            var studentSyncLog = unitOfWork.SyncLogRepository.GetSyncLog(new Guid(SelectedStudent.StudentCaseId), SyncLogType.StudentTargets);

            if (studentSyncLog == null)
            {
                await SyncStudentAndOrgIfNeeded(SelectedStudent.StudentCaseId);
                return;
            }

            if ((DateTime.Now - studentSyncLog.LastSyncDate).TotalMinutes < 5)
            {
                mainPage.DisplayAlert("Recent Sync", "This student's data was synced within the last 5 minutes. Please try again later.");
                return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                mainPage.DisplayAlert("No Internet Connection", "Internet connection is required. Data will sync to the device when an internet connection is available.");
                LastSyncDateText = NoInternetSyncText;
            }
            else
            {
                IsSyncRefreshButtonGreyedOut = true;
                LastSyncDateText = "Syncing...";
            }

            await SyncStudentAndOrgIfNeeded(SelectedStudent.StudentCaseId);
        }

        /// <summary>
        /// Raised by StudentSyncService after a sync. It shows the new date, marks the refresh as
        /// complete and enables the refresh button again.
        /// </summary>
        private void UpdateLastSyncDateEvent(object sender, DateTime lastSyncDate)
        {
            LastSyncDateText = $"Last Sync: {lastSyncDate.ToString(LastSyncDateFormat)}";
            IsSyncRefreshComplete = true;
            IsSyncRefreshButtonGreyedOut = false;
        }

        /// <summary>
        /// Public so the view can subscribe again after CleanUp. Each call adds another
        /// subscription and clears isDisposed, while one CleanUp removes only a single
        /// subscription.
        /// </summary>
        public void RegisterHandlers()
        {
            StudentSyncService.Instance.UpdateLastSyncDateEvent += UpdateLastSyncDateEvent;
            isDisposed = false;
        }

        /// <summary>
        /// Removes the sync subscription once; further calls do nothing until RegisterHandlers runs
        /// again.
        /// </summary>
        public void CleanUp()
        {
            if (!isDisposed)
            {
                StudentSyncService.Instance.UpdateLastSyncDateEvent -= UpdateLastSyncDateEvent;
                isDisposed = true;
            }
        }
    }
}
