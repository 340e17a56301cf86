/*
 * Drives SOAP notes, daily notes, documents and video recording through the Android activities and
 * the Forms pages they show, then checks the page shown and the stored or synced result. Every
 * test starts in the phone layout with TeachingService bootstrapped on this test's UnitOfWork.
 * Dispose closes the app, turns the network off and returns to the phone layout. StartSession
 * seeds a user, a student and one target and starts a teaching session. SoapWorld adds a full SOAP
 * template on top of that. Tests find the current view model through Bound<T> and read results
 * back through Notes, Answered or the store. Synced and the document and video tests use the fixed
 * seed ids and talk to the API server at ApiEndPointUrl.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Widget;
using Autofac;
using QuadeVio.Catalyst.DailyNotes.Phone;
using QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Phone;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.SoapNotes;
using QuadeVio.Catalyst.ViewModels.DailyNotes;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Essentials;
using Xunit;
using static QuadeVio.Catalyst.Tests.AppFixture;
using Realm = QuadeVio.Catalyst.RealmDomain;
using XF = Xamarin.Forms;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// SOAP notes, daily notes, documents and videos as the Android app's activities run them: each job opens its
    /// activity as the session menu does, drives the Forms page the activity shows through the view model it binds
    /// (or taps the Android views), and reads the result back from the store or the server stand-in. The view models
    /// alone are tested in PagesAndViewModelsTests.
    /// </summary>
    [Collection("app")]
    public class NotesDocumentsVideoTests : IDisposable
    {
        // The seed's organization, teacher1 and Sam (stubs/Server/seed.json), for the jobs that reach the server stand-in.
        static readonly Guid Org = Guid.Parse("a1000000-0000-4000-8000-000000000001"), Teacher = Guid.Parse("b1000000-0000-4000-8000-000000000001"),
            Sam = Guid.Parse("c1000000-0000-4000-8000-000000000001");

        /// <summary>
        /// One UnitOfWork per test, shared by TeachingService's bootstrap and by the tests' own
        /// reads.
        /// </summary>
        readonly UnitOfWork store = new UnitOfWork();
        /// <summary>
        /// Fresh per test, unlike the static seed ids, so SOAP note tests never see another test's
        /// notes.
        /// </summary>
        readonly Guid org = Guid.NewGuid(), student = Guid.NewGuid();
        static IContainer C => DependencySingleton.Instance.Container;

        public NotesDocumentsVideoTests(AppFixture app)
        {
            // Start brings up the app and Phone selects the phone layout; a test switches to
            // Tablet before opening an activity when it needs the tablet pages.
            DroidApp.Start();
            DroidApp.Phone();
            TeachingService.Instance.Bootstrap(store, C.Resolve<IProgramService>());
            // These singletons outlive a test within the collection, so origin, draft flag and
            // create flag are reset before each one.
            AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.None;
            AppSingleton.Instance.SoapDraftAccepted = false;
            TeachingService.Instance.NavigateToCreate = false;
        }

        public void Dispose()
        {
            DroidApp.Close();
            TeachingService.Instance.Cleanup();
            // Network goes back off so the next test starts offline; the sync, document and video
            // tests turn it on themselves.
            Connectivity.NetworkAccess = NetworkAccess.None;
            // Reset after Close, so a test that switched to Tablet does not leave the next test in
            // the tablet layout.
            DroidApp.Phone();
        }

        /// <summary>The Forms page the activity shows now.</summary>
        static XF.Page Page => DroidApp.Page;

        /// <summary>
        /// Casts the shown page's BindingContext; asking for the wrong view model type throws
        /// InvalidCastException, which also catches an unexpected page.
        /// </summary>
        static T Bound<T>() => (T)Page.BindingContext;

        /// <summary>A user and a student (with one target) of the organization, in a teaching session as the student list
        /// starts one: the session menu opens the notes, documents and camera from here.</summary>
        void StartSession(Guid organization, Guid user, Guid studentCaseId, bool requireSoapNotes = false, bool teachingSessions = true)
        {
            // The student uses the teaching sessions flag and the require-notes flag passed in;
            // the single DTT target gives the session something to run.
            Save(new User { PortalUserId = user, OrganizationId = organization, Active = true, FirstName = "Ann", LastName = "Lee", IPadPin = "1234", CanEditSoapNotes = true },
                new Student { StudentCaseId = studentCaseId, OrganizationId = organization, FirstName = "Sam", LastName = "Roe", Active = true, TimeZone = "America/New_York",
                    CorrectionTrials = 1, SelectionMode = (int)TargetSelectionMode.Ordered, MomentumType = (int)MomentumType.Suggested, BaselineTrialsRequired = 3,
                    BaselineTrialsPerDay = 1, IsUsingTeachingSessions = teachingSessions, RequireSoapNotes = requireSoapNotes },
                new Target { TargetId = Guid.NewGuid(), StudentCaseId = studentCaseId, TargetKind = (int)TargetKind.DTT, Name = "Red", ProgramName = "Colours", SD = "Touch red",
                    Status = (int)TargetStatus.Acquisition, DesiredTrials = 10, HTMLNotes = "" });
            var ts = TeachingService.Instance;
            ts.OrganizationId = organization;
            ts.UpdateStudent(user, studentCaseId);
            // The group name "Teaching" must match in the selected programs and in the session
            // start that follow.
            ts.CurrentSessionGroupId = "Teaching";
            // Programs are selected before the session starts, since StartTeachingSession takes
            // them from the selection.
            ts.SetSelectedPrograms(ts.GetPrograms(SessionKind.AllTargets), "Teaching");
            ts.StartTeachingSession("Teaching", SessionKind.AllTargets);
        }

        #region SOAP notes

        // The entries of the full template: one question of each kind its form builder offers, in order.
        static readonly Guid Date = Guid.NewGuid(), Start = Guid.NewGuid(), End = Guid.NewGuid(), Activity = Guid.NewGuid(), Subjective = Guid.NewGuid(),
            Minutes = Guid.NewGuid(), Engagement = Guid.NewGuid(), Break = Guid.NewGuid(), Setting = Guid.NewGuid(), Areas = Guid.NewGuid(),
            Where = Guid.NewGuid(), Signature = Guid.NewGuid();
        /// <summary>
        /// Set by SoapWorld and read by the assertions that compare the chosen template and form.
        /// </summary>
        Guid template, form;

        /// <summary>
        /// A session with Ann Lee and Sam in this test's organization, which has a SOAP note template ("Full SOAP note")
        /// whose form asks a header and then a date, a start and an end time (the built-in entries), an input, a text, a
        /// number from 0 to 120, a slider from 1 to 10, a duration, a single and a multiple choice, the location and a
        /// signature; all required but the input, the multiple choice and the location.
        /// </summary>
        void SoapWorld(bool requireSoapNotes = false, bool teachingSessions = true)
        {
            StartSession(org, Teacher, student, requireSoapNotes, teachingSessions);
            (template, form) = AddTemplate("Full SOAP note");
            var old = DateTime.UtcNow.AddDays(-10);
            // FormAnswerTypeId is the entry's own id, which is what Parameter uses to tie Min, Max
            // and Choices to that entry; only built-in entries get a CustomEntryIdentifier, BASE
            // plus the name, e.g. BASE + "Date".
            FormEntries Entry(Guid id, int order, string text, string answer, bool required, string builtIn = null, int type = 0) => new FormEntries
            {
                FormEntryId = id, FormId = form, FormAnswerTypeId = id, Type = type, SortOrder = order, Text = text, FormAnswerName = answer, IsRequired = required,
                CustomEntryIdentifier = builtIn == null ? null : SOAPNoteCustomEntryIdentifiers.BASE + builtIn, DateLastUpdated = old, OrganizationId = org
            };
            FormEntryParameters Parameter(Guid entry, string name, string value) =>
                new FormEntryParameters { Id = Guid.NewGuid(), FormEntryId = entry, FormId = form, FormAnswerTypeId = entry, Name = name, Value = value, DateLastUpdated = old };
            // Thirteen entries at sort orders 0 to 12: the header (type 1, an id not kept) and the
            // twelve questions whose order TheChosenTemplatesFormShowsACellForEachKindOfQuestion
            // checks.
            Save(Entry(Guid.NewGuid(), 0, "Session", "Header", false, type: 1), Entry(Date, 1, "Date of service", "Date", true, "Date"),
                Entry(Start, 2, "Start time", "Time", true, "StartTime"), Entry(End, 3, "End time", "Time", true, "EndTime"), Entry(Activity, 4, "Activity", "InputField", false),
                Entry(Subjective, 5, "Subjective", "TextArea", true), Entry(Minutes, 6, "Minutes of direct work", "Numeric", true), Entry(Engagement, 7, "Engagement", "Slider", true),
                Entry(Break, 8, "Break time", "Duration", true), Entry(Setting, 9, "Setting", "StaticList", true), Entry(Areas, 10, "Areas worked on", "MultiSelect", false),
                Entry(Where, 11, "Location", "Location", false, "Location"), Entry(Signature, 12, "Signature", "Signature", true, "Signature"),
                Parameter(Minutes, "Min", "0"), Parameter(Minutes, "Max", "120"), Parameter(Engagement, "Min", "1"), Parameter(Engagement, "Max", "10"),
                Parameter(Setting, "Choices", "Home,School,Clinic"), Parameter(Areas, "Choices", "Communication,Social,Self care"));
        }

        (Guid Template, Guid Form) AddTemplate(string name)
        {
            var (id, formId) = (Guid.NewGuid(), Guid.NewGuid());
            // The template row links the new template id to the new form id under this test's
            // organization.
            store.SoapNoteTemplateRepository.Save(new Realm.SoapNoteTemplates(id, org, formId, name, false, false));
            return (id, formId);
        }

        /// <summary>Answers every question of the full template validly, as its cells do.</summary>
        static void Answer(CreateEditSoapNoteViewModel note, string subjective = "Calm and focused")
        {
            // The date goes in as the current culture's short date string, the form the date
            // cell's command receives.
            note.GetControl(Date).DateSelectedCommand.Execute(DateTime.Today.ToShortDateString());
            note.GetControl(Start).TimePickerPropertyChangedCommand.Execute("09:00");
            note.GetControl(End).TimePickerPropertyChangedCommand.Execute("10:00");
            note.GetControl(Subjective).Answer = subjective;
            note.GetControl(Minutes).Answer = "45";
            note.GetControl(Engagement).SliderValue = 7;
            note.GetControl(Break).Answer = "05 Min, 00 Sec";
            // CheckboxItems[1] is the second choice, "School", which the later assertions expect.
            note.GetControl(Setting).SelectedItemCommand.Execute(note.GetControl(Setting).CheckboxItems[1]);
            // Any non-empty text satisfies the required signature here.
            note.GetControl(Signature).Answer = "iVBORw0KGgo=";
        }

        /// <summary>The student's notes as the list builds them, newest first.</summary>
        List<SoapNoteListViewModel> Notes() => SoapNoteDataViewModel.BuildNotes(TeachingService.Instance.User, student, store, C.Resolve<IAnalyticsService>(), org, true);

        /// <summary>
        /// Single throws if the newest note has no answer for that entry, so an unanswered question
        /// fails the test here.
        /// </summary>
        string Answered(Guid entry) => Notes().First().Answers.Single(x => x.FormEntryId == entry).Answer;

        /// <summary>Creates a note with the chosen template from the empty page (its Create shows the template chooser).</summary>
        void CreateFromTheEmptyPage(string templateName = "Full SOAP note")
        {
            // On the empty page Create shows the template chooser; setting SelectedTemplate is
            // what opens the form, as the following tests assert by the page type.
            Bound<SoapNoteViewModel>().CreateCommand.Execute(null);
            var chooser = (SoapNoteTemplatesModalViewModel)((XF.View)Page.FindByName("TemplateModal")).BindingContext;
            chooser.SelectedTemplate = chooser.TemplateItems.Single(x => x.Name == templateName);
        }

        [Fact]
        public void TheListShowsTheChosenNoteBesideItOnATabletAndInItsSummaryOnAPhone()
        {
            SoapWorld();
            // With no notes yet the phone activity opens on the empty page, which
            // CreateFromTheEmptyPage needs.
            DroidApp.Open<SoapNotePhoneActivity>();
            CreateFromTheEmptyPage();
            Answer(Bound<CreateEditSoapNoteViewModel>());
            Bound<CreateEditSoapNoteViewModel>().SaveCommand.Execute(null);

            var list = Bound<SoapNoteViewModel>();
            Assert.IsType<SoapNoteListPage>(Page);
            // On the phone, selecting a note moves from the list to its summary page; Cancel goes
            // back.
            list.SelectedNote = list.SoapNoteItems.Single();
            Assert.IsType<SoapNoteSummaryPage>(Page);
            Assert.Contains(Bound<SoapNoteViewModel>().SoapNoteObjects, x => x.Label == "Subjective" && x.Answer == "Calm and focused");
            Bound<SoapNoteViewModel>().CancelCommand.Execute(null);
            Assert.IsType<SoapNoteListPage>(Page);

            // Close, then Tablet, then Open, so the same stored note is shown again in the tablet
            // layout.
            DroidApp.Close();
            DroidApp.Tablet();
            DroidApp.Open<SoapNoteActivity>();
            Assert.IsType<SoapNotePage>(Page);
            // The tablet page opens with a note already selected: the only one the list builds.
            Assert.Equal(Notes().Single().SoapNoteResponseId, Bound<SoapNoteViewModel>().SelectedNote.SoapNoteResponseId);
            Assert.Contains(Bound<SoapNoteViewModel>().SoapNoteObjects, x => x.Label == "Setting" && x.Answer == "School");
        }

        [Fact]
        public void WithoutNotesTheEmptyPageOffersCreateUnlessSoapNotesAreTurnedOff()
        {
            SoapWorld();
            DroidApp.Open<SoapNotePhoneActivity>();
            Assert.IsType<EmptySoapNotePage>(Page);
            Assert.True(((XF.View)Page.FindByName("CreateButton")).IsVisible);

            DroidApp.Close();
            // The flag is changed and saved while the app is closed, so the reopened activity
            // reads the new value.
            TeachingService.Instance.Student.IsUsingTeachingSessions = false;
            Save(TeachingService.Instance.Student);
            DroidApp.Tablet();
            DroidApp.Open<SoapNoteActivity>();
            Assert.False(((XF.View)Page.FindByName("CreateButton")).IsVisible);
            Assert.Equal("SOAP notes are turned off.", ((XF.Label)Page.FindByName("StartDescription")).Text);
        }

        [Fact]
        public void TheChosenTemplatesFormShowsACellForEachKindOfQuestion()
        {
            SoapWorld();
            // A second template makes the chooser's pick by name matter.
            AddTemplate("Short note");
            DroidApp.Tablet();
            DroidApp.Open<SoapNoteActivity>();
            CreateFromTheEmptyPage();

            Assert.IsType<CreateEditSoapNotePage>(Page);
            Assert.Equal(form, SoapNoteTemplateViewModel.SelectedFormId);
            // Drops the header and rows without an entry id, leaving the twelve questions in sort
            // order.
            var questions = Bound<CreateEditSoapNoteViewModel>().SoapNoteObjects.Where(x => x.FormEntryId != Guid.Empty && x.ControlType != CustomControl.SectionHeader).ToList();
            Assert.Equal(new[] { CustomControl.Date, CustomControl.Time, CustomControl.Time, CustomControl.InputField, CustomControl.TextField, CustomControl.Numeric,
                CustomControl.Slider, CustomControl.Duration, CustomControl.SingleSelect, CustomControl.Multiselect, CustomControl.Location, CustomControl.Signature },
                questions.Select(x => x.ControlType));
            // Single and multiple choice share SelectListTemplate, and the signature gets the
            // tablet template in this layout.
            var selector = new SoapNoteDataTemplateSelector();
            Assert.Equal(new[] { typeof(DateInputFieldTemplate), typeof(TimeInputFieldTemplate), typeof(TimeInputFieldTemplate), typeof(InputFieldTemplate),
                typeof(TextFieldTemplate), typeof(NumericInputTemplate), typeof(SliderInputTemplate), typeof(DurationInputFieldTemplate), typeof(SelectListTemplate),
                typeof(SelectListTemplate), typeof(LocationMapTemplate), typeof(SignatureTabletTemplate) },
                questions.Select(x => selector.SelectTemplate(x, null).CreateContent().GetType()));
            // The single choice shows circles and the multiple choice checkboxes.
            Assert.Equal(new[] { "circle.png", "checkbox.png" }, new[] { Setting, Areas }.Select(x => questions.Single(q => q.FormEntryId == x).CheckboxItems[0].ImageUrl));
            // A slider cell shown again keeps its answer above the default range of the slider view.
            var engagement = questions.Single(x => x.FormEntryId == Engagement);
            engagement.SliderValue = 7;
            // Building the cell binds it to the control; its answer must still read "7"
            // afterwards.
            new SliderInputTemplate { BindingContext = engagement };
            Assert.Equal("7", engagement.Answer);
            // A date cell shows again an answer saved under another locale's format, keeping the picker's date.
            var date = questions.Single(x => x.FormEntryId == Date);
            date.Answer = "31.12.2024";
            // No assertion follows: building the cell must not throw on the dotted, day-first
            // answer.
            new DateInputFieldTemplate { BindingContext = date };
        }

        [Fact]
        public void SavingRunsTheFormsValidationsThenKeepsTheNote()
        {
            // The note is required here; the last assertion checks that saving clears the
            // requirement.
            SoapWorld(requireSoapNotes: true);
            DroidApp.Open<SoapNotePhoneActivity>();
            CreateFromTheEmptyPage();
            var note = Bound<CreateEditSoapNoteViewModel>();
            Assert.IsType<SaveSoapNotePhonePage>(Page);
            // Each bad input maps to one message below: empty subjective, tomorrow's date, end
            // 08:30 before start 09:00, 150 over the maximum 120, and "5 minutes" not in the "XX
            // Min, XX Sec" format.
            Answer(note, subjective: "");
            note.GetControl(Date).DateSelectedCommand.Execute(DateTime.Today.AddDays(1).ToShortDateString());
            note.GetControl(End).TimePickerPropertyChangedCommand.Execute("08:30");
            note.GetControl(Minutes).Answer = "150";
            note.GetControl(Break).Answer = "5 minutes";

            note.SaveCommand.Execute(null);
            // The messages come in form order: date, end time, subjective, minutes, break.
            Assert.Equal(new[] { "Future date is not allowed", "Start time must be before end time.", "Required", "Number must be between 0 and 120",
                "Please follow XX Min, XX Sec format" }, note.SoapNoteObjects.Where(x => x.ValidationRequired).Select(x => x.ErrorMessage));
            Assert.IsType<SaveSoapNotePhonePage>(Page);
            // A refused save stays on the form and keeps nothing.
            Assert.Empty(Notes());

            // Answering again overwrites every bad value, including today's date and the 10:00 end
            // time.
            Answer(note);
            note.SaveCommand.Execute(null);
            Assert.IsType<SoapNoteListPage>(Page);
            Assert.False(Notes().Single().IsDraft);
            // The slider's value is kept as the text "7" and the single choice as its label.
            Assert.Equal(("Calm and focused", "45", "7", "School"), (Answered(Subjective), Answered(Minutes), Answered(Engagement), Answered(Setting)));
            var kept = store.SoapNoteRepository.GetSoapNoteResponsesForStudent(student).Single();
            // The kept note points at the chosen template and the session's teacher.
            Assert.Equal((template, Teacher), (kept.SoapNoteTemplateId, kept.PortalUserId));
            Assert.False(TeachingService.Instance.Student.RequireSoapNotes);
        }

        /// <summary>A template with a start time but no end time has no time range to check; its date is still checked.</summary>
        [Fact]
        public void WithoutAnEndTimeANoteStillRefusesAFutureDate()
        {
            StartSession(org, Teacher, student);
            var (_, shortForm) = AddTemplate("Short note");
            var (day, start) = (Guid.NewGuid(), Guid.NewGuid());
            // Both entries are built-in (Date and StartTime) and required; there is no EndTime
            // entry.
            FormEntries Entry(Guid id, int order, string answer, string builtIn) => new FormEntries { FormEntryId = id, FormId = shortForm, FormAnswerTypeId = id,
                SortOrder = order, Text = builtIn, FormAnswerName = answer, IsRequired = true, CustomEntryIdentifier = SOAPNoteCustomEntryIdentifiers.BASE + builtIn,
                DateLastUpdated = DateTime.UtcNow.AddDays(-10), OrganizationId = org };
            Save(Entry(day, 1, "Date", "Date"), Entry(start, 2, "Time", "StartTime"));
            DroidApp.Open<SoapNotePhoneActivity>();
            CreateFromTheEmptyPage("Short note");
            var note = Bound<CreateEditSoapNoteViewModel>();
            note.GetControl(day).DateSelectedCommand.Execute(DateTime.Today.AddDays(1).ToShortDateString());
            note.GetControl(start).TimePickerPropertyChangedCommand.Execute("09:00");

            note.SaveCommand.Execute(null);
            // Only the date error appears: with no end time, the start of 09:00 has nothing to be
            // compared with.
            Assert.Equal(new[] { "Future date is not allowed" }, note.SoapNoteObjects.Where(x => x.ValidationRequired).Select(x => x.ErrorMessage));
            Assert.Empty(Notes());
        }

        [Fact]
        public void ANewNoteMarksItsRequiredFieldsAndKeepsTheDevicesLocation()
        {
            SoapWorld();
            DroidApp.Open<SoapNotePhoneActivity>();
            CreateFromTheEmptyPage();
            var note = Bound<CreateEditSoapNoteViewModel>();
            // The location comes from this variable while the cell is built; finally clears it
            // even when construction throws, so no later test sees it.
            Environment.SetEnvironmentVariable("CATALYST_LOCATION", "40.71,-74.00");
            try { new LocationMapTemplate { BindingContext = note.GetControl(Where) }; }
            finally { Environment.SetEnvironmentVariable("CATALYST_LOCATION", null); }

            Assert.True(note.GetControl(Subjective).ShowAsterisk);
            Assert.Equal("Captured", note.GetControl(Where).LocationStatus);
            Answer(note);
            note.SaveCommand.Execute(null);
            // The longitude is kept as a number, so "-74.00" comes back as "-74".
            Assert.Equal("40.71,-74", Answered(Where));
        }

        [Fact]
        public void ADraftIsResumedFromTheListAndThenSavedAsTheNote()
        {
            SoapWorld();
            DroidApp.Open<SoapNotePhoneActivity>();
            CreateFromTheEmptyPage();
            Bound<CreateEditSoapNoteViewModel>().GetControl(Subjective).Answer = "Half done";
            // Saving a draft goes back to the list and sets SoapDraftAccepted.
            Bound<CreateEditSoapNoteViewModel>().SaveDraftCommand.Execute(null);

            Assert.IsType<SoapNoteListPage>(Page);
            Assert.Equal((true, true), (Notes().Single().IsDraft, AppSingleton.Instance.SoapDraftAccepted));
            // Selects the only item, edits it, and returns the new view model the edit page binds.
            CreateEditSoapNoteViewModel Resume()
            {
                Bound<SoapNoteViewModel>().SelectedNote = Bound<SoapNoteViewModel>().SoapNoteItems.Single();
                Bound<SoapNoteViewModel>().EditCommand.Execute(null);
                return Bound<CreateEditSoapNoteViewModel>();
            }
            var resumed = Resume();
            Assert.Equal("Half done", resumed.GetControl(Subjective).Answer);
            Answer(resumed, subjective: "All done");
            resumed.SaveDraftCommand.Execute(null);
            // Saving the draft again updates the same item instead of adding one, and it is still
            // a draft.
            Assert.Equal(("All done", true), (Answered(Subjective), Notes().Single().IsDraft));
            // The final save turns the draft into the note and removes its row from the draft
            // repository.
            Resume().SaveCommand.Execute(null);

            Assert.IsType<SoapNoteListPage>(Page);
            Assert.False(Notes().Single().IsDraft);
            Assert.Equal("All done", Answered(Subjective));
            Assert.Empty(store.SoapNoteDraftRepository.GetSoapNoteDrafts(Teacher, student));
        }

        [Fact]
        public void ASavedNoteIsEditedFromItsDetail()
        {
            SoapWorld();
            DroidApp.Tablet();
            DroidApp.Open<SoapNoteActivity>();
            CreateFromTheEmptyPage();
            Answer(Bound<CreateEditSoapNoteViewModel>());
            Bound<CreateEditSoapNoteViewModel>().SaveCommand.Execute(null);

            // After saving on the tablet the detail shows the new note, so Edit opens it directly.
            Bound<SoapNoteViewModel>().EditCommand.Execute(null);
            var edit = Bound<CreateEditSoapNoteViewModel>();
            Assert.IsType<CreateEditSoapNotePage>(Page);
            edit.GetControl(Subjective).Answer = "Tired after lunch";
            edit.SaveCommand.Execute(null);

            Assert.IsType<SoapNotePage>(Page);
            Assert.Equal("Tired after lunch", Answered(Subjective));
            Assert.Equal("Tired after lunch", Bound<SoapNoteViewModel>().SoapNoteObjects.Single(x => x.Label == "Subjective").Answer);
        }

        /// <summary>Opened from the session menu, the notes go back to the session; asked for by the student list (leaving a
        /// student whose note is due) or by its lock, the note comes first, then the app goes on to the student list or
        /// to the choice of user.</summary>
        [Theory]
        [InlineData(SoapNoteOrigin.None, false)]
        [InlineData(SoapNoteOrigin.None, true)]
        [InlineData(SoapNoteOrigin.StudentList, false)]
        [InlineData(SoapNoteOrigin.StudentList, true)]
        [InlineData(SoapNoteOrigin.Lock, false)]
        [InlineData(SoapNoteOrigin.Lock, true)]
        public void TheNoteReturnsToWhereItWasOpenedFrom(SoapNoteOrigin origin, bool tablet)
        {
            // The layout must be chosen before the activity opens, since the activity class
            // differs.
            if (tablet) DroidApp.Tablet();
            // Requiring the note for the two other origins is what makes the form open at once.
            SoapWorld(requireSoapNotes: origin != SoapNoteOrigin.None);
            AppSingleton.Instance.OriginOfSoapNotePage = origin;
            if (tablet) DroidApp.Open<SoapNoteActivity>(); else DroidApp.Open<SoapNotePhoneActivity>();

            if (origin == SoapNoteOrigin.None)
            {
                Bound<SoapNoteViewModel>().ExitSoapNotesCommand.Execute(null);
                // Exiting returns to the target activity of the same layout.
                Assert.IsType(tablet ? typeof(TargetTabletActivity) : typeof(TargetPhoneActivity), DroidApp.Top);
                return;
            }
            // The note is due: its form opens at once (the organization has one template).
            Answer(Bound<CreateEditSoapNoteViewModel>());
            Bound<CreateEditSoapNoteViewModel>().SaveCommand.Execute(null);
            Assert.Single(Notes());
            Assert.IsType<MainActivity>(DroidApp.Top);
            // Only the student list origin asks MainActivity to skip to the student list; the lock
            // origin leaves the extra false, so the user is chosen again.
            Assert.Equal(origin == SoapNoteOrigin.StudentList, DroidApp.Top.Intent.GetBooleanExtra("SkipToStudentList", false));
        }

        #endregion

        /// <summary>Syncs the command log as the app does (signed in as teacher1) and returns the types of the commands about
        /// this test's student that the server stand-in now holds.</summary>
        IList<string> Synced()
        {
            // The token is used again below for the GET to the server.
            var token = ServerSignIn.SignIn(C.Resolve<IAuthTokenService>(), "demo.teacher1", Teacher);
            // Rows other tests queued for organizations the server stand-in does not know would hold up the queue.
            foreach (var row in CommandLogService.Instance.GetAllCommandLogs().Where(r => r.OrganizationId != Org)) store.CommandLogRepository.RemoveCommandLog(row);
            // Matches this test's student by the Guid's text, ignoring case.
            bool Mine(string text) => text.Contains(student.ToString(), StringComparison.OrdinalIgnoreCase);
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // Up to 100 rounds of about 100 ms, roughly 10 s, until no row about this student is
            // left in the log.
            for (var i = 0; i < 100 && CommandLogService.Instance.GetAllCommandLogs().Any(r => Mine(r.CommandText)); i++)
            {
                CommandLogService.Instance.StartUpload();
                Thread.Sleep(100);
            }
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            // Blocks on the GET; the reply is a JSON array whose items carry CommandText and
            // CommandType.
            var received = JsonDocument.Parse(http.GetStringAsync(GlobalSetting.Instance.ApiEndPointUrl + "/v2/SyncCommands").Result).RootElement;
            return received.EnumerateArray().Where(c => Mine(c.GetProperty("CommandText").GetString())).Select(c => c.GetProperty("CommandType").GetString()).ToList();
        }

        [Fact]
        public void ADailyNoteIsListedCreatedAsADraftEditedAndPublished()
        {
            // Uses the seed organization and teacher so the server accepts the sync, with this
            // test's own student.
            StartSession(Org, Teacher, student);
            // A note of another therapist, as the student's sync keeps it.
            store.NoteRepository.Save(Guid.NewGuid(), student, "Intake", "Started the colour program.", Guid.NewGuid(), "Ben Ross", DateTime.UtcNow.AddDays(-1), 0);
            DroidApp.Open<DailyNoteActivity>();
            var notes = Bound<DailyNotesListViewModel>();
            Assert.IsType<ListPage>(Page);
            notes.SelectedNote = notes.Notes.Single();
            Assert.IsType<DetailPage>(Page);
            Assert.False(notes.ShouldShowEditButton);

            notes.CreateCommand.Execute(null);
            Assert.IsType<EditPhonePage>(Page);
            notes.SaveDraftCommand.Execute(null);
            // A draft without a title shows an alert; tapping OK closes it before the title is
            // filled in.
            Assert.Contains("Title required", DroidApp.Texts);
            DroidApp.Tap("OK");
            (notes.SelectedNote.Title, notes.SelectedNote.Body) = ("Good day", "Played well");
            notes.SaveDraftCommand.Execute(null);
            Assert.IsType<ListPage>(Page);
            Realm.Note Stored() => store.NoteRepository.GetNotes(student).Single(x => x.Title == "Good day");
            Assert.True(Stored().IsDraft);
            notes.SelectedNote = notes.Notes.Single(x => x.Title == "Good day");
            notes.EditNoteCommand.Execute(null);
            notes.SelectedNote.Body = "Played very well";
            notes.PublishCommand.Execute(null);
            // Publish only asks for confirmation; the note stays a draft until "Publish" is
            // tapped.
            Assert.True(Stored().IsDraft);
            DroidApp.Tap("Publish");

            Assert.Equal(("Played very well", false), (Stored().Body, Stored().IsDraft));
            // A published note can no longer be edited.
            Assert.False(notes.EditNoteCommand.CanExecute(null));
            // Exactly one command about this student reaches the server, an AddNote.
            Assert.Equal(new[] { "AddNote" }, Synced());
        }

        [Fact]
        public void TheStudentsDocumentsAndFoldersAreListedAndOneIsDownloadedAndOpenedInAnotherApp()
        {
            StartSession(Org, Teacher, Sam);
            var token = ServerSignIn.SignIn(C.Resolve<IAuthTokenService>(), "demo.teacher1", Teacher);
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var provider = C.Resolve<ISynchronizationProvider>();
            // Fetches Sam's document list from the server; the returned flag must be true.
            Assert.True(provider.DocumentClient.GetDocumentsAsync(Org, Sam, 0).Result);
            // The document container's SAS is fetched and saved for Sam before the page opens, so
            // downloads can use it.
            C.Resolve<IAzureTokenService>().SaveDocumentSAS(Sam, C.Resolve<IAzureClient>().GetSASForContainer(C.Resolve<IRequestProvider>(), new[] { Sam }, "documents", token).Result).Wait();
            var report = Path.Combine(Paths.Documents, "85000000-0000-4000-8000-000000000103.txt");
            // Deleting any earlier copy makes the read below prove this tap downloaded the file.
            if (File.Exists(report)) File.Delete(report);

            DroidApp.Open<DocumentsPhoneActivity>();
            // Only TextViews whose view name starts with "item_" count as rows; the first screen
            // shows the folder's name and label, then a document's name and description.
            IEnumerable<string> Rows() => DroidApp.Views.OfType<TextView>().Where(v => DroidApp.Name(v)?.StartsWith("item_") == true).Select(v => v.Text);
            Assert.Equal(new[] { "Reports", "Folder", "Behaviour plan.txt", "Current behaviour plan" }, Rows());
            DroidApp.Tap("Reports");
            Assert.Equal(("Reports", "January report.txt"), (DroidApp.Find<TextView>("titleLabel").Text, Rows().First()));
            // Counting external intents first lets the check below take only the one this tap
            // starts.
            var opened = ActivityStack.External.Count;
            DroidApp.Tap("January report.txt");

            Assert.StartsWith("January report for Sam Roe.", File.ReadAllText(report));
            var intent = ActivityStack.External.Skip(opened).Single();
            Assert.Equal((Android.Content.Intent.ActionView, "text/plain"), (intent.Action, intent.Type));
            // The name gets a "Catalyst_" prefix and its space is escaped as %20 in the content
            // URI.
            Assert.Equal("content://com.quadevio.catalyst.provider/downloads/Catalyst_January%20report.txt", intent.Data.ToString());
        }

        /// <summary>A picture named with an upper-case extension, saved and downloaded as the document sync does, opens in the
        /// document page like any picture.</summary>
        [Fact]
        public void APictureWithAnUpperCaseExtensionOpensAsAPicture()
        {
            StartSession(org, Teacher, student);
            var photo = Guid.NewGuid();
            store.DocumentRepository.Save(new Realm.Document(photo, null, student, "PHOTO.JPG", "Desk set-up", Teacher, DateTimeOffset.UtcNow, null, false,
                DateTimeOffset.UtcNow, true, false, true));
            // Stored under the document's id with the upper-case extension kept, as the document
            // page looks it up.
            var file = Path.Combine(Directory.CreateDirectory(Paths.Documents).FullName, photo + ".JPG");
            // A few bytes are enough; the test checks how the page opens the file, not what it
            // shows.
            File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

            DroidApp.Open<DocumentsPhoneActivity>();
            DroidApp.Tap("PHOTO.JPG");

            Assert.DoesNotContain("Not a supported file type", DroidApp.Texts);
            Assert.Contains("file://" + file, DroidApp.Views.OfType<Android.Webkit.WebView>().Select(v => v.Text));
        }

        [Fact]
        public void ARecordedVideoIsSavedWithItsTitleAndUploadedToTheBlobStoreOnSync()
        {
            StartSession(Org, Teacher, Sam);
            var token = ServerSignIn.SignIn(C.Resolve<IAuthTokenService>(), "demo.teacher1", Teacher);
            var sas = C.Resolve<IAzureTokenService>();
            // No access to the video container yet (it comes with the student's sync): the upload right after saving fails.
            sas.RemoveVideoSAS(Sam).Wait();

            DroidApp.Open<TargetPhoneActivity>();
            DroidApp.Tap("video_button");
            // The video button starts the camera's capture intent and shows SaveVideoActivity on
            // top.
            Assert.Equal(Android.Provider.MediaStore.ActionVideoCapture, ActivityStack.External.Last().Action);
            Assert.IsType<SaveVideoActivity>(DroidApp.Top);
            // The fileId extra plus ".mp4" names both the file in the video folder and the
            // transmission log entry.
            var file = DroidApp.Top.Intent.GetStringExtra("fileId") + ".mp4";
            DroidApp.Views.OfType<EditText>().Single(v => DroidApp.Name(v) == "titleLabel").Text = "Snack time";
            DroidApp.Tap("saveButton");
            Assert.IsType<TargetPhoneActivity>(DroidApp.Top);
            // The SaveVideo command carries both the file id and the title typed in.
            Assert.Contains(CommandLogService.Instance.GetAllCommandLogs(), x => x.CommandType == "SaveVideo" && x.CommandText.Contains(Path.GetFileNameWithoutExtension(file))
                && x.CommandText.Contains("Snack time"));
            Realm.VideoTransmissionLog Log() => store.VideoLogRepository.GetByName(file);
            // Waits up to 5 s for the upload attempt to be logged as failed.
            Until(() => Log()?.Status == (int)Realm.VideoTransmissionLog.VideoSyncStatus.SyncHardwareFailed, 5000);
            // A failed upload leaves the video on the device for a later sync.
            Assert.True(File.Exists(Path.Combine(Paths.VideoFolder, file)));

            // With the container's SAS saved, the sync below can upload the kept file.
            sas.SaveVideoSAS(Sam, C.Resolve<IAzureClient>().GetSASForContainer(C.Resolve<IRequestProvider>(), new[] { Sam }, "video", token).Result).Wait();
            AppSingleton.Instance.LastSyncCheck = null;
            SynchronizationService.Instance.SyncVideosAndData(Org, Teacher).Wait();

            Assert.Equal((int)Realm.VideoTransmissionLog.VideoSyncStatus.SyncHardwareSuccess, Log().Status);
            // Confirms through the same SAS that the file is now in the blob store.
            Assert.True(C.Resolve<IAzureClient>().IsFileOnServer(file, sas.GetVideoSAS(Sam).Result[Sam]));
        }
    }
}
