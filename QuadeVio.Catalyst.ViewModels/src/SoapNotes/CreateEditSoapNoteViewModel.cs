/*
 * Drives a form for creating or editing a SOAP note on a student case. It builds one control view
 * model per form question from locally stored form entries and any saved answers, lets the user
 * save a draft or a final note, and captures signatures. Every save and validation path reads
 * answers through two shared dictionaries, positions to entry ids and entry ids to controls, which
 * UpdateFormEntries fills, so UpdateControlsAndControlKeys must run before any save. A final save
 * validates first, then queues a response command to the command log, clears drafts, stops an open
 * teaching session in create mode and refreshes the caller's list through the loadResponses
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Services;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.ValueObjects;
using IdentityModel;
using Serilog;
using Xamarin.Forms;
using DateTime = System.DateTime;
using ICommand = System.Windows.Input.ICommand;
using SoapNoteTimeExtensions = QuadeVio.Catalyst.ExtensionMethods.SoapNoteTimeExtensions;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    /// <summary>
    /// One instance serves one form session, and the constructor used decides its mode. The edit
    /// constructor requires an existing list entry. The create constructor leaves soapNote and
    /// selectedNote null, and several methods test for that.
    /// </summary>
    public class CreateEditSoapNoteViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// These are values of FormEntries.Type. Questions become answerable controls; the other
        /// two entry types only display as headings.
        /// </summary>
        private const int QuestionEntryType = 0;
        private const int SectionHeaderEntryType = 1;
        private const int SubCategoryEntryType = 2;

        /// <summary>
        /// These hold the entry ids of the controls found to carry the start time, end time and
        /// visit date. SetControlDateTimes fills them and Validate looks them up; Guid.Empty means
        /// no such control was found.
        /// </summary>
        private Guid startKey;
        private Guid endKey;
        private Guid dateKey;
        /// <summary>
        /// Shown through errorDialog when the note belongs to another therapist's portal user id.
        /// </summary>
        private string editErrorMessage = "Cannot edit a SOAP note you did not create";
        private string noteUpdated;
        /// <summary>
        /// Stays true until CreateDraft succeeds. After that, SaveDraft in create mode updates the
        /// draft it made instead of making another.
        /// </summary>
        private bool canCreateDraft = true;
        private string createdDate;
        private string name;
        private string locale;
        private string timeRange;
        private string studentName;
        private ICommand cancelCommand;
        private ICommand saveDraftCommand;
        private ICommand saveCommand;
        private ICommand cancelSignatureCommand;
        private ICommand saveSignatureCommand;
        private ICommand strokeCompletedCommand;
        private ICommand clearCompletedCommand;
        private FormMode mode;
        private Action<string, string> cancelDialog;
        private Action<string,string> errorDialog;
        private Guid organizationId;
        private Action loadResponses;
        private Guid studentCaseId;
        private Guid therapistId;
        private Guid formId;
        private IUnitOfWork unitOfWork;
        /// <summary>
        /// controls maps an entry id to its control, and controlKeys maps a zero-based question
        /// position to that entry id. The save and validate loops walk positions 0 to
        /// controls.Count - 1, so both dictionaries are filled together by UpdateFormEntries.
        /// </summary>
        private Dictionary<Guid, SoapNoteControlsViewModel> controls;
        private Dictionary<int, Guid> controlKeys;
        private bool draftButtonVisible;
        private bool showOverlay;
        private bool showForm = true;
        private Action clearSignature;
        /// <summary>
        /// SaveSignature sets this so that the next ClearCompleted call leaves the saved signature
        /// answer in place.
        /// </summary>
        private bool IsFromSave;
        private SoapNoteItemViewModel selectedNote;
        /// <summary>
        /// Captured from the teaching service once, when the view model is constructed. LoadData
        /// reads its name, and Save clears its RequireSoapNotes flag.
        /// </summary>
        private Student currentStudent = TeachingService.Instance.Student;
        private SoapNoteListViewModel soapNote;
        private string therapistName;
        private Guid soapNoteTemplateId;
        /// <summary>
        /// Identifies the response being written: the listed note's id in edit mode, or a fresh id
        /// in create mode. Drafts are looked up by this id together with the therapist and the
        /// case.
        /// </summary>
        private Guid soapNoteResponseId;
        private IAnalyticsService analyticsService;

        /// <summary>
        /// Holds one flag per control id, written through UpdateControlTuple.
        /// </summary>
        public Dictionary<Guid, bool> EntriesControlInteractions = new Dictionary<Guid, bool>();
        
        #endregion

        #region Delegates and Events

        public Action<SoapNoteControlsViewModel> setSignatureStroke;

        #endregion


        #region Constructor

        /// <summary>
        /// Opens an existing note for editing. soapNote and mode must be assigned before Initialize
        /// runs, because Initialize reads soapNote.WasEnteredOnPortal in edit mode and LoadData
        /// reads mode and selectedNote. The draft button appears only when the listed note is a
        /// draft.
        /// </summary>
        public CreateEditSoapNoteViewModel(IUnitOfWork unitOfWork, IAnalyticsService analyticsService, SoapNoteItemViewModel selectedNote, SoapNoteListViewModel soapNote, Guid studentCaseId, Guid organizationId, 
            Guid soapNoteTemplateId, Guid formId, Guid therapistId, Action<string, string> cancelDialog, Action loadResponses, string locale, Action<string, string> errorDialog, Action<SoapNoteControlsViewModel> setSignatureStroke = null)
        {
            DraftButtonVisible = soapNote.IsDraft;
            mode = FormMode.Edit;
            this.selectedNote = selectedNote;
            this.soapNote = soapNote;
            this.locale = locale;
            this.unitOfWork = unitOfWork;
            this.setSignatureStroke = setSignatureStroke;
            this.therapistId = therapistId;
            this.soapNoteResponseId = soapNote.SoapNoteResponseId;
            this.analyticsService = analyticsService;
            Initialize(cancelDialog, loadResponses, unitOfWork, analyticsService, studentCaseId,  organizationId, soapNoteTemplateId, 
                formId, clearSignature, errorDialog);
        }
    
        /// <summary>
        /// Starts a new note. The response gets a fresh id and the draft button is always shown.
        /// soapNote and selectedNote stay null, so later code takes the template id and form id
        /// from these arguments.
        /// </summary>
        public CreateEditSoapNoteViewModel(IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid organizationId, Guid studentCaseId, Guid therapistId, Guid formId, string therapistName, Guid soapNoteTemplateId, 
            Action<string, string> cancelDialog, Action loadResponses, string locale, Action<string, string> errorDialog, Action<SoapNoteControlsViewModel> setSignatureStroke = null)
        {
            DraftButtonVisible = true;
            mode = FormMode.Create;
            this.therapistId = therapistId;
            this.therapistName = therapistName;
            this.locale = locale;
            this.setSignatureStroke = setSignatureStroke;
            this.soapNoteResponseId = Guid.NewGuid();
            this.analyticsService = analyticsService;
            Initialize(cancelDialog, loadResponses, unitOfWork, analyticsService, studentCaseId, organizationId, soapNoteTemplateId, 
                formId, clearSignature, errorDialog);
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Inserts or overwrites the flag for a control id, so repeated calls for the same id keep
        /// a single entry holding the last value.
        /// </summary>
        public void UpdateControlTuple(Guid controlId, bool value)
        {
            if (EntriesControlInteractions.ContainsKey(controlId))
            {
                EntriesControlInteractions[controlId] = value;
                return;
            }
            
            EntriesControlInteractions.Add(controlId,value);
        }
        
        #endregion
        
        #region Private Methods

        /// <summary>
        /// Stores the shared services and callbacks, starts both control dictionaries empty, wires
        /// every command to its handler and fills the header text. The form's controls are not
        /// built here; UpdateControlsAndControlKeys has to be called before any save or validation
        /// finds anything to process.
        /// </summary>
        private void Initialize(Action<string, string> cancelDialog, Action loadResponses, IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid studentCaseId, Guid organizationId, 
        Guid soapNoteTemplateId, Guid formId, Action clearSignature, Action<string,string> errorDialog)
        {
            // In create mode soapNote is null, so the portal flag is forced to false instead of
            // being read from it.
            WasEnteredOnPortal = mode == FormMode.Create ? false : soapNote.WasEnteredOnPortal;
            this.unitOfWork = unitOfWork;
            this.analyticsService = analyticsService;
            this.loadResponses = loadResponses;
            this.cancelDialog = cancelDialog;
            this.studentCaseId = studentCaseId;
            this.organizationId = organizationId;
            this.formId = formId;
            this.soapNoteTemplateId = soapNoteTemplateId;
            this.clearSignature = clearSignature;
            this.errorDialog = errorDialog;
            controls = new Dictionary<Guid, SoapNoteControlsViewModel>();
            controlKeys = new Dictionary<int, Guid>();
            saveDraftCommand = new Command(SaveDraft);
            cancelCommand = new Command(Cancel);
            saveCommand = new Command(Save);
            saveSignatureCommand = new Command(SaveSignature);
            cancelSignatureCommand = new Command(CancelSignature);
            // The command parameter is a base64 string, which StrokeCompleted stores as the
            // signature control's answer.
            StrokeCompletedCommand = new Command<string>(s =>
            {
                StrokeCompleted(s);
                return;
            });
            ClearCompletedCommand = new Command(ClearCompleted);
            LoadData();
        }
        
        //Properties
        
        public Guid StudentCaseId => studentCaseId;
        
        public Guid OrganizationId => organizationId;
        
        public Guid FormId => formId;
        
        public Guid SoapNoteTemplateId => soapNoteTemplateId;
        
        /// <summary>
        /// Entry id of the signature control currently being drawn. StrokeCompleted, ClearCompleted
        /// and SetSignatureStrokesForControl all act on the control with this id.
        /// </summary>
        public Guid SignatureControlId { get; set; }
        
        /// <summary>
        /// Date, StartTime and EndTime are filled during Validate by SetControlDateTimes, from the
        /// controls the template marks for them. Each stays at DateTime's default when no control
        /// is marked for it.
        /// </summary>
        public DateTime Date { get; set; }
        
        public DateTime EndTime { get; set; }
        
        public DateTime StartTime { get; set; }

        public bool WasEnteredOnPortal { get; set; }
        
        /// <summary>
        /// ShowForm and ShowOverlay switch between the form and the signature overlay. Like the
        /// other bindable properties here, their setters raise PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public bool ShowForm
        {
            get { return showForm; }
            set
            {
                if (showForm == value)
                    return;
                showForm = value;
                OnPropertyChanged();
            }
        }
        
        public bool DraftButtonVisible
        {
            get { return draftButtonVisible; }
            set
            {
                if (draftButtonVisible == value)
                    return;
                draftButtonVisible = value;
                OnPropertyChanged();
            }
        }
        
        public bool ShowOverlay
        {
            get { return showOverlay; }
            set
            {
                if (showOverlay == value)
                    return;
                showOverlay = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand SaveSignatureCommand
        {
            get { return saveSignatureCommand; }
            set
            {
                if (saveSignatureCommand == value)
                    return;
                saveSignatureCommand = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand StrokeCompletedCommand
        {
            get { return strokeCompletedCommand; }
            set
            {
                if (strokeCompletedCommand == value)
                    return;
                strokeCompletedCommand = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand ClearCompletedCommand
        {
            get { return clearCompletedCommand; }
            set
            {
                if (clearCompletedCommand == value)
                    return;
                clearCompletedCommand = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand CancelSignatureCommand
        {
            get { return cancelSignatureCommand; }
            set
            {
                if (cancelSignatureCommand == value)
                    return;
                cancelSignatureCommand = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand SaveCommand
        {
            get { return saveCommand; }
            set
            {
                if (saveCommand == value)
                    return;
                saveCommand = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set
            {
                if (cancelCommand == value)
                    return;
                cancelCommand = value;
                OnPropertyChanged();
            }
        }
       
        public ICommand SaveDraftCommand
        {
            get { return saveDraftCommand; }
            set
            {
                if (saveDraftCommand == value)
                    return;
                saveDraftCommand = value;
                OnPropertyChanged();
            }
        }
        
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged();
            }
        }
        
        public string StudentName
        {
            get { return studentName; }
            set
            {
                if (studentName == value)
                    return;
                studentName = value;
                OnPropertyChanged();
            }
        }
        
        public string CreatedDate
        {
            get { return createdDate; }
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
            get { return timeRange; }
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
            get { return noteUpdated; }
            set
            {
                if (noteUpdated == value)
                    return;
                noteUpdated = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Replaced with a new collection on each UpdateControlsAndControlKeys call. The
        /// auto-property raises no change notification, so a bound view sees the new items only if
        /// it reads the property again.
        /// </summary>
        public ObservableCollection<SoapNoteControlsViewModel> SoapNoteObjects { get; set; }

        //Methods

        private void UpdateControlKey(int position, Guid entryId)
        {
            // Upserts the position-to-entry mapping. Positions restart at 0 on each rebuild, so a
            // rebuild overwrites the old positions rather than adding after them.
            if (!controlKeys.ContainsKey(position))
            {
                controlKeys.Add(position, entryId);
                return;
            }
            
            controlKeys[position] = entryId;
        }

        private void UpdateControl(SoapNoteControlsViewModel controlModel)
        {
            // Upserts by FormEntryId, so a rebuilt control replaces the earlier one for the same
            // entry.
            if (!controls.ContainsKey(controlModel.FormEntryId))
            {
                controls.Add(controlModel.FormEntryId, controlModel);
                return;
            }

            controls[controlModel.FormEntryId] = controlModel;
        }

        /// <summary>
        /// Returns null for an unknown id, including Guid.Empty when no date, start or end control
        /// was found.
        /// </summary>
        public SoapNoteControlsViewModel GetControl(Guid entryId)
        {
            if (controls.ContainsKey(entryId))
            {
                return controls[entryId];
            }

            return null;
        }

        /// <summary>
        /// Builds the form's controls and returns, in display order, one pair per shown entry:
        /// headings carry a null control and questions carry their control. In edit mode only
        /// entries that have a saved answer are loaded, in the answers' order. In create mode every
        /// entry of the form is loaded. A missing creation date defaults to now, which in create
        /// mode keeps entries deleted before now off the form.
        /// </summary>
        public List<Tuple<Guid, SoapNoteControlsViewModel>> UpdateControlsAndControlKeys(List<SoapNoteAnswerViewModel> answers, bool isKindle, DateTime? originalCreationDate)
        {
            var isEdit = mode == FormMode.Edit;
            var itemsToAdd = new List<Tuple<Guid, SoapNoteControlsViewModel>>();

            // An existing note's own template id takes precedence over the constructor argument.
            var soapNoteTemplateId = soapNote != null ? soapNote.SoapNoteTemplateId : this.soapNoteTemplateId;
            var soapFormTemplate = unitOfWork.SoapNoteTemplateRepository.GetById(soapNoteTemplateId.ToString());
            // Also stores the resolved form id in the formId field, which UpdateFormEntries uses
            // when fetching entry parameters.
            var formId = RealmAlternateFormId(soapFormTemplate);
            var formEntries = new List<Domain.FormEntries>();

            if (answers == null)
            {
                answers = new List<SoapNoteAnswerViewModel>();
            }

            if (!originalCreationDate.HasValue)
            {
                originalCreationDate = DateTime.UtcNow;
            }

            SoapNoteObjects = new ObservableCollection<SoapNoteControlsViewModel>();
           
            if (isEdit)
            {
               // Entry ids that are missing from the local repository are dropped without error.
               var entriesIds = answers.Select(x => x.FormEntryId).ToList();
               foreach (var entriesId in entriesIds)
               {
                       var entry = unitOfWork.FormEntryRepository.GetFormEntryByFormEntryId(entriesId);
                       if (entry != null)
                       {
                           formEntries.Add(entry);
                       }
               }
            }
            else
            {
               formEntries = unitOfWork.FormEntryRepository.GetAllFormEntries(formId).ToList();
            }

            itemsToAdd = UpdateFormEntries(itemsToAdd, formEntries, answers, isEdit, originalCreationDate, isKindle);

            return itemsToAdd;
        }

        /// <summary>
        /// Resolves the form id from the existing note if it has one. Otherwise it uses the local
        /// template, and if there is none, the organization's template with the same id. The result
        /// is written to the formId field as well as returned. First throws when the organization
        /// has no template with that id.
        /// </summary>
        private Guid RealmAlternateFormId(RealmDomain.SoapNoteTemplates template)
        {
            // When in edit mode this value should be populated with the correct formId. 
            if (soapNote == null || soapNote.FormId == Guid.Empty)
            {
                // If there is no template locally, then look for a template from the same organization and use it's formId. 
                if (template == null)
                {
                    var soapNoteRealm = unitOfWork.SoapNoteTemplateRepository.GetByOrganizationId(organizationId)
                        .First(x => Guid.Parse(x.SoapNoteTemplateId) ==
                                    (soapNote != null ? soapNote.SoapNoteTemplateId : soapNoteTemplateId));

                    formId = Guid.Parse(soapNoteRealm.FormId);
                }

                if (template != null && template != null)
                {
                    formId = Guid.Parse(template.FormId);
                }
            }
            else
            {
                formId = soapNote.FormId;
            }

            return formId;
        }

        /// <summary>
        /// Walks the entries in order and turns each into a control. Non-deleted section headers
        /// and sub-categories are added to SoapNoteObjects as labels and returned with a null
        /// control; they take no position. Each question that is kept gets the next position, a
        /// control registered in both dictionaries, its saved answer and type-specific setup.
        /// Deleted headings are skipped, while questions are filtered by the date rules below
        /// rather than by IsDeleted.
        /// </summary>
        private List<Tuple<Guid, SoapNoteControlsViewModel>> UpdateFormEntries(List<Tuple<Guid, SoapNoteControlsViewModel>> itemsToAdd, IList<FormEntries> formEntries,
        List<SoapNoteAnswerViewModel> answers, bool isEdit, DateTime? originalCreationDate, bool isKindle)
        {
            var formatting = new SoapNoteFormatting();
            // Counts only question controls, so it matches the indexes the save loops read from
            // controlKeys.
            var position = 0;
            SoapNoteAnswerViewModel foundAnswer = null;

            foreach (var formEntry in formEntries)
            {
                var newControl = new SoapNoteControlsViewModel(formEntry.FormEntryId, formEntry.Text,
                formEntry.CustomEntryIdentifier);
                
                if (formEntry.Type == SectionHeaderEntryType && !formEntry.IsDeleted)
                {
                    newControl.ControlType = CustomControl.SectionHeader;
                    SoapNoteObjects.Add(newControl);
                }

                if (formEntry.Type == SubCategoryEntryType && !formEntry.IsDeleted)
                {
                    newControl.ControlType = CustomControl.SubCategory;
                    SoapNoteObjects.Add(newControl);
                }

                if (formEntry.Type == QuestionEntryType)
                {
                    // An entry that was never deleted is given tomorrow as its deletion date, so
                    // it passes the create-mode deletion check below.
                    var dateDeleted = formEntry.DateDeleted ?? DateTime.UtcNow.AddDays(1);
                    var deletedDate = DateTime.SpecifyKind(dateDeleted, DateTimeKind.Utc);
                    var lastUpdate = DateTime.SpecifyKind(formEntry.DateLastUpdated, DateTimeKind.Utc);

                    // foundAnswer is reassigned for every question, so an answer found for an
                    // earlier entry is never reused.
                    foundAnswer = answers.FirstOrDefault(x => x.FormEntryId == formEntry.FormEntryId);

                    // In edit mode an unanswered question is left out, so an edited note shows
                    // only the questions it was saved with.
                    if (isEdit && foundAnswer == null && formEntry.Type != SubCategoryEntryType && formEntry.Type != SectionHeaderEntryType )
                    {
                        continue;
                    }

                    // For a new note, entries last updated after the creation date are skipped.
                    // For example, a note created at 10:00 UTC and an entry updated at 11:00 UTC
                    // gives 11:00 > 10:00, so that entry is left out.
                    if (!isEdit)
                    {
                        if (lastUpdate > originalCreationDate.Value.ToUniversalTime())
                        {
                            continue;
                        }
                    }

                    // Entries deleted before the creation date are skipped. An entry deleted at
                    // 09:00 is left off a note created at 10:00 but kept on one created at 08:00.
                    if (!isEdit)
                    {
                        if (deletedDate < originalCreationDate.Value.ToUniversalTime())
                        {
                            continue;
                        }
                    }

                    var type =
                        formatting.GetControlType(formEntry.FormAnswerName, formEntry.CustomEntryIdentifier);
                    // An unanswered question starts with an empty answer rather than null.
                    var answer = foundAnswer != null ? foundAnswer.Answer : "";

                    var parameters =
                        unitOfWork.FormEntryParameterRepository.GetFormEntryParameters(formEntry.FormEntryId, formId,
                            formEntry.FormAnswerTypeId);

                    var control = new SoapNoteControlsViewModel(formEntry.FormEntryId, formEntry.FormAnswerName,
                    formEntry.Text, answer,
                    type, formEntry.IsRequired, formEntry.CustomEntryIdentifier, parameters, isKindle, mode, soapNote != null && soapNote.IsDraft);

                    // Choice controls need their item list built before the saved answer can be
                    // matched to items.
                    if (type == CustomControl.RadioButtonList || type == CustomControl.MultiSelectCheckboxList || type == CustomControl.SingleSelect || type == CustomControl.Multiselect)
                    {
                        control.BuildSelectList(parameters);

                        try
                        {
                            if (!String.IsNullOrEmpty(control.Answer))
                            {
                                // A saved answer is a comma-separated list of item names: "A, B"
                                // splits into "A" and " B", and each piece is trimmed before
                                // matching. Each match is passed to the SelectedItem setter in
                                // turn, and SelectedItem is then set to null. SingleOrDefault
                                // throws if two items share a name; the catch logs that without
                                // stopping the form.
                                var distinctStrings = control.Answer.Split(',').Distinct().ToArray();
                                for (int i = 0; i < distinctStrings.Length; i++)
                                {
                                    var radioVal = distinctStrings[i];
                                    var item = control.CheckboxItems.SingleOrDefault(x => x.Name.Equals(radioVal.Trim()));
                                    control.SelectedItem = item;
                                }

                                control.SelectedItem = null;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Error building select list");
                        }
                    }

                    // Portal-entered signatures are stored as base64 image bytes and shown with a
                    // disclaimer. Malformed base64 makes Convert throw FormatException, which is
                    // logged and leaves the image unset.
                    if (type == CustomControl.Signature && WasEnteredOnPortal)
                    {
                        control.Disclaimer = "*signed via electronic signature";

                        try
                        {
                            if (!string.IsNullOrEmpty(control.Answer))
                            {
                                byte[] stream = Convert.FromBase64String(control.Answer);
                                // The factory opens a new MemoryStream over the same byte array
                                // each time the image source asks for one.
                                control.SignatureSource = ImageSource.FromStream(() => new MemoryStream(stream));
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Error binding signature image");
                        }
                    }


                    if (type == CustomControl.Slider)
                    {
                        control.UpdateSlider();
                        // Min, Max and the current value are truncated to int for the range check.
                        // An invalid range is only logged, and the control still appears.
                        var range = new MinMaxRange((int)control.Min, (int)control.Max, (int)control.SliderValue);

                        control.MaxLabel = control.Max.ToString();
                        control.MinLabel = control.Min.ToString();
                        
                        if (!range.IsValid)
                        {
                            Log.Error(new Exception(), "Slider has invalid numeric range, " + $"Min: {control.Min} and Max: {control.Max}");
                        }
                    }
                    else
                    {
                        if (type == CustomControl.Date)
                        {
                            try
                            {
                                // A parseable answer becomes the picker date. An unparseable or
                                // empty answer becomes now in create mode, and the answer text is
                                // also set to now's string. In edit mode it becomes
                                // DateTime.MinValue and the answer is left as it was.
                                var isDateTime = DateTime.TryParse(control.Answer, out var result);

                                if (isDateTime)
                                {
                                    control.SnDate = result;
                                }
                                else if (mode == FormMode.Create)
                                {
                                    control.SnDate = DateTime.Now;
                                    control.Answer = DateTime.Now.ToString();
                                }
                                else
                                {
                                    control.SnDate = DateTime.MinValue;
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Error(e, "Error binding date to Xamarin Date Control");
                            }
                        }
                        else if (type == CustomControl.Time)
                        {
                            // An answer that does not convert leaves SnTime at its default.
                            var result = SoapNoteTimeExtensions.ToTimePickerTime(control.Answer);
                            if (result.HasValue)
                            {
                                control.SnTime = result.Value;
                            }
                        }
                    }

                    // Position and control are registered together, keeping controlKeys[position]
                    // pointing at an id that exists in controls.
                    UpdateControlKey(position, formEntry.FormEntryId);
                    UpdateControl(control);
                    control.ControlType = type;
                    // Each control keeps a reference back to this view model.
                    control.SaveNoteViewModel = this;
                    SoapNoteObjects.Add(control);
                    itemsToAdd.Add(new Tuple<Guid, SoapNoteControlsViewModel>(formEntry.FormEntryId, control));
                    position++;
                }
                else if(formEntry.Type == SectionHeaderEntryType && !formEntry.IsDeleted)
                {
                    itemsToAdd.Add(new Tuple<Guid, SoapNoteControlsViewModel>(formEntry.FormEntryId, null));
                }
                else if(formEntry.Type == SubCategoryEntryType && !formEntry.IsDeleted)
                {
                    itemsToAdd.Add(new Tuple<Guid, SoapNoteControlsViewModel>(formEntry.FormEntryId, null));
                }
            }

            return itemsToAdd;
        }

        /// <summary>
        /// Queues two commands for a new draft. The first is a lookup linking therapist, response
        /// and case to a new draft id; the second holds the draft's answers keyed by that same id.
        /// lookupId fills the draft-id slot of the lookup command, matching the DraftId that
        /// UpdateDraft reads back. With no local therapist record, nothing is queued and
        /// canCreateDraft stays true.
        /// </summary>
        private void CreateDraft()
        {
            try
            {
                var lookupId = Guid.NewGuid();
                var therapist = unitOfWork.UserRepository.Get(therapistId);

                if (therapist == null)
                {
                    return;
                }

                var saveLookupCommand = new SaveSoapNoteDraftLookup(Guid.NewGuid(), therapistId, soapNoteResponseId,
                lookupId,studentCaseId, formId, soapNoteTemplateId, therapist.FullName);

                CommandLogService.Instance.AddToCommandLog(saveLookupCommand, therapist.PortalUserId, organizationId);

                var draftAnswers = new List<ResponseAnswersDraft>();

                // Positions run from 0 to controls.Count - 1, so answers are collected in form
                // order.
                for (int i = 0; i < controls.Count; i++)
                {
                    var entryId = controlKeys[i];
                    var control = controls[entryId];

                    string answerValue = GetAnswerValue(control);

                    var responseAnswer = new ResponseAnswersDraft()
                    {
                        FormEntryId = entryId,
                        Answer = answerValue
                    };

                    draftAnswers.Add(responseAnswer);
                }

                var saveDraftResponseAnswerCommand = new SaveResponseAnswersDraft(lookupId, draftAnswers);

                CommandLogService.Instance.AddToCommandLog(saveDraftResponseAnswerCommand, therapist.PortalUserId,
                    organizationId);

                // Only reached once both commands are queued; an exception leaves creation enabled
                // for the next attempt.
                canCreateDraft = false;
            }
            catch (Exception e)
            {
                Log.Error(e, "Error creating drafts");
                analyticsService.TrackErrorByMethodName(e, "CreateDraft");
            }
        }

        /// <summary>
        /// Rewrites an existing draft. It re-queues the lookup with the current form and template
        /// ids, then queues the draft's answers with each control's current value. It does nothing
        /// when there is no lookup, no stored draft, or a stored draft with no answers.
        /// </summary>
        private void UpdateDraft()
        {
            try
            {
                var therapist = unitOfWork.UserRepository.Get(therapistId);

                if (therapist == null)
                {
                    return;
                }

                // A note listed under another therapist's portal user id is refused with an error
                // dialog before anything is queued.
                if (selectedNote != null)
                {
                    if (!selectedNote.PortalUserId.Equals(therapistId))
                    {
                        errorDialog.Invoke("Error", editErrorMessage);
                        return;
                    }
                }

                var saveLookup = unitOfWork.SoapNoteDraftRepository.GetSoapNoteDraftLookup(therapistId, soapNoteResponseId, studentCaseId);

                if (saveLookup != null)
                {
                    var draft = unitOfWork.SoapNoteDraftRepository.GetSoapNoteDraft(saveLookup.DraftId);

                    if (draft != null)
                    {
                        var saveLookupCommand = new SaveSoapNoteDraftLookup(saveLookup.LookupId, saveLookup.TherapistId,
                            saveLookup.SoapNoteResponseId, saveLookup.DraftId, saveLookup.StudentCaseId, formId, 
                            soapNoteTemplateId, saveLookup.TherapistName);

                        CommandLogService.Instance.AddToCommandLog(saveLookupCommand, therapist.PortalUserId, therapist.OrganizationId);
                        
                        var answers = draft.RetrieveData<List<ResponseAnswersDraft>>();

                        if (!answers.Any())
                        {
                            return;
                        }

                        List<ResponseAnswersDraft> updatedAnswers = new List<ResponseAnswersDraft>();
                        
                        for (int i = 0; i < controls.Count; i++)
                        {
                            var entryId = controlKeys[i];
                            var control = controls[entryId];
                            string answerValue = GetAnswerValue(control);
                            // Each control must already have an answer in the draft. A missing one
                            // leaves answer null, so the assignment throws; the catch below logs
                            // it after the lookup command has already been queued.
                            var answer = answers.SingleOrDefault(x => x.FormEntryId == entryId);
                            answer.Answer = answerValue;
                            updatedAnswers.Add(answer);
                        }

                        var recordDraftResponseAnswers =
                            new SaveResponseAnswersDraft(saveLookup.DraftId, updatedAnswers);

                        CommandLogService.Instance.AddToCommandLog(recordDraftResponseAnswers, therapist.PortalUserId,
                            therapist.OrganizationId);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error updating drafts");
                analyticsService.TrackErrorByMethodName(e, "UpdateDraft");
            }
        }

        /// <summary>
        /// Creates the draft on the first create-mode save, and updates it on every later save or
        /// in edit mode. SoapDraftAccepted is set even when the inner method returned early,
        /// because CreateDraft and UpdateDraft catch their own errors. loadResponses runs whether
        /// or not saving succeeded.
        /// </summary>
        private void SaveDraft()
        {
            try
            {
                if (mode == FormMode.Create && canCreateDraft)
                {
                     CreateDraft();
                }
                else
                {
                    UpdateDraft();
                }
                AppSingleton.Instance.SoapDraftAccepted = true;
            }
            catch (Exception e)
            {
                Log.Error(e, $"Error saving draft, message: {e.Message}");
                analyticsService.TrackErrorByMethodName(e, "SaveDraft");
            }

            loadResponses.Invoke();
        }

        private void LoadData()
        {
            // Edit mode copies the listed note's header. The student name, formatted as "Last,
            // First", is shown unless the page was opened from the calendar.
            if (mode == FormMode.Edit)
            {
                Name = selectedNote.Name;
                CreatedDate = selectedNote.CreatedDate;
                TimeRange = selectedNote.TimeRange;
            }
            
            if(AppSingleton.Instance.OriginOfSoapNotePage != SoapNoteOrigin.Calendar)
            {
                StudentName = $"{currentStudent.LastName}, {currentStudent.FirstName}";
            }
        }

        /// <summary>
        /// Location controls send their coordinates instead of Answer; for example, latitude 40.5
        /// and longitude -73.2 give "40.5,-73.2". Every other type sends Answer unchanged.
        /// </summary>
        private string GetAnswerValue(SoapNoteControlsViewModel control)
        {
            var answer = control.Answer;
            if (control.ControlType == CustomControl.Location)
            {
                answer = $"{control.Latitude},{control.Longitude}";
            }

            return answer;
        }

        /// <summary>
        /// Only asks the caller's dialog to confirm. Nothing here reverts answers or leaves the
        /// page; that is left to the callback.
        /// </summary>
        private void Cancel()
        {
            cancelDialog.Invoke("Are you sure you want to cancel?", "Canceling these edits will return the note to its original responses.");
        }

        /// <summary>
        /// Final save. It validates, checks that the therapist owns the note, and queues one
        /// RecordSoapNoteResponse with an answer per control. It then clears drafts, stops the
        /// teaching session in create mode and refreshes the list. A failed validation returns
        /// without refreshing, leaving the error markings on the controls. Any exception shows the
        /// caller's error dialog.
        /// </summary>
        private void Save()
        {
            try
            {
                if (mode == FormMode.Edit)
                {
                    Log.Information("Saving SOAP Note. StudentId {StudentId} | OrganizationId {OrganizationId} | TherapistId {TherapistId}", studentCaseId, organizationId, therapistId);
                }
                // Validate runs before the ownership check and rewrites some answers: times become
                // 24-hour form, and for other locales dates become month/day/year. The answers
                // queued below are therefore the reformatted values.
                if (!Validate())
                {
                    return;
                }
                
                var therapist = unitOfWork.UserRepository.Get(therapistId);
                
                if (therapist == null)
                {
                    return;
                }

                if (selectedNote != null)
                {
                    if (!selectedNote.PortalUserId.Equals(therapistId))
                    {
                        errorDialog.Invoke("Error", editErrorMessage);
                        return;
                    }
                }

                var recordSoapNoteResponseCommand = new RecordSoapNoteResponse(soapNoteResponseId, soapNoteTemplateId,
                    organizationId, formId, studentCaseId, therapistId, DateTime.UtcNow,
                    therapist.FullName, WasEnteredOnPortal);

                for (int i = 0; i < controls.Count; i++)
                {
                    var entryId = controlKeys[i];
                    var control = controls[entryId];
                    string answerValue = GetAnswerValue(control);
                    // Each answer gets its own new id and is tied to this response and to its
                    // entry.
                    recordSoapNoteResponseCommand.AddResponseAnswer(new AddFormResponseAnswer(Guid.NewGuid(), soapNoteResponseId, entryId, answerValue));
                }

                CommandLogService.Instance.AddToCommandLog(recordSoapNoteResponseCommand, therapist.PortalUserId, therapist.OrganizationId);
                // ClearDrafts and CloseTeachingSession catch their own errors, so a failure in
                // either still lets the flag reset and the list refresh run.
                ClearDrafts();
                CloseTeachingSession();
                currentStudent.RequireSoapNotes = false;
                loadResponses.Invoke();
            }
            catch (Exception e)
            {
                Log.Error(e, $"Error saving SOAP Note: {soapNoteResponseId}");
                analyticsService.TrackErrorByMethodName(e, "Save");
                errorDialog.Invoke("Error", "The SOAP note could not be saved.");
            }
        }
        
        /// <summary>
        /// Normalises one control before validation and records which controls carry the visit
        /// date, start time and end time. Start and end are recognised by the template's custom
        /// identifier alone, whatever the control type. Time answers, and start or end answers, are
        /// converted to 24-hour form. Errors are logged, and validation continues with the next
        /// control.
        /// </summary>
        private void SetControlDateTimes(SoapNoteFormatting formatting, SoapNoteControlsViewModel control)
        {
            try
            {
                if (control.ControlType == CustomControl.Date)
                {
                    control.SetDateTimes();
                    if (formatting.GetDefaultTime(control.CustomIdentifier) == TemplateDateTime.Date)
                    {
                        dateKey = control.FormEntryId;
                        Date = control.Date;
                    }

                    // For any locale other than the two US English names, a parseable date is
                    // rewritten as month/day/year without leading zeros; for example, month 3 and
                    // day 5 give "3/5/" followed by the year.
                    if (locale != "en_US" && locale != "English (United States)")
                    {
                        if (DateTime.TryParse(control.Answer, out var answerDate))
                        {
                            control.Answer = $"{answerDate.Month}/{answerDate.Day}/{answerDate.Year}";
                        }
                    }
                }

                if (formatting.GetDefaultTime(control.CustomIdentifier) == TemplateDateTime.StartTime)
                {
                    control.SetDateTimes();
                    startKey = control.FormEntryId;
                    StartTime = control.StartTime;
                }

                if (formatting.GetDefaultTime(control.CustomIdentifier) == TemplateDateTime.EndTime)
                {
                    control.SetDateTimes();
                    endKey = control.FormEntryId;
                    EndTime = control.EndTime;
                }

                if (formatting.GetDefaultTime(control.CustomIdentifier) == TemplateDateTime.EndTime ||
                    formatting.GetDefaultTime(control.CustomIdentifier) == TemplateDateTime.StartTime ||
                    control.ControlType == CustomControl.Time)
                {
                    control.Answer = SoapNoteTimeExtensions.ConvertTo24Hour(control.Answer);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, $"Error setting template date times");
                analyticsService.TrackErrorByMethodName(e, "SetControlDateTimes");
            }
        }

        /// <summary>
        /// Marks every failing control with a red colour, an error message and ValidationRequired,
        /// and returns true only when nothing failed. Checks run per control first, then across
        /// controls for the time range and the visit date. An exception is logged and stops further
        /// checks, so the result then counts only the failures found before it.
        /// </summary>
        private bool Validate()
        {
            var invalidColor = Color.Red;
            var invalidCount = 0;
            var formatting = new SoapNoteFormatting();
            try
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    var entryId = controlKeys[i];
                    var control = controls[entryId];

                    SetControlDateTimes(formatting, control);

                    // Location answers live in latitude and longitude rather than in Answer, so
                    // they are excluded from the empty-answer check.
                    if (control.IsRequired && control.ControlType != CustomControl.Location)
                    {
                        if (String.IsNullOrEmpty(control.Answer))
                        {
                            control.ValidationRequired = true;
                            control.ErrorMessage = "Required";

                            if (control.ControlType == CustomControl.Signature)
                            {
                                control.SignatureColor = invalidColor;
                            }
                            else
                            {
                                control.FieldColor = invalidColor;
                            }

                            invalidCount++;
                        }
                        else
                        {
                            // These checks use FormAnswerName rather than ControlType, and they
                            // only run for required controls that have an answer.
                            if (control.FormAnswerName == "Slider")
                            {
                                var numberValidation = new NumberValidation(control.Answer);

                                if (!numberValidation.IsValid)
                                {
                                    control.ErrorMessage = "Must be a valid number";
                                    control.FieldColor = invalidColor;
                                    control.ValidationRequired = true;
                                    invalidCount++;
                                }
                            }

                            if (control.FormAnswerName == "Numeric")
                            {
                                double value;
                                var success = double.TryParse(control.Answer, out value);

                                // The range is enforced only when both bounds exist and the answer
                                // parses; a non-numeric answer passes this check.
                                if (control.MaxNumber != null && control.MinNumber != null && success)
                                {
                                    var range = new MinMaxRange(control.MinNumber.Value, control.MaxNumber.Value, value);

                                    if (!range.IsValid)
                                    {
                                        control.ErrorMessage = $"Number must be between {control.MinNumber.Value} and {control.MaxNumber.Value}";
                                        control.FieldColor = invalidColor;
                                        control.ValidationRequired = true;
                                        invalidCount++;
                                    }
                                }
                            }
                        }
                    }

                    // A required duration needs two digits in each field: "05 Min, 30 Sec" passes,
                    // while "5 Min, 30 Sec" fails, and the match ignores case. A null answer makes
                    // Regex.Match throw, which ends validation through the catch.
                    if (control.FormAnswerName == "Duration" && control.IsRequired)
                    {
                        string regex = "^([0-9]\\d{1}) Min, ([0-9]\\d{1}) Sec$";

                        if (!System.Text.RegularExpressions.Regex.Match(control.Answer, regex,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                        {
                            control.ErrorMessage = "Please follow XX Min, XX Sec format";
                            control.FieldColor = invalidColor;
                            control.ValidationRequired = true;
                            invalidCount++;
                        }
                    } 
                } 

                var timeValidation = new TimeRangeValidation(StartTime, EndTime);

                // A template without an end time has no range to check.
                if (!timeValidation.IsValid && GetControl(endKey) != null)
                {
                    var control = GetControl(endKey);
                    control.ValidationRequired = true;
                    control.FieldColor =  invalidColor;
                    control.ErrorMessage = "Start time must be before end time.";
                    invalidCount++;
                }

                // dateKey stays Guid.Empty when no control is marked as the visit date. The lookup
                // then returns null and the future-date check is skipped.
                var dateControl = GetControl(dateKey);

                if (dateControl != null)
                {
                    if (formatting.GetDefaultTime(dateControl.CustomIdentifier) == TemplateDateTime.Date)
                    {
                        var dateValidation = new FutureDatesNotAllowed(Date);

                        if (!dateValidation.IsValid)
                        {
                            dateControl.ValidationRequired = true;
                            dateControl.ErrorMessage = "Future date is not allowed";
                            dateControl.FieldColor =  invalidColor;
                            invalidCount++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, $"Error validating SOAP Note: {soapNoteResponseId}");
                analyticsService.TrackErrorByMethodName(e, "Validate");
            }

            return invalidCount == 0;
        }

        /// <summary>
        /// Runs only for a new note. It stops the therapist's first open teaching session for this
        /// case, using the form's end time converted to UTC by the student record. The command is
        /// logged under the teaching service's current user. Nothing is queued when no session is
        /// open or the student is not stored locally.
        /// </summary>
        private void CloseTeachingSession()
        {
            try
            {

                var successProps = new Dictionary<string, string>();
                successProps.Add("Mode", mode.ToString());

                if (mode == FormMode.Create)
                {
                    var session = GetOpenTeachingSession();

                    if (session != null)
                    {
                        successProps.Add("Open Teaching Sessions Count", session.ToString());
                        var student = unitOfWork.StudentRepository.Get(studentCaseId);
                        successProps.Add("Is Student Null", (student == null).ToString());
                        if (student != null)
                        {
                            DateTime? endTime = student.ConvertDateTimeToUTC(EndTime);
                            var stopTeachingSession = new StopTeachingSession(session.TeachingSessionId, session.StudentCaseId, endTime);
                            CommandLogService.Instance.AddToCommandLog(stopTeachingSession, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error closing teaching session");
                analyticsService.TrackErrorByMethodName(e, "CloseTeachingSession");
            }
        }

        /// <summary>
        /// Queues a clear for the draft found by therapist, response and case, then deletes the
        /// local lookup whether or not one was found.
        /// </summary>
        private void ClearDrafts()
        {
            try
            {
                Log.Information("Clearing SOAP Note draft. StudentId {StudentId} | OrganizationId {OrganizationId} | TherapistId {TherapistId}", studentCaseId, organizationId, therapistId);
                var saveLookup = unitOfWork.SoapNoteDraftRepository.GetSoapNoteDraftLookup(therapistId, soapNoteResponseId, studentCaseId);

                if (saveLookup != null)
                {
                    var command = new ClearFormDraft(saveLookup.DraftId);
                    CommandLogService.Instance.AddToCommandLog(command, therapistId, organizationId);
                }

                unitOfWork.SoapNoteDraftRepository.DeleteSoapNoteLookup(therapistId, soapNoteResponseId, studentCaseId);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error clearing drafts");
                analyticsService.TrackErrorByMethodName(e, "ClearDrafts");
            }
        }

        /// <summary>
        /// Returns null when the therapist has no open session for this case.
        /// </summary>
        private TeachingSessions GetOpenTeachingSession()
        {
            return unitOfWork.TeachingSessionsRepository.GetOpenTeachingSessionsForStudent(therapistId,studentCaseId).FirstOrDefault();
        }

        /// <summary>
        /// Closes the signature overlay without touching the control's answer or strokes.
        /// </summary>
        private void CancelSignature()
        {
            ShowForm = true;
            ShowOverlay = false;
        }

        /// <summary>
        /// SignatureControlId must name a registered control; otherwise GetControl returns null and
        /// LoadImage throws.
        /// </summary>
        private void StrokeCompleted(string base64)
        {
            var control = GetControl(SignatureControlId);
            LoadImage(control, base64);
        }

        /// <summary>
        /// Shares the same precondition: SignatureControlId must name a registered control, or the
        /// assignment throws.
        /// </summary>
        public void SetSignatureStrokesForControl(IEnumerable<IEnumerable<Point>> strokes)
        {
            var control = GetControl(SignatureControlId);
            control.InternalStrokes = strokes;
        }

        /// <summary>
        /// Clearing the pad wipes the answer and the strokes, except for the one clear that follows
        /// SaveSignature, which only resets the flag. If no signature control is registered,
        /// nothing changes, including the flag.
        /// </summary>
        private void ClearCompleted()
        {
            var control = GetControl(SignatureControlId);

            if (control != null)
            {
                if (!IsFromSave)
                {
                    control.Answer = "";
                    control.InternalStrokes = new List<List<Point>>();
                }

                if (IsFromSave)
                {
                    IsFromSave = false;
                }
            }
        }

        /// <summary>
        /// Keeps the drawn signature as the answer and returns to the form. The flag protects that
        /// answer from the next ClearCompleted.
        /// </summary>
        private void SaveSignature()
        {
            IsFromSave = true;
            ShowForm = true;
            ShowOverlay = false;
        }
        
        /// <summary>
        /// The base64 text itself is the stored answer, and Save and the draft methods send it
        /// unchanged.
        /// </summary>
        private void LoadImage(SoapNoteControlsViewModel controlViewModel, string base64)
        {
            controlViewModel.Answer = base64;
        }
        #endregion
        
    }
}
