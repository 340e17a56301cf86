/*
 * Loads, edits and saves one playlist's session settings for a student on this device. The
 * constructor reads the student and builds fixed momentum and selection lists. LoadSettings then
 * checks exactly one item in each list, using the playlist's kept entry or else the student's own
 * values. Check and CheckValue keep each list single-choice. Check ignores taps while settings are
 * locked, and ignores momentum taps while momentum is off. Values with no control on the page are
 * carried from the load into the save, and GoBack navigates back even when saving fails.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.RealmDomain;
using Serilog;
using Xamarin.Forms;
using Student = QuadeVio.Catalyst.Domain.Student;

namespace QuadeVio.Catalyst.ViewModels.SessionSettings
{
    /// <summary>
    /// The settings of a teaching playlist on this device: auto advance, momentum (on or off, and its
    /// type) and how the next target is selected. They start from the settings kept for the playlist,
    /// else from the student's; leaving the page keeps them in the student's teaching state, where a
    /// session of the playlist (or of every playlist, when saved for every session) reads them.
    /// A student whose session settings are locked keeps the student's momentum and selection.
    /// </summary>
    public class SessionSettingsViewModel : ViewBaseModel
    {
        private const string PageNameAnalytics = "Session Settings";
        /// <summary>
        /// The probe count written when momentum is on but the loaded count is zero.
        /// </summary>
        private const int DefaultMomentumProbes = 2;

        private readonly IUnitOfWork unitOfWork;
        private readonly IMainPage mainPage;
        private readonly IAnalyticsService analyticsService;
        private readonly Guid orgId;
        private readonly Guid studentCaseId;
        private readonly Guid therapistId;
        private readonly string sessionGroupId;
        private readonly SessionKind sessionKind;
        /// <summary>
        /// May be null when the repository has no student for the id; the defaults then fall back
        /// to fixed values.
        /// </summary>
        private readonly Student student;
        /// <summary>
        /// Read once. While it is true, Check ignores every tap, and the choices change only
        /// through CheckValue, which loading and ResetToDefault use.
        /// </summary>
        private readonly bool settingsLocked;

        /// <summary>
        /// These three have no control on the page. They are loaded from the kept entry or the
        /// student, and Save writes them back as they are.
        /// </summary>
        private int correctionTrials;
        private int numberMomentumProbes;
        private bool stickyPrograms;
        private bool autoAdvanceToggled;
        private bool momentumToggled;
        private bool saveSessionSettingsToggled;

        public SessionSettingsViewModel(IUnitOfWork unitOfWork, IMainPage mainPage, IAnalyticsService analyticsService, Guid orgId,
            Guid studentCaseId, Guid therapistId, string sessionGroupId, SessionKind sessionKind)
        {
            this.unitOfWork = unitOfWork;
            this.mainPage = mainPage;
            this.analyticsService = analyticsService;
            this.orgId = orgId;
            this.studentCaseId = studentCaseId;
            this.therapistId = therapistId;
            this.sessionGroupId = sessionGroupId;
            this.sessionKind = sessionKind;

            student = unitOfWork.StudentRepository.Get(studentCaseId);
            settingsLocked = student?.LockSessionSettings ?? false;

            MomentumTypes = new ObservableCollection<CheckItem>(new[]
            {
                new CheckItem("Intermixed", (int)MomentumType.Intermixed),
                new CheckItem("Suggested", (int)MomentumType.Suggested),
                new CheckItem("Multiple Scored", (int)MomentumType.MultipleScored),
                new CheckItem("Random", (int)MomentumType.Random),
                new CheckItem("Momentum Check", (int)MomentumType.MomentumCheck),
                new CheckItem("Continuous", (int)MomentumType.Continuous),
                new CheckItem("Repeated", (int)MomentumType.Repeated),
                new CheckItem("Miscellaneous", (int)MomentumType.Miscellaneous)
            });

            SelectionTypes = new ObservableCollection<CheckItem>(new[]
            {
                new CheckItem("Random", (int)TargetSelectionMode.Random),
                new CheckItem("Weighted Least Frequent", (int)TargetSelectionMode.WeightedLeastFrequent),
                new CheckItem("Ordered", (int)TargetSelectionMode.Ordered)
            });

            LoadSettings();
        }

        #region Properties

        public ObservableCollection<CheckItem> MomentumTypes { get; }

        public ObservableCollection<CheckItem> SelectionTypes { get; }

        public bool AutoAdvanceToggled
        {
            get => autoAdvanceToggled;
            set
            {
                if (autoAdvanceToggled == value)
                    return;

                autoAdvanceToggled = value;
                RaisePropertyChanged(() => AutoAdvanceToggled);
            }
        }

        public bool MomentumToggled
        {
            get => momentumToggled;
            set
            {
                if (momentumToggled == value)
                    return;

                momentumToggled = value;
                RaisePropertyChanged(() => MomentumToggled);
                // MomentumControlEnabled depends on this switch, so its change is raised too.
                RaisePropertyChanged(() => MomentumControlEnabled);
            }
        }

        /// <summary>
        /// The momentum choices can be changed while momentum is on and the student's settings are
        /// not locked.
        /// </summary>
        public bool MomentumControlEnabled => MomentumToggled && !settingsLocked;

        public bool SaveSessionSettingsToggled
        {
            get => saveSessionSettingsToggled;
            set
            {
                if (saveSessionSettingsToggled == value)
                    return;

                saveSessionSettingsToggled = value;
                RaisePropertyChanged(() => SaveSessionSettingsToggled);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// A new command is built on each read. The tapped item is the parameter, and a null item
        /// is ignored.
        /// </summary>
        public ICommand MomentumTypeSelectedCommand => new Command<CheckItem>(item => Check(MomentumTypes, item));

        public ICommand SelectionTypesSelectedCommand => new Command<CheckItem>(item => Check(SelectionTypes, item));

        public ICommand ResetToDefaultCommand => new Command(ResetToDefault);

        public ICommand GoBack => new Command(SaveAndReturn);

        #endregion

        #region Private methods

        private void LoadSettings()
        {
            var state = unitOfWork.TeachingStateRepository.GetState(studentCaseId);
            // Only this playlist's entry is read. With no state or no entry, the student's values
            // are used instead.
            var saved = state?.SessionSettings.FirstOrDefault(x => x.SessionGroupId == sessionGroupId);

            if (saved == null)
            {
                ApplyStudentDefaults();
                return;
            }

            // A kept entry replaces every value, including the three with no control on the page.
            correctionTrials = saved.CorrectTrials;
            numberMomentumProbes = saved.NumberMomentumProbes;
            stickyPrograms = saved.StickyPrograms;
            AutoAdvanceToggled = saved.AutoAdvance;
            MomentumToggled = saved.MomentumProbes;
            SaveSessionSettingsToggled = saved.IsDefaultSessionSelected;
            CheckValue(MomentumTypes, saved.MomentumType);
            CheckValue(SelectionTypes, saved.TargetSelectionMode);
        }

        private void ApplyStudentDefaults()
        {
            // With no student: one correction trial, no momentum probes, momentum type Suggested
            // and selection Weighted Least Frequent.
            correctionTrials = student?.CorrectionTrials ?? 1;
            numberMomentumProbes = student?.MomentumProbes ?? 0;
            stickyPrograms = false;
            AutoAdvanceToggled = true;
            // Momentum starts on only when there are probes. For example, a student with 3 probes
            // loads with momentum on, and with 0 probes it loads off.
            MomentumToggled = numberMomentumProbes > 0;
            SaveSessionSettingsToggled = false;
            CheckValue(MomentumTypes, student?.MomentumType ?? (int)MomentumType.Suggested);
            CheckValue(SelectionTypes, student?.SelectionMode ?? (int)TargetSelectionMode.WeightedLeastFrequent);
        }

        private void Check(ObservableCollection<CheckItem> items, CheckItem item)
        {
            // A null item, locked settings, or a momentum tap while momentum is off leaves the
            // list unchanged. The list is compared by instance, so selection taps do not depend on
            // momentum.
            if (item == null || settingsLocked || (items == MomentumTypes && !MomentumControlEnabled))
                return;

            foreach (var each in items)
            {
                // Exactly one item stays checked: the tapped one. Tapping the checked item again
                // leaves it checked.
                each.IsChecked = each == item;
            }
        }

        private static void CheckValue(ObservableCollection<CheckItem> items, int value)
        {
            // A value with no matching item falls back to the first item, so one item is always
            // checked. For example, an unknown momentum value checks Intermixed.
            var match = items.FirstOrDefault(x => x.Value == value) ?? items.First();
            foreach (var each in items)
            {
                each.IsChecked = each == match;
            }
        }

        private void ResetToDefault()
        {
            analyticsService.TrackAction(PageNameAnalytics, "ResetToDefault");
            // Goes back to the student's values, not to the playlist's kept entry, and nothing is
            // saved until GoBack.
            ApplyStudentDefaults();
        }

        private void SaveAndReturn()
        {
            analyticsService.TrackAction(PageNameAnalytics, "GoBack");

            try
            {
                Save();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error saving session settings");
                analyticsService.TrackErrorByMethodName(e, "SaveAndReturn");
            }

            // Navigation runs whether or not the save succeeded. Phones return to the student's
            // detail page; other devices return to the student list.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                mainPage.NavigateToStudentDetail(orgId, therapistId, studentCaseId.ToString(), sessionGroupId);
            }
            else
            {
                mainPage.NavigateToListStudents(orgId, therapistId, studentCaseId.ToString(), sessionGroupId);
            }
        }

        /// <summary>
        /// Keeps the settings for the playlist. Saved for every session, they become the only
        /// default of the student.
        /// </summary>
        private void Save()
        {
            var repository = unitOfWork.TeachingStateRepository;
            var state = repository.GetState(studentCaseId);
            if (state == null)
            {
                repository.Save(new TeachingState(studentCaseId.ToString()));
                state = repository.GetState(studentCaseId);
            }

            // First relies on one checked item in each list, which CheckValue and Check maintain.
            var momentumType = MomentumTypes.First(x => x.IsChecked).Value;
            var selectionMode = SelectionTypes.First(x => x.IsChecked).Value;
            // For example, momentum on with 0 loaded probes saves 2. With momentum off, the loaded
            // count is saved unchanged together with the momentum flag off.
            var probes = MomentumToggled && numberMomentumProbes == 0 ? DefaultMomentumProbes : numberMomentumProbes;

            if (SaveSessionSettingsToggled)
            {
                // When this entry is saved for every session, every other entry that holds that
                // flag is rewritten with its own values and the flag cleared, so afterwards this
                // entry is the only one with it. ToList takes those entries before any update
                // runs.
                foreach (var other in state.SessionSettings.Where(x => x.IsDefaultSessionSelected && x.SessionGroupId != sessionGroupId).ToList())
                {
                    repository.UpdateSessionSetting(state, other.SessionGroupId, other.MomentumType, other.TargetSelectionMode, other.CorrectTrials,
                        other.AutoAdvance, other.NumberMomentumProbes, other.MomentumProbes, other.MassTrials, other.StickyPrograms, other.SessionKind, false);
                }
            }

            // Mass trials is saved as the opposite of auto advance; for example, auto advance off
            // saves mass trials on. The session kind is stored as its integer value.
            repository.UpdateSessionSetting(state, sessionGroupId, momentumType, selectionMode, correctionTrials, AutoAdvanceToggled,
                probes, MomentumToggled, !AutoAdvanceToggled, stickyPrograms, (int)sessionKind, SaveSessionSettingsToggled);
        }

        #endregion
    }
}
