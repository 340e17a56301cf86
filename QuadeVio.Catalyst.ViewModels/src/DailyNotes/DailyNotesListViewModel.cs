/*
 * Loads a student's notes once, at construction, into an observable list ordered newest first, and
 * moves between the list, detail and edit pages through the host callbacks in Navigation; any
 * callback left unset is skipped. Every change of selection goes through Select, which marks one
 * item, raises the dependent properties and re-evaluates EditNoteCommand. An edit starts in
 * StartEditing, which keeps the title and body so Cancel can restore them, and ends in
 * StopEditing. Between the two, isEditing tells Cancel whether it is leaving the edit page or the
 * detail page. Saving or publishing moves the note to the top of the list and selects it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using Serilog;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.DailyNotes
{
    /// <summary>
    /// The daily notes of a student: the list (the published notes and the therapist's own drafts,
    /// newest first), the note selected in it, and creating, editing, saving and publishing a note.
    /// The host moves between the list, detail and edit pages through <see cref="Navigation"/>.
    /// </summary>
    public class DailyNotesListViewModel : BaseViewModel
    {
        private readonly Navigation navigation;
        private readonly UserData userData;
        /// <summary>
        /// Used only by LoadNotes, to read the student's notes.
        /// </summary>
        private readonly UnitOfWork unitOfWork = new UnitOfWork();

        private ObservableCollection<DailyNoteViewModel> notes = new ObservableCollection<DailyNoteViewModel>();
        private DailyNoteViewModel selectedNote;
        /// <summary>
        /// Kept by StartEditing; the Discard button of Cancel writes these back to a note without
        /// IsNew set.
        /// </summary>
        private string originalTitle;
        private string originalBody;
        /// <summary>
        /// True from StartEditing until StopEditing. Cancel reads it to tell the edit page from the
        /// detail page.
        /// </summary>
        private bool isEditing;

        public DailyNotesListViewModel(Navigation navigation, UserData userData)
        {
            this.navigation = navigation;
            this.userData = userData;

            CreateCommand = new Command(Create);
            ExitCommand = new Command(() => navigation.Exit?.Invoke());
            CancelCommand = new Command(Cancel);
            EditNoteCommand = new Command(EditNote, () => ShouldShowEditButton);
            SaveDraftCommand = new Command(SaveDraft);
            PublishCommand = new Command(Publish);

            // Runs synchronously, so Notes is filled, or left empty on failure, before the
            // constructor returns.
            LoadNotes();
        }

        #region Properties

        public ObservableCollection<DailyNoteViewModel> Notes
        {
            get => notes;
            set
            {
                notes = value;
                OnPropertyChanged();
            }
        }

        public DailyNoteViewModel SelectedNote
        {
            get => selectedNote;
            set
            {
                // Setting the note already selected does nothing, so the timeout is not reset and
                // the detail page is not opened again.
                if (selectedNote == value)
                    return;

                Select(value);
                navigation.ResetTimeout?.Invoke();

                // Only the list-only layout moves to the detail page. Clearing the selection, or
                // any other layout, stays on the current page.
                if (value != null && navigation.DisplayMode == DisplayModeEnum.List)
                {
                    navigation.ToDetail?.Invoke();
                }
            }
        }

        /// <summary>
        /// Only the therapist's own drafts can be edited; a published note is final.
        /// </summary>
        public bool ShouldShowEditButton => SelectedNote != null && SelectedNote.IsDraft && SelectedNote.TherapistId == userData.TherapistId;

        public Command CreateCommand { get; }

        public Command ExitCommand { get; }

        public Command CancelCommand { get; }

        public Command EditNoteCommand { get; }

        public Command SaveDraftCommand { get; }

        public Command PublishCommand { get; }

        #endregion

        #region Private methods

        private void LoadNotes()
        {
            try
            {
                // Keeps notes not deleted that are either published or drafts of the signed-in
                // therapist. For example, another therapist's draft is left out, while a published
                // note by any therapist is kept. Ordering by the UTC time puts the newest first.
                var stored = unitOfWork.NoteRepository.GetNotes(userData.StudentCaseId)
                    .Where(x => !x.IsDeleted && (!x.IsDraft || x.TherapistIdGuid == userData.TherapistId))
                    .Select(x => new DailyNoteViewModel(x.NoteIdGuid, x.StudentCaseIdGuid, x.TherapistIdGuid, x.TherapistName,
                        x.TimestampUTC.UtcDateTime, x.TimeStampOffset, x.Title, x.Body, x.IsDraft))
                    .OrderByDescending(x => x.TimeStampUtc);
                // Assigned through the setter so a bound list sees the new collection. On an
                // exception the empty collection from the field initializer stays, and the error
                // is only logged.
                Notes = new ObservableCollection<DailyNoteViewModel>(stored);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error loading daily notes");
            }
        }

        private void Select(DailyNoteViewModel note)
        {
            selectedNote = note;
            foreach (var item in Notes)
            {
                // Marks only the given note; with null every item is cleared. A new note that is
                // not in Notes yet is selected while no list item shows as selected.
                item.IsSelected = item == note;
            }
            OnPropertyChanged(nameof(SelectedNote));
            OnPropertyChanged(nameof(ShouldShowEditButton));
            // The command's CanExecute reads ShouldShowEditButton, which changes with the
            // selection, so it is re-evaluated here.
            EditNoteCommand.ChangeCanExecute();
        }

        private void Create()
        {
            navigation.ResetTimeout?.Invoke();
            // The new note is selected but not added to Notes. It joins the list only through
            // Keep, and StopEditing drops the selection if it never gets there.
            Select(new DailyNoteViewModel(userData));
            StartEditing();
        }

        private void EditNote()
        {
            // Repeats the CanExecute rule, so with no selection, a published note or another
            // therapist's draft this does nothing.
            if (!ShouldShowEditButton)
                return;

            navigation.ResetTimeout?.Invoke();
            StartEditing();
        }

        private void StartEditing()
        {
            originalTitle = SelectedNote.Title;
            originalBody = SelectedNote.Body;
            // Cleared so IsDirty reflects only changes made during this edit; Cancel asks before
            // leaving only when it is set again.
            SelectedNote.IsDirty = false;
            isEditing = true;
            navigation.ToEdit?.Invoke();
        }

        /// <summary>
        /// Leaves the edit page (asking first when there are changes, which are then undone) or the
        /// detail page.
        /// </summary>
        private void Cancel()
        {
            navigation.ResetTimeout?.Invoke();

            if (!isEditing)
            {
                navigation.ToList?.Invoke();
                return;
            }

            // With no changes there is nothing to undo, so the editor is left without asking.
            if (SelectedNote == null || !SelectedNote.IsDirty)
            {
                StopEditing();
                return;
            }

            navigation.ShowAlert?.Invoke(new AlertProperties
            {
                Title = "Discard changes?",
                Message = "The changes to this note will be lost.",
                LeftButtonText = "Keep Editing",
                LeftButtonAction = () => { },
                RightButtonText = "Discard",
                RightButtonAction = () =>
                {
                    // A note with IsNew set is not restored. If it was never kept it is absent
                    // from Notes, and StopEditing clears the selection.
                    if (!SelectedNote.IsNew)
                    {
                        SelectedNote.Title = originalTitle;
                        SelectedNote.Body = originalBody;
                        SelectedNote.IsDirty = false;
                    }
                    StopEditing();
                }
            });
        }

        private void SaveDraft()
        {
            navigation.ResetTimeout?.Invoke();
            // Without a title an alert is shown, and the edit page stays open.
            if (!HasTitle())
                return;

            SelectedNote.Save();
            SelectedNote.IsDirty = false;
            // Keep adds a new note to the list or moves an edited one to the top, and selects it.
            Keep(SelectedNote);
            StopEditing();
        }

        private void Publish()
        {
            navigation.ResetTimeout?.Invoke();
            if (!HasTitle())
                return;

            // Captured now so the Publish button of the alert acts on this note, whatever the
            // selection is when the button is pressed.
            var note = SelectedNote;
            navigation.ShowAlert?.Invoke(new AlertProperties
            {
                Title = "Publish note?",
                Message = "A published note can no longer be edited.",
                LeftButtonText = "Cancel",
                LeftButtonAction = () => { },
                RightButtonText = "Publish",
                RightButtonAction = () =>
                {
                    note.Publish();
                    // With these flags set, the note appears final in the list, and
                    // ShouldShowEditButton is false once Keep selects it again.
                    note.IsDraft = false;
                    note.IsNew = false;
                    note.IsDirty = false;
                    Keep(note);
                    StopEditing();
                }
            });
        }

        private bool HasTitle()
        {
            if (SelectedNote != null && !string.IsNullOrWhiteSpace(SelectedNote.Title))
                return true;

            navigation.ShowAlert?.Invoke(new AlertProperties
            {
                Title = "Title required",
                Message = "Please enter a title for the note.",
                LeftButtonText = "Cancel",
                LeftButtonAction = () => { },
                RightButtonText = "OK",
                RightButtonAction = () => { }
            });
            // Both alert buttons do nothing. The caller returns, and the edit page stays open.
            return false;
        }

        /// <summary>
        /// Puts a saved note at the top of the list, where the newest notes are.
        /// </summary>
        private void Keep(DailyNoteViewModel note)
        {
            // Remove does nothing for a note not yet in the list, so these two steps both add a
            // new note and move an edited one. For example, a draft third in the list becomes
            // first.
            Notes.Remove(note);
            Notes.Insert(0, note);
            Select(note);
        }

        private void StopEditing()
        {
            isEditing = false;
            // A note that was never kept, such as a new note that was cancelled, is deselected so
            // that no selection remains for a note missing from the list.
            if (SelectedNote != null && !Notes.Contains(SelectedNote))
            {
                Select(null);
            }
            navigation.ToList?.Invoke();
        }

        #endregion
    }
}
