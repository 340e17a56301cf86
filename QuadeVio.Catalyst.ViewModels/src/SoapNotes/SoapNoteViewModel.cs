/*
 * Presents a student's SOAP notes to the list, summary and detail pages. The constructors copy the
 * notes, load the student for time-zone conversion and build one list item per note. The detail
 * constructor then selects a note. Selecting a note highlights it, copies its header fields and,
 * except on the phone list, builds its read-only answers from the form entries. On the phone list,
 * selecting a note instead records its id in a static field and calls loadSummary, so the summary
 * page's view model, built with the detail constructor, selects the same note.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Services;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using Serilog;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    /// <summary>
    /// The SOAP notes of a student: the list of notes (drafts first, then the saved ones, newest first),
    /// the note selected in it with its answers, and the create, edit and exit actions its pages offer.
    /// The template chooser hides and shows the list through the visibility flags.
    /// </summary>
    public class SoapNoteViewModel : BaseViewModel
    {
        private const string PageNameAnalytics = "SOAP Notes";
        /// <summary>
        /// Form entry types shown as headers: an entry of either type becomes a header row and
        /// never an answer row.
        /// </summary>
        private const int SectionHeaderEntryType = 1;
        private const int SubCategoryEntryType = 2;

        // The note chosen on the phone list, shown again by the summary page that the list opens.
        private static Guid selectedSoapNoteResponseId;

        private readonly IUnitOfWork unitOfWork;
        private readonly IAnalyticsService analyticsService;
        private readonly User user;
        private readonly Student student;
        /// <summary>
        /// The notes are copied into this view model's own list, so later changes to the caller's
        /// list do not shift positions. SelectedSoapNote maps a list item back to its note by
        /// position in this list.
        /// </summary>
        private readonly List<SoapNoteListViewModel> soapNotes = new List<SoapNoteListViewModel>();
        /// <summary>
        /// Null for the phone-list constructor, so the edit command then does nothing.
        /// </summary>
        private readonly Action<SoapNoteListViewModel, SoapNoteItemViewModel> edit;
        private readonly Action create;
        private readonly Action exit;
        private readonly Action resetTimeout;
        /// <summary>
        /// Set only by the phone-list constructor. When it is set, choosing a note opens the
        /// summary and no answers are built here.
        /// </summary>
        private readonly Action loadSummary;
        /// <summary>
        /// Set only by the detail constructor; the cancel command calls it to go back to the list.
        /// </summary>
        private readonly Action loadListPage;
        private readonly bool isKindle;

        private ObservableCollection<SoapNoteItemViewModel> soapNoteItems = new ObservableCollection<SoapNoteItemViewModel>();
        private ObservableCollection<SoapNoteControlsViewModel> soapNoteObjects = new ObservableCollection<SoapNoteControlsViewModel>();
        private SoapNoteItemViewModel selectedNote;
        private string name;
        private string createdDate;
        private string timeRange;
        private string noteUpdated;
        private bool editButtonVisible;
        private bool createButtonVisible = true;
        private bool navigationVisible = true;
        private bool noteListVisible = true;
        private Color parentStackColor = Color.FromHex("#f5f5f6");

        /// <summary>
        /// The pages without notes (empty page, template chooser): create and exit only.
        /// </summary>
        public SoapNoteViewModel(Action create, Action exit)
        {
            // Only create and exit are set here, so the edit and cancel commands do nothing and
            // the lists stay empty.
            this.create = create;
            this.exit = exit;
        }

        /// <summary>
        /// The phone list: choosing a note opens its summary through <paramref name="loadSummary"/>.
        /// </summary>
        public SoapNoteViewModel(IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid organizationId, User user,
            List<SoapNoteListViewModel> soapNotes, Action create, Guid studentCaseId, Action resetTimeout, Action loadSummary, Action exit)
            : this(unitOfWork, analyticsService, user, soapNotes, null, create, exit, studentCaseId, resetTimeout, false)
        {
            // LoadNotes(false) selects nothing, so the user's first choice is what sets the static
            // id and calls loadSummary.
            this.loadSummary = loadSummary;
            LoadNotes(false);
        }

        /// <summary>
        /// The tablet list with its detail pane, and the phone summary (which goes back through
        /// <paramref name="loadListPage"/>): the chosen note's answers are shown and can be edited.
        /// </summary>
        public SoapNoteViewModel(IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid organizationId, User user,
            List<SoapNoteListViewModel> soapNotes, Action<SoapNoteListViewModel, SoapNoteItemViewModel> edit, Action create, Action exit,
            Guid studentCaseId, Action loadListPage, Action resetTimeout, bool isKindle = false)
            : this(unitOfWork, analyticsService, user, soapNotes, edit, create, exit, studentCaseId, resetTimeout, isKindle)
        {
            this.loadListPage = loadListPage;
            // Runs after loadListPage is set and while loadSummary is null, so the automatic
            // selection builds the answers instead of opening a summary.
            LoadNotes(true);
        }

        private SoapNoteViewModel(IUnitOfWork unitOfWork, IAnalyticsService analyticsService, User user, List<SoapNoteListViewModel> soapNotes,
            Action<SoapNoteListViewModel, SoapNoteItemViewModel> edit, Action create, Action exit, Guid studentCaseId, Action resetTimeout, bool isKindle)
        {
            this.unitOfWork = unitOfWork;
            this.analyticsService = analyticsService;
            this.user = user;
            this.edit = edit;
            this.create = create;
            this.exit = exit;
            this.resetTimeout = resetTimeout;
            this.isKindle = isKindle;
            if (soapNotes != null)
                this.soapNotes.AddRange(soapNotes);
            // Without a unit of work the student stays null, and ToLocal falls back to the
            // device's time zone.
            student = unitOfWork?.StudentRepository.Get(studentCaseId);
        }

        #region Commands

        /// <summary>
        /// Each read of this expression-bodied property builds a new Command. The create action is
        /// invoked after the analytics call and the timeout reset.
        /// </summary>
        public ICommand CreateCommand => new Command(() =>
        {
            analyticsService?.TrackAction(PageNameAnalytics, "Create");
            resetTimeout?.Invoke();
            create?.Invoke();
        });

        public ICommand ExitSoapNotesCommand => new Command(() =>
        {
            analyticsService?.TrackAction(PageNameAnalytics, "Exit");
            exit?.Invoke();
        });

        /// <summary>
        /// Does nothing, not even analytics, when no note is selected or the selected item's index
        /// lies outside the notes. The edit action receives both the note and its list item.
        /// </summary>
        public ICommand EditCommand => new Command(() =>
        {
            var note = SelectedSoapNote();
            if (note == null)
                return;

            analyticsService?.TrackAction(PageNameAnalytics, "Edit");
            resetTimeout?.Invoke();
            edit?.Invoke(note, SelectedNote);
        });

        public ICommand CancelCommand => new Command(() =>
        {
            resetTimeout?.Invoke();
            loadListPage?.Invoke();
        });

        #endregion

        #region Properties

        public ObservableCollection<SoapNoteItemViewModel> SoapNoteItems
        {
            get => soapNoteItems;
            set
            {
                soapNoteItems = value;
                OnPropertyChanged();
            }
        }

        public SoapNoteItemViewModel SelectedNote
        {
            get => selectedNote;
            set
            {
                // Null and the current note are ignored, so the selection can't be cleared, and
                // tapping the same note again doesn't reopen the summary.
                if (value == null || selectedNote == value)
                    return;

                selectedNote = value;
                OnPropertyChanged();
                ShowSelectedNote();

                // Phone list only: the id is stored before loadSummary runs, so the summary's view
                // model, created through loadSummary, can select the same note in LoadNotes.
                if (loadSummary != null)
                {
                    selectedSoapNoteResponseId = value.SoapNoteResponseId;
                    loadSummary.Invoke();
                }
            }
        }

        public ObservableCollection<SoapNoteControlsViewModel> SoapNoteObjects
        {
            get => soapNoteObjects;
            set
            {
                soapNoteObjects = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => name;
            set
            {
                // This setter and the other text, flag and color setters below raise a change only
                // when the value differs.
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged();
            }
        }

        public string CreatedDate
        {
            get => createdDate;
            set
            {
                if (createdDate == value)
                    return;
                createdDate = value;
                OnPropertyChanged();
            }
        }

        public string TimeRange
        {
            get => timeRange;
            set
            {
                if (timeRange == value)
                    return;
                timeRange = value;
                OnPropertyChanged();
            }
        }

        public string NoteUpdated
        {
            get => noteUpdated;
            set
            {
                if (noteUpdated == value)
                    return;
                noteUpdated = value;
                OnPropertyChanged();
            }
        }

        public bool EditButtonVisible
        {
            get => editButtonVisible;
            set
            {
                if (editButtonVisible == value)
                    return;
                editButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public bool CreateButtonVisible
        {
            get => createButtonVisible;
            set
            {
                if (createButtonVisible == value)
                    return;
                createButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public bool NavigationVisible
        {
            get => navigationVisible;
            set
            {
                if (navigationVisible == value)
                    return;
                navigationVisible = value;
                OnPropertyChanged();
            }
        }

        public bool NoteListVisible
        {
            get => noteListVisible;
            set
            {
                if (noteListVisible == value)
                    return;
                noteListVisible = value;
                OnPropertyChanged();
            }
        }

        public Color ParentStackColor
        {
            get => parentStackColor;
            set
            {
                if (parentStackColor == value)
                    return;
                parentStackColor = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds a list item for each note. With a detail to show, the note chosen before (on the
        /// phone list) or else the first one is selected.
        /// </summary>
        private void LoadNotes(bool showDetail)
        {
            // The items are built into a new collection and assigned once, so the bound list gets
            // a single change instead of one per note.
            var items = new ObservableCollection<SoapNoteItemViewModel>();
            for (int i = 0; i < soapNotes.Count; i++)
            {
                var note = soapNotes[i];
                // Index i links the item to soapNotes[i]. Notes with IsDraft get the label Draft
                // and all others an empty label.
                items.Add(new SoapNoteItemViewModel(note.SoapNoteResponseId, note.TherapistName, FormatDate(note), FormatTimeRange(note),
                    false, note.IsDraft ? "Draft" : string.Empty, i, note.PortalUserId, note.LastUpdatedDate, note.FormId, note.SoapNoteTemplateId));
            }
            SoapNoteItems = items;

            // With no notes nothing is selected, and the detail fields stay empty.
            if (showDetail && items.Count > 0)
            {
                // Example: after the phone list chose the third note, its id is in the static
                // field, so the third item is selected here; if no item has that id, the first
                // item is selected. Assigning SelectedNote runs ShowSelectedNote.
                SelectedNote = items.FirstOrDefault(x => x.SoapNoteResponseId == selectedSoapNoteResponseId) ?? items[0];
            }
        }

        private SoapNoteListViewModel SelectedSoapNote()
        {
            // An item whose Index doesn't fall within soapNotes yields null, and callers then skip
            // the note.
            if (SelectedNote == null || SelectedNote.Index < 0 || SelectedNote.Index >= soapNotes.Count)
                return null;
            return soapNotes[SelectedNote.Index];
        }

        private void ShowSelectedNote()
        {
            // Restarts the timeout on every selection, including the automatic one in LoadNotes.
            resetTimeout?.Invoke();

            // Only the selected item is green and bold. Every other item is reset to white and
            // normal, which clears the highlight of the previously selected item.
            foreach (var item in SoapNoteItems)
            {
                var isSelected = item == SelectedNote;
                item.HighlightColor = isSelected ? Color.FromHex("#52a300") : Color.White;
                item.SelectionAttribute = isSelected ? FontAttributes.Bold : FontAttributes.None;
            }

            var note = SelectedSoapNote();
            // If the item can't be mapped to a note, the highlight still changes, but Name and the
            // other detail fields keep their earlier values.
            if (note == null)
                return;

            Name = SelectedNote.Name;
            CreatedDate = SelectedNote.CreatedDate;
            TimeRange = SelectedNote.TimeRange;
            // Shown as month/day/four-digit year, then 12-hour time with AM or PM, converted
            // through ToLocal. It is empty when LastUpdatedDate has no value.
            NoteUpdated = note.LastUpdatedDate.HasValue ? $"Updated {ToLocal(note.LastUpdatedDate.Value):MM/dd/yyyy h:mm tt}" : string.Empty;
            // Editing is offered only to a user with the SOAP-note edit permission whose
            // PortalUserId matches the note's.
            EditButtonVisible = user != null && user.CanEditSoapNotes && note.PortalUserId == user.PortalUserId;

            // On the phone list the answers are left to the summary page's own view model, whose
            // loadSummary is null.
            if (loadSummary == null)
            {
                SoapNoteObjects = BuildAnswers(note);
            }
        }

        /// <summary>
        /// The note's answers in the order of its form, under the form's headers, each shown read-only.
        /// </summary>
        private ObservableCollection<SoapNoteControlsViewModel> BuildAnswers(SoapNoteListViewModel note)
        {
            var controls = new ObservableCollection<SoapNoteControlsViewModel>();
            // With no unit of work there are no form entries, so an empty list is returned.
            if (unitOfWork == null)
                return controls;

            try
            {
                var formatting = new SoapNoteFormatting();
                // Entries follow the form's SortOrder, which places each header above the entries
                // that follow it in the form.
                var formEntries = unitOfWork.FormEntryRepository.GetFormEntries(note.FormId).OrderBy(x => x.SortOrder);
                foreach (var entry in formEntries)
                {
                    // Header rows come from the form, not from the note. A header that isn't
                    // deleted is shown even when no answer falls under it, and a deleted header is
                    // skipped.
                    if (entry.Type == SectionHeaderEntryType || entry.Type == SubCategoryEntryType)
                    {
                        if (!entry.IsDeleted)
                        {
                            controls.Add(new SoapNoteControlsViewModel(entry.FormEntryId, entry.Text, entry.CustomEntryIdentifier)
                            {
                                ControlType = CustomControl.Header,
                                FormMode = FormMode.Detail
                            });
                        }
                        continue;
                    }

                    // Entries the note has no answer for are left out. The IsDeleted check above
                    // applies only to headers, so an answered entry is shown either way.
                    if (note.Answers.All(x => x.FormEntryId != entry.FormEntryId))
                        continue;

                    // The control type is chosen from the entry's answer name and custom
                    // identifier, and it is assigned to the control again after the control is
                    // built.
                    var controlType = formatting.GetControlType(entry.FormAnswerName, entry.CustomEntryIdentifier);
                    var control = new ViewModelConsolidator(entry, unitOfWork, note).GetSoapNoteControlsViewModel(isKindle, controlType, FormMode.Detail);
                    control.ControlType = controlType;
                    controls.Add(control);
                }
            }
            catch (Exception e)
            {
                // On any failure the error is logged and tracked, and the controls built up to
                // that point are returned, so the page can show a partial list.
                Log.Error(e, "Error building the SOAP note answers");
                analyticsService?.TrackErrorByMethodName(e, "BuildAnswers");
            }

            return controls;
        }

        private string FormatDate(SoapNoteListViewModel note)
        {
            // Uses the start time when the note has one, else the response timestamp, shown as
            // month/day/four-digit year.
            var date = note.StartTimeUtc ?? note.ResponseTimestampUTC;
            return ToLocal(date).ToString("MM/dd/yyyy");
        }

        private string FormatTimeRange(SoapNoteListViewModel note)
        {
            // Both ends are required, so a note with only a start time gets no range. Example
            // output: 9:00 AM - 9:45 AM.
            if (!note.StartTimeUtc.HasValue || !note.EndTimeUtc.HasValue)
                return string.Empty;

            return $"{ToLocal(note.StartTimeUtc.Value):h:mm tt} - {ToLocal(note.EndTimeUtc.Value):h:mm tt}";
        }

        /// <summary>
        /// A UTC time in the student's time zone, or in the device's when the student has none.
        /// </summary>
        private DateTime ToLocal(DateTime utc)
        {
            try
            {
                // A student without a time zone skips the conversion and uses the device's time
                // zone.
                if (student != null && !string.IsNullOrEmpty(student.TimeZone))
                    return student.ConvertDateTimeToStudentTimezone(utc);
            }
            catch (Exception e)
            {
                // A conversion that throws is logged with the zone name and falls through to the
                // device conversion below.
                Log.Warning(e, "Unknown student time zone {TimeZone}", student.TimeZone);
            }
            // SpecifyKind marks the value as UTC. ToLocalTime then converts it even when its Kind
            // was Local, a case that ToLocalTime would otherwise return unchanged.
            return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
        }

        #endregion
    }
}
