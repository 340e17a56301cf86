/*
 * Builds a checklist of the student's maintenance level names and a choice between all maintenance
 * targets and only those not yet probed, starting from the teaching state kept for one maintenance
 * group. LoadSettings runs once, in the constructor. GoBack creates the teaching state when the
 * student has none, updates the group's maintenance setting and passes the checked levels to
 * TeachingService. A failed save is logged and tracked, and the page returns to the student view
 * either way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.RealmDomain;
using Serilog;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SessionSettings
{
    /// <summary>
    /// The maintenance settings of a student on this device: all maintenance targets or only those
    /// not yet probed, and the maintenance levels their targets come from. Leaving the page keeps
    /// them in the student's teaching state, which the maintenance session reads.
    /// </summary>
    public class MaintenanceSettingsViewModel : ViewBaseModel
    {
        private const string PageNameAnalytics = "Maintenance Settings";

        private readonly IUnitOfWork unitOfWork;
        private readonly IMainPage mainPage;
        private readonly IAnalyticsService analyticsService;
        private readonly string maintGroupId;
        private readonly Guid orgId;
        private readonly Guid studentCaseId;
        private readonly Guid therapistId;

        /// <summary>
        /// Starts true, the same default LoadSettings applies when nothing is kept for the group.
        /// </summary>
        private bool allMaintenanceSelected = true;
        private bool saveSessionSettingsToggled;
        private ObservableCollection<CheckItem> maintenanceLevels = new ObservableCollection<CheckItem>();

        public MaintenanceSettingsViewModel(IUnitOfWork unitOfWork, IMainPage mainPage, IAnalyticsService analyticsService, string maintGroupId,
            Guid orgId, Guid studentCaseId, Guid therapistId)
        {
            this.unitOfWork = unitOfWork;
            this.mainPage = mainPage;
            this.analyticsService = analyticsService;
            this.maintGroupId = maintGroupId;
            this.orgId = orgId;
            this.studentCaseId = studentCaseId;
            this.therapistId = therapistId;

            LoadSettings();
        }

        #region Properties

        public bool AllMaintenanceSelected
        {
            get => allMaintenanceSelected;
            set
            {
                if (allMaintenanceSelected == value)
                    return;

                allMaintenanceSelected = value;
                RaisePropertyChanged(() => AllMaintenanceSelected);
                RaisePropertyChanged(() => NotYetProbedSelected);
            }
        }

        /// <summary>
        /// Only the maintenance targets that can be probed now; the other choice of
        /// <see cref="AllMaintenanceSelected"/>.
        /// </summary>
        public bool NotYetProbedSelected
        {
            // Has no field of its own: it reads and writes the inverse of allMaintenanceSelected,
            // and the AllMaintenanceSelected setter raises the change for both properties.
            get => !allMaintenanceSelected;
            set => AllMaintenanceSelected = !value;
        }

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

        public ObservableCollection<CheckItem> MaintenanceLevels
        {
            get => maintenanceLevels;
            set
            {
                maintenanceLevels = value;
                RaisePropertyChanged(() => MaintenanceLevels);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// A new Command is built on each read; these commands hold no state of their own.
        /// </summary>
        public ICommand ResetToDefaultCommand => new Command(ResetToDefault);

        public ICommand GoBack => new Command(SaveAndReturn);

        #endregion

        #region Private methods

        /// <summary>
        /// The levels are those of the student's maintenance targets. With no levels kept, every
        /// level is checked, as the session then takes targets from all of them.
        /// </summary>
        private void LoadSettings()
        {
            var state = unitOfWork.TeachingStateRepository.GetState(studentCaseId);
            // Only this maintenance group's entry is used. With no state or no entry, saved is
            // null and the defaults below apply.
            var saved = state?.MaintenanceSettings.FirstOrDefault(x => x.MaintenanceGroupId == maintGroupId);

            // The kept levels are one comma-separated string, and empty entries are dropped. For
            // example, "A,,B" gives A and B, and a missing or empty string gives no levels.
            var savedLevels = (saved?.CommaSeperatedSelectedMaintenanceLevels ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Blank names are dropped, duplicates merged, and the rest sorted alphabetically.
            var names = unitOfWork.TargetRepository.GetAllMaintenanceLevelNames(studentCaseId)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct()
                .OrderBy(x => x);

            MaintenanceLevels = new ObservableCollection<CheckItem>(
                names.Select(x => new CheckItem(x, isChecked: savedLevels.Length == 0 || savedLevels.Contains(x))));

            // Set through the properties so the bound switches update. With nothing kept: all
            // targets, and not saved as default.
            AllMaintenanceSelected = saved?.AllMaintenanceSelected ?? true;
            SaveSessionSettingsToggled = saved?.IsDefaultMaintenanceSelected ?? false;
        }

        private void ResetToDefault()
        {
            analyticsService.TrackAction(PageNameAnalytics, "ResetToDefault");

            // Restores the values LoadSettings uses when nothing is kept: all targets, not the
            // default, and every level checked.
            AllMaintenanceSelected = true;
            SaveSessionSettingsToggled = false;
            foreach (var level in MaintenanceLevels)
            {
                level.IsChecked = true;
            }
        }

        private void SaveAndReturn()
        {
            analyticsService.TrackAction(PageNameAnalytics, "GoBack");

            try
            {
                var repository = unitOfWork.TeachingStateRepository;
                var state = repository.GetState(studentCaseId);
                if (state == null)
                {
                    // The new state is saved and then read again through GetState, so the update
                    // below works on the state the repository returns.
                    repository.Save(new TeachingState(studentCaseId.ToString()));
                    state = repository.GetState(studentCaseId);
                }

                // Checked names, in list order, which is alphabetical.
                var levels = MaintenanceLevels.Where(x => x.IsChecked).Select(x => x.Name).ToArray();

                repository.UpdateMaintenanceSetting(state, maintGroupId, SaveSessionSettingsToggled, AllMaintenanceSelected, levels);
                // When no level is checked, TeachingService is given null rather than an empty
                // array.
                TeachingService.Instance.SetSelectedMaintenanceLevels(levels.Length == 0 ? null : levels);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error saving maintenance settings");
                analyticsService.TrackErrorByMethodName(e, "SaveAndReturn");
            }

            // Runs even when saving failed. Phones return to the student's detail page; other
            // devices return to the student list.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                mainPage.NavigateToStudentDetail(orgId, therapistId, studentCaseId.ToString(), maintGroupId);
            }
            else
            {
                mainPage.NavigateToListStudents(orgId, therapistId, studentCaseId.ToString(), maintGroupId);
            }
        }

        #endregion
    }
}
