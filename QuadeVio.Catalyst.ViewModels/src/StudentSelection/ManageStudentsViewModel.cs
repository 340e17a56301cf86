/*
 * Keeps two lists for the manage-students page: the students on the device, and the assigned
 * students that can be downloaded, filtered by search text. The constructor loads both lists from
 * the repositories and subscribes to the queue, progress and error events of the
 * StudentSyncService singleton. Adding a student starts a background sync, and its events,
 * marshalled to the main thread, update that student's row and, on completion, move the student to
 * the device list. Removing a student awaits the service and moves the student back to the
 * available list. Cleanup has to run before the view model is dropped, since the singleton's
 * events keep referencing it until then; the exit command calls it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.Shared.EventHandlers;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.StudentSelection
{
    /// <summary>
    /// The students of the user on this device, and the students assigned to the user that can be
    /// downloaded. Adding a student downloads its data (the progress shows on its row) and puts it on
    /// the device; removing one takes it off the device.
    /// </summary>
    public class ManageStudentsViewModel : ViewBaseModel
    {
        private const string PageNameAnalytics = "Manage Students";
        /// <summary>
        /// Rotation in degrees of a list's dropdown arrow: 0 while the list is open and 270 while
        /// it is closed.
        /// </summary>
        private const double OpenRotation = 0;
        private const double ClosedRotation = 270;

        private readonly IMainPage mainPage;
        private readonly IUnitOfWork unitOfWork;
        private readonly IAnalyticsService analyticsService;
        private readonly Guid orgId;
        private readonly Guid userId;

        /// <summary>
        /// Every available student, unfiltered. ShowAvailable rebuilds AvailableStudents from this
        /// list using the same item objects, so progress set on an item here shows on its row.
        /// </summary>
        private readonly List<ManagedStudentViewModel> available = new List<ManagedStudentViewModel>();
        private ObservableCollection<ManagedStudentViewModel> studentsOnDevice = new ObservableCollection<ManagedStudentViewModel>();
        private ObservableCollection<ManagedStudentViewModel> availableStudents = new ObservableCollection<ManagedStudentViewModel>();
        private ManagedStudentViewModel selectedStudentOnDevice;
        private ManagedStudentViewModel selectedGeneralStudent;
        private string searchText;
        private bool leftListVisible = true;
        private bool rightListVisible = true;
        /// <summary>
        /// True only while LoadStudents runs.
        /// </summary>
        private bool refreshGeneralList;
        /// <summary>
        /// Set by Cleanup, so any later call returns at once.
        /// </summary>
        private bool isCleanedUp;

        public ManageStudentsViewModel(IMainPage mainPage, IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid orgId, Guid userId)
        {
            this.mainPage = mainPage;
            this.unitOfWork = unitOfWork;
            this.analyticsService = analyticsService;
            this.orgId = orgId;
            this.userId = userId;

            StudentSyncService.Instance.SyncEvent += SyncProgressed;
            StudentSyncService.Instance.QueueEvent += SyncQueued;
            StudentSyncService.Instance.ErrorEvent += SyncFailed;

            LoadStudents();
        }

        #region Properties

        public ObservableCollection<ManagedStudentViewModel> StudentsOnDevice
        {
            get => studentsOnDevice;
            set
            {
                studentsOnDevice = value;
                RaisePropertyChanged(() => StudentsOnDevice);
            }
        }

        public ObservableCollection<ManagedStudentViewModel> AvailableStudents
        {
            get => availableStudents;
            set
            {
                availableStudents = value;
                RaisePropertyChanged(() => AvailableStudents);
            }
        }

        public ManagedStudentViewModel SelectedStudentOnDevice
        {
            get => selectedStudentOnDevice;
            set
            {
                selectedStudentOnDevice = value;
                RaisePropertyChanged(() => SelectedStudentOnDevice);
            }
        }

        public ManagedStudentViewModel SelectedGeneralStudent
        {
            get => selectedGeneralStudent;
            set
            {
                selectedGeneralStudent = value;
                RaisePropertyChanged(() => SelectedGeneralStudent);
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        public bool LeftListVisible
        {
            get => leftListVisible;
            set
            {
                leftListVisible = value;
                RaisePropertyChanged(() => LeftListVisible);
                // LeftDropdownRotation is computed from this flag, so its change is raised here as
                // well. The right setter does the same for its rotation and for SearchBarVisible.
                RaisePropertyChanged(() => LeftDropdownRotation);
            }
        }

        public bool RightListVisible
        {
            get => rightListVisible;
            set
            {
                rightListVisible = value;
                RaisePropertyChanged(() => RightListVisible);
                RaisePropertyChanged(() => RightDropdownRotation);
                RaisePropertyChanged(() => SearchBarVisible);
            }
        }

        public double LeftDropdownRotation => LeftListVisible ? OpenRotation : ClosedRotation;

        public double RightDropdownRotation => RightListVisible ? OpenRotation : ClosedRotation;

        public bool SearchBarVisible => RightListVisible;

        public bool RefreshGeneralList
        {
            get => refreshGeneralList;
            set
            {
                refreshGeneralList = value;
                RaisePropertyChanged(() => RefreshGeneralList);
            }
        }

        #endregion

        #region Commands

        public ICommand HandleLeftDropdown => new Command(() => LeftListVisible = !LeftListVisible);

        public ICommand HandleRightDropdown => new Command(() => RightListVisible = !RightListVisible);

        /// <summary>Filters the available students by the typed text: the phone's page hands the text-changed
        /// event and binds no text, the tablet's binds SearchText.</summary>
        public ICommand SearchEntryChangedCommand => new Command<object>(typed =>
        {
            // Any other argument leaves SearchText as bound and only refilters.
            if (typed is TextChangedEventArgs args)
                SearchText = args.NewTextValue;
            ShowAvailable();
        });

        public ICommand AddStudentCommand => new Command<string>(AddStudent);

        public ICommand RemoveStudentCommand => new Command<string>(async id => await RemoveStudent(id));

        public ICommand ExitManageStudent => new Command(() =>
        {
            // Cleanup runs before navigation, so the page being left stops receiving sync events.
            analyticsService.TrackAction(PageNameAnalytics, "Exit");
            Cleanup();
            mainPage.NavigateToListStudents(orgId, userId);
        });

        #endregion

        public void Cleanup()
        {
            if (isCleanedUp)
                return;

            StudentSyncService.Instance.SyncEvent -= SyncProgressed;
            StudentSyncService.Instance.QueueEvent -= SyncQueued;
            StudentSyncService.Instance.ErrorEvent -= SyncFailed;
            isCleanedUp = true;
        }

        #region Private methods

        /// <summary>
        /// On the device: the students linked to the user. Available: the students assigned to the
        /// user that are not on the device, those still downloading shown as such.
        /// </summary>
        private void LoadStudents()
        {
            // RefreshGeneralList is cleared after the try, so it goes back to false even when
            // loading fails.
            RefreshGeneralList = true;
            try
            {
                // Ids become strings to match StudentCaseId, and Distinct drops a student that is
                // linked to the user more than once.
                var onDeviceIds = unitOfWork.UserStudentRepository.GetStudentsByUserId(userId).Select(x => x.ToString()).Distinct().ToList();
                var assigned = unitOfWork.AssignedStudentRepository.GetUserAssignedStudents(userId);

                var onDevice = new List<ManagedStudentViewModel>();
                foreach (var id in onDeviceIds)
                {
                    // The name comes from the local student record, else from the assignment. A
                    // student with neither is left off the device list.
                    var name = unitOfWork.StudentRepository.GetById(id)?.StudentNameOrCode()
                               ?? assigned.FirstOrDefault(x => x.StudentCaseId == id)?.StudentNameOrCode();
                    if (name != null)
                        onDevice.Add(new ManagedStudentViewModel(id, name));
                }
                StudentsOnDevice = new ObservableCollection<ManagedStudentViewModel>(onDevice.OrderBy(x => x.Name));

                // Students already in the sync queue are marked as queued when the page loads.
                var downloading = unitOfWork.StudentSyncQueueRepository.GetAllStudentSyncQueues(userId).Select(x => x.StudentId.ToString()).ToList();

                available.Clear();
                // Only assigned students that are not on the device are listed. Grouping by id
                // keeps the first assignment of a student that is assigned more than once.
                foreach (var student in assigned.Where(x => !onDeviceIds.Contains(x.StudentCaseId)).GroupBy(x => x.StudentCaseId).Select(x => x.First()))
                {
                    var item = new ManagedStudentViewModel(student.StudentCaseId, student.StudentNameOrCode());
                    if (downloading.Contains(student.StudentCaseId))
                        ShowQueued(item);
                    available.Add(item);
                }
                // Sorted by name, ignoring case, before the filter is applied.
                available.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
                ShowAvailable();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error loading the students to manage");
                analyticsService.TrackErrorByMethodName(e, "LoadStudents");
            }
            RefreshGeneralList = false;
        }

        private void ShowAvailable()
        {
            // Example: typing "  jo " filters on "jo" and keeps every name containing it in any
            // case. Empty or blank text shows all students.
            var text = SearchText?.Trim();
            AvailableStudents = new ObservableCollection<ManagedStudentViewModel>(string.IsNullOrEmpty(text)
                ? available
                : available.Where(x => x.Name.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }

        private void AddStudent(string studentCaseId)
        {
            var item = available.FirstOrDefault(x => x.StudentCaseId == studentCaseId);
            // Unknown ids, rows already downloading and ids that aren't GUIDs are ignored, so a
            // second tap during a download starts nothing.
            if (item == null || item.ShowProgress || !Guid.TryParse(studentCaseId, out var studentId))
                return;

            analyticsService.TrackAction(PageNameAnalytics, "AddStudent");

            // The action is tracked even without internet; in that case only the alert is shown
            // and nothing is queued.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                mainPage.DisplayNoInternetAlert();
                return;
            }

            // The row shows as queued at once. The sync runs in the background without being
            // awaited, and its progress comes back only through the events.
            ShowQueued(item);
            Task.Run(() => StudentSyncService.Instance.Sync(studentId, orgId, userId, StudentSyncAction.Sync));
        }

        private async Task RemoveStudent(string studentCaseId)
        {
            var item = StudentsOnDevice.FirstOrDefault(x => x.StudentCaseId == studentCaseId);
            if (item == null || !Guid.TryParse(studentCaseId, out var studentId))
                return;

            analyticsService.TrackAction(PageNameAnalytics, "RemoveStudent");

            // If the service fails, the error is logged and both lists stay as they were.
            try
            {
                await StudentSyncService.Instance.RemoveStudent(studentId, userId);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error removing student {StudentCaseId}", studentCaseId);
                analyticsService.TrackErrorByMethodName(e, "RemoveStudent");
                return;
            }

            StudentsOnDevice.Remove(item);
            // A fresh item in the idle state becomes available again, and the list is re-sorted
            // and refiltered.
            var availableItem = new ManagedStudentViewModel(item.StudentCaseId, item.Name);
            available.Add(availableItem);
            available.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
            ShowAvailable();
        }

        private static void ShowQueued(ManagedStudentViewModel item)
        {
            // Clears an earlier error, so retrying after a failed download shows only the queued
            // state.
            item.ErrorMessage = null;
            item.ImageUrl = ManagedStudentViewModel.SyncingImage;
            item.Status = "Queued";
            item.Progress = 0;
            item.ShowProgress = true;
        }

        private void SyncQueued(object sender, QueueArgs e)
        {
            OnStudent(e.StudentCaseId, ShowQueued);
        }

        private void SyncProgressed(object sender, SyncArgs e)
        {
            OnStudent(e.StudentCaseId, item =>
            {
                item.ImageUrl = ManagedStudentViewModel.SyncingImage;
                item.Status = e.IsCompleted ? "Downloaded" : "Downloading";
                // Completed is a percentage: a value of 40 gives a Progress of 0.4.
                item.Progress = (double)e.Completed / 100d;
                item.ShowProgress = !e.IsCompleted;

                // On completion the row leaves the available list, and a new idle item joins the
                // device list, which is then rebuilt sorted by name.
                if (e.IsCompleted)
                {
                    available.Remove(item);
                    ShowAvailable();
                    StudentsOnDevice.Add(new ManagedStudentViewModel(item.StudentCaseId, item.Name));
                    StudentsOnDevice = new ObservableCollection<ManagedStudentViewModel>(StudentsOnDevice.OrderBy(x => x.Name));
                }
            });
        }

        private void SyncFailed(object sender, ErrorArgs e)
        {
            OnStudent(e.StudentCaseId, item =>
            {
                // Setting ShowProgress to false lets AddStudent start this student again. The row
                // stays in the available list and shows the error.
                item.ImageUrl = ManagedStudentViewModel.ErrorImage;
                item.Status = null;
                item.ShowProgress = false;
                item.ErrorMessage = $"Error: {e.Message}";
            });
        }

        /// <summary>
        /// Sync events come from a background thread; the row is changed on the main thread.
        /// </summary>
        private void OnStudent(Guid studentCaseId, Action<ManagedStudentViewModel> change)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only rows in the available list are looked up, so events for students not in
                // that list are ignored. Ids are compared in their string form.
                var item = available.FirstOrDefault(x => x.StudentCaseId == studentCaseId.ToString());
                if (item != null)
                    change(item);
            });
        }

        #endregion
    }
}
