/*
 * Lists the programs the program service returns for the student TeachingService currently holds,
 * the playlist and the session kind, each checked according to the choice kept in the teaching
 * state. On exit, every program's checked state is written back and the checked names are passed
 * to TeachingService. Each item's PropertyChanged is handled, so the validation message hides as
 * soon as a program is checked again. Exit refuses to leave while there are programs and none is
 * checked, and it detaches those handlers before navigating. Errors while loading or saving are
 * logged and do not block the page.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using Serilog;
using Xamarin.Forms;
using TeachingState = QuadeVio.Catalyst.RealmDomain.TeachingState;

namespace QuadeVio.Catalyst.ViewModels.SessionSettings
{
    /// <summary>
    /// The programs of the selected student's playlist, checked when their targets are taught in the
    /// session. The choice is kept in the student's teaching state and given to the teaching service;
    /// at least one program must stay checked.
    /// </summary>
    public class SelectProgramViewModel : ViewBaseModel
    {
        private readonly IMainPage mainPage;
        private readonly IUnitOfWork unitOfWork;
        private readonly Guid orgId;
        private readonly Guid userId;
        private readonly string sessionGroupId;
        private readonly SessionKind kind;
        private readonly Guid studentCaseId;

        private ObservableCollection<ProgramItem> programs = new ObservableCollection<ProgramItem>();
        private bool isErrorValidationVisibile;

        public SelectProgramViewModel(IMainPage mainPage, IUnitOfWork unitOfWork, Guid orgId, Guid userId, string sessionGroupId, SessionKind kind,
            IProgramService programService)
        {
            this.mainPage = mainPage;
            this.unitOfWork = unitOfWork;
            this.orgId = orgId;
            this.userId = userId;
            this.sessionGroupId = sessionGroupId;
            this.kind = kind;
            // Read from the student TeachingService holds at construction; with no student it is
            // Guid.Empty, and every lookup uses that id.
            studentCaseId = TeachingService.Instance.Student?.StudentCaseId ?? Guid.Empty;

            LoadPrograms(programService);
        }

        public ObservableCollection<ProgramItem> Programs
        {
            get => programs;
            set
            {
                programs = value;
                RaisePropertyChanged(() => Programs);
            }
        }

        public bool IsErrorValidationVisibile
        {
            get => isErrorValidationVisibile;
            set
            {
                if (isErrorValidationVisibile == value)
                    return;

                isErrorValidationVisibile = value;
                RaisePropertyChanged(() => IsErrorValidationVisibile);
            }
        }

        public ICommand ExitSelectProgramCommand => new Command(Exit);

        /// <summary>
        /// The playlist's programs, each checked as kept before; a program not kept yet is checked.
        /// </summary>
        private void LoadPrograms(IProgramService programService)
        {
            try
            {
                // A playlist id that is not a GUID gives a null group, which is passed to the
                // program service as it is.
                SessionGroup group = Guid.TryParse(sessionGroupId, out var groupId)
                    ? unitOfWork.SessionGroupRepository.GetSqlSessionGroup(groupId)
                    : null;

                // Only this playlist's entries; null when the student has no teaching state.
                var saved = unitOfWork.TeachingStateRepository.GetState(studentCaseId)?.Programs
                    .Where(x => x.SessionGroupId == sessionGroupId)
                    .ToList();

                var items = programService.GetPrograms(studentCaseId, group, kind).Keys
                    .Select(name => new ProgramItem(name, saved?.FirstOrDefault(x => x.Name == name)?.Selected ?? true))
                    .ToList();

                // Handlers are attached before the items are exposed, and Exit removes them again.
                items.ForEach(x => x.PropertyChanged += ProgramChanged);
                Programs = new ObservableCollection<ProgramItem>(items);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error loading the programs of {SessionGroupId}", sessionGroupId);
            }
        }

        private void ProgramChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only hides the message. Exit is the only place that shows it.
            if (e.PropertyName == nameof(ProgramItem.IsChecked) && Programs.Any(x => x.IsChecked))
            {
                IsErrorValidationVisibile = false;
            }
        }

        private void Exit()
        {
            var selected = Programs.Where(x => x.IsChecked).Select(x => x.ProgramName).ToArray();
            // An empty list can be left. A non-empty list needs at least one checked program;
            // otherwise the message shows and the page stays.
            if (Programs.Count > 0 && selected.Length == 0)
            {
                IsErrorValidationVisibile = true;
                return;
            }

            try
            {
                // A failed save is logged, and the page is still left.
                Save(selected);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error saving the selected programs");
            }

            foreach (var program in Programs)
            {
                // Detached so these items no longer call back into this view model.
                program.PropertyChanged -= ProgramChanged;
            }

            if (Device.Idiom == TargetIdiom.Phone)
            {
                mainPage.NavigateToStudentDetail(orgId, userId, studentCaseId.ToString(), sessionGroupId);
            }
            else
            {
                mainPage.NavigateToListStudents(orgId, userId, studentCaseId.ToString(), sessionGroupId);
            }
        }

        private void Save(string[] selected)
        {
            var repository = unitOfWork.TeachingStateRepository;
            var state = repository.GetState(studentCaseId);
            if (state == null)
            {
                repository.Save(new TeachingState(studentCaseId.ToString()));
                state = repository.GetState(studentCaseId);
            }

            foreach (var program in Programs)
            {
                // Every program is written, checked or not, so unchecking a program is kept too.
                repository.UpdateProgam(state, sessionGroupId, program.ProgramName, program.IsChecked);
            }

            // Exit calls this only with at least one checked program or with an empty list. With
            // an empty list, TeachingService is left as it was.
            if (selected.Length > 0)
            {
                TeachingService.Instance.SetSelectedPrograms(selected, sessionGroupId);
            }
        }
    }
}
