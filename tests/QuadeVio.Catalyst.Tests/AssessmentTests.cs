using System;
using System.Linq;
using System.Threading;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Autofac;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences;
using QuadeVio.Catalyst.Shared.Enums;
using Xamarin.Essentials;
using Xunit;
using static QuadeVio.Catalyst.Tests.AppFixture;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// Assessments and trial sheets: AssessmentsActivity and TrialSheetActivity of the Android app opened
    /// from a session's menu, driven by tapping their views, over the seed's students (stubs/Server/seed.json) downloaded
    /// by the real sync, with the real TeachingService, command bus and stores.
    /// </summary>
    [Collection("app")]
    public class AssessmentTests : IDisposable
    {
        static readonly Guid Org = Guid.Parse("a1000000-0000-4000-8000-000000000001"), Teacher = Guid.Parse("b1000000-0000-4000-8000-000000000001"),
            Sam = Guid.Parse("c1000000-0000-4000-8000-000000000001"), Ava = Guid.Parse("c1000000-0000-4000-8000-000000000002");

        readonly UnitOfWork store = new UnitOfWork();
        readonly int[] queued = CommandLogService.Instance.GetAllCommandLogs().Select(x => x.Id).ToArray();
        static IContainer C => DependencySingleton.Instance.Container;

        public AssessmentTests(AppFixture app)
        {
            DroidApp.Start();
            DroidApp.Tablet();
            var token = ServerSignIn.SignIn(C.Resolve<IAuthTokenService>(), "demo.teacher1", Teacher);
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            try
            {
                // The seed's organization, teacher1 and the students Sam and Ava, downloaded afresh (other tests keep their own
                // versions of them, or remove them from the device).
                while (OrganizationSyncService.Instance.IsSyncing) Thread.Sleep(50);
                store.SyncLogRepository.DeleteSyncLog(Org, SyncLogType.Default);
                Assert.True(OrganizationSyncService.Instance.Sync(token).Result);
                C.Resolve<ISynchronizationProvider>().UserClient.GetUserAsync(Org, Teacher, token, 0);
                foreach (var student in new[] { Sam, Ava })
                {
                    StudentSyncService.Instance.Sync(student, Org, Teacher, StudentSyncAction.Sync).Wait();
                    for (var i = 0; i < 100 && store.StudentSyncQueueRepository.GetStudentSyncQueueByStudentId(student, Teacher) != null; i++)
                    {
                        Thread.Sleep(100);
                        StudentSyncService.Instance.Sync(student, Org, Teacher, StudentSyncAction.Sync).Wait();
                    }
                    Assert.True(C.Resolve<ITrialDataService>().GetNewRemoteTrialData(Org, student).Result);
                }
            }
            finally { Connectivity.NetworkAccess = NetworkAccess.None; }
            TeachingService.Instance.Bootstrap(store, C.Resolve<IProgramService>());
            TeachingService.Instance.OrganizationId = Org;
            TeachingService.Instance.User = store.UserRepository.Get(Teacher);
        }

        public void Dispose()
        {
            DroidApp.Close();
            DroidApp.Phone();
            // The records stay on this device: another test's upload would change the server's seed for the next test.
            foreach (var row in CommandLogService.Instance.GetAllCommandLogs().Where(x => !queued.Contains(x.Id)))
                store.CommandLogRepository.RemoveCommandLog(row);
        }

        /// <summary>The student's assessments, opened from the session's menu.</summary>
        static AssessmentsActivity Open(Guid student)
        {
            TeachingService.Instance.UpdateStudent(Teacher, student);
            TeachingService.Instance.Student = AppSingleton.Repository.Get<Student>(student);
            return DroidApp.Open<AssessmentsActivity>();
        }

        /// <summary>The list groups the student's functional analyses, preference assessments with items, and the forms the
        /// user's security groups open (not the SOAP note's form); another group's user sees no form.</summary>
        [Fact]
        public void TheListShowsTheStudentsAssessmentsAndTheFormsTheUserMayOpen()
        {
            Open(Sam);
            var texts = DroidApp.Texts;
            Assert.True(new[] { "Functional Analysis", "Aggression analysis", "Tantrum screening", "Preference", "Forms", "Parent training" }
                .All(texts.Contains), DroidApp.Screen());
            Assert.DoesNotContain("Session note", texts);
            DroidApp.Close();

            Open(Ava);
            Assert.True(new[] { "Snack preference", "Toy engagement", "Activity choice", "Reward ranking", "Parent training" }
                .All(DroidApp.Texts.Contains), DroidApp.Screen());
            Assert.DoesNotContain("Aggression analysis", DroidApp.Texts);
            DroidApp.Close();

            AppSingleton.Repository.BatchQuery("UPDATE User SET AssignedSecurityGroups = ? WHERE PortalUserId = ?",
                "86000000-0000-4000-8000-000000000002", Teacher);
            Open(Ava);
            Assert.DoesNotContain("Parent training", DroidApp.Texts);
        }

        /// <summary>Chooses an assessment in the list (the title above may show the same name).</summary>
        static void Pick(string name) => Assert.True(DroidApp.Views.OfType<TextView>().Last(v => v.Text == name).PerformClick());

        /// <summary>The assessment shown beside the list.</summary>
        static AndroidX.Fragment.App.Fragment Content(AssessmentsActivity activity) =>
            activity.SupportFragmentManager.Fragments.LastOrDefault(f => f.Id == Mobile.Droid.Resource.Id.fullContaier);

        /// <summary>A trial's time runs out: the screen is told a time after the trial's end, as its clock would tell it.</summary>
        static void TimeRunsOut(AssessmentsActivity activity) =>
            ((TaskFragment<AndroidX.Fragment.App.Fragment>)Content(activity)).Notify(DateTime.UtcNow.AddMinutes(5));

        /// <summary>Each kind of preference assessment from its form: the session started, each trial presented and an item
        /// chosen (engaged with, for a single item) until its time runs out, each item presented recorded; at the end the
        /// results in the table of the assessment's measurement.</summary>
        [Theory]
        [InlineData("Snack preference", 12, "Selected Percentage")] // paired choice, 3 items: 6 pairs of 2; frequency
        [InlineData("Toy engagement", 4, "Duration Seconds")]       // single item, 2 items, 2 sessions; duration
        [InlineData("Activity choice", 9, "Selected Percentage")]  // multiple with replacement, 3 items shown 3 times; interval
        [InlineData("Reward ranking", 6, "Points")]                // multiple without replacement: 3, 2 then 1 items; weighted
        public void APreferenceAssessmentOfEachKindRecordsItsTrialsAndShowsItsResults(string name, int records, string resultColumn)
        {
            var activity = Open(Ava);
            DroidApp.Tap(name);
            DroidApp.Tap("newAssessment");
            Assert.Equal(name, DroidApp.Find<TextView>("name").Text);
            DroidApp.Tap("start_button");
            var preference = AppSingleton.Repository.GetPreferences(Ava).Single(x => x.Name == name);
            var items = AppSingleton.Repository.GetPreferenceItems(preference.PreferenceId).Select(x => x.Name).ToList();
            for (var trial = 0; trial < 20 && !(Content(activity) is PreferenceResultFragment); trial++)
            {
                if (DroidApp.Find("start_session") != null) DroidApp.Tap("start_session");
                DroidApp.Tap("beginTaskButton");
                DroidApp.Tap(new[] { "label", "leftmost_button" }.Concat(items).First(x => DroidApp.Find(x) != null));
                TimeRunsOut(activity);
            }
            var data = AppSingleton.Repository.GetPreferenceResults(preference.PreferenceId);
            Assert.Equal(records, data.Count);
            Assert.True(data.Count(x => x.Value > 0) >= records / 3, string.Join(", ", data.Select(x => x.ItemName + "=" + x.Value)));
            Assert.Contains(resultColumn, DroidApp.Texts);
            Assert.True(items.All(DroidApp.Texts.Contains), DroidApp.Screen());
        }

        /// <summary>The form cancelled starts nothing; ending a two-session assessment after its first session keeps it in
        /// progress and shows that session's results; opened again it offers its recent results and to continue, which runs
        /// the second session to the end.</summary>
        [Fact]
        public void AnAssessmentLeftInProgressIsResumedAndItsRecentResultsShown()
        {
            var activity = Open(Ava);
            var preference = AppSingleton.Repository.GetPreferences(Ava).Single(x => x.Name == "Toy engagement").PreferenceId;
            void Trials()
            {
                DroidApp.Tap("start_session");
                for (var i = 0; i < 2; i++)
                {
                    DroidApp.Tap("beginTaskButton");
                    DroidApp.Tap("label");
                    TimeRunsOut(activity);
                }
            }
            Pick("Toy engagement");
            DroidApp.Tap("newAssessment");
            DroidApp.Tap("cancel_button");
            Assert.Null(DroidApp.Find("start_button"));
            Pick("Toy engagement");
            DroidApp.Tap("newAssessment");
            DroidApp.Tap("start_button");
            Trials();
            Assert.Equal("Session 2", DroidApp.Find<TextView>("session_label").Text);
            DroidApp.Tap("endAssessment");
            Assert.Contains("Duration Seconds", DroidApp.Texts);
            var session = AppSingleton.Repository.GetTemporaryStorage(preference).RetrieveData<ViewModels.PreferenceViewModel>().SessionToken.Value;

            Pick("Toy engagement");
            DroidApp.Tap("viewResults");
            Assert.Contains("Recent Results", DroidApp.Texts);
            DroidApp.Tap(DroidApp.Find<TextView>("timestamp").Text);
            Assert.DoesNotContain("Recent Results", DroidApp.Texts);
            Assert.Contains("Duration Seconds", DroidApp.Texts);

            Pick("Toy engagement");
            DroidApp.Tap("continueAssessment");
            Trials();
            Assert.Null(AppSingleton.Repository.GetTemporaryStorage(preference));
            var data = AppSingleton.Repository.GetPreferenceResultsBySessionId(session);
            Assert.Equal(new int?[] { 0, 0, 1, 1 }, data.Select(x => x.SessionIndex).OrderBy(x => x));
            Assert.Contains("Total", DroidApp.Texts);
        }

        /// <summary>A functional analysis: its home shows the next condition and the sessions; a session started records each
        /// behaviour tapped (undo takes the last back) and a note; cancelled with a reason it stays to do; run to its end
        /// and continued it is completed, and the last one completed shows the completed view, also when chosen again.</summary>
        [Fact]
        public void AFunctionalAnalysisRecordsBehavioursPerConditionAndIsCancelledOrCompleted()
        {
            Guid aggression = Guid.Parse("96000000-0000-4000-8000-000000000101"), tantrums = Guid.Parse("96000000-0000-4000-8000-000000000102");
            Guid play = Guid.Parse("81000000-0000-4000-8000-000000000001"), hitting = Guid.Parse("f1000000-0000-4000-8000-000000000101");
            var activity = Open(Sam);
            Pick("Aggression analysis");
            Assert.Equal("Condition: Play", DroidApp.Find<TextView>("conditionName").Text);
            Assert.True(new[] { "Session 1: Play", "Session 2: Attention", "Session 3: Demand" }.All(DroidApp.Texts.Contains), DroidApp.Screen());
            DroidApp.Tap("startSessionButton");
            DroidApp.Tap("record_button");
            DroidApp.Tap("record_button");
            DroidApp.Tap("undo_record_button");
            Assert.Equal("1", DroidApp.Find<TextView>("discrete_tally").Text);
            var point = AppSingleton.Repository.GetLastFADataPoint(aggression, play, hitting);
            Assert.NotNull(point);
            Assert.Single(AppSingleton.Repository.Session.GetAllByFK<FunctionalAnalysisData>("FunctionalAnalysisId", aggression));

            DroidApp.Tap("editNote");
            DroidApp.Type("entry_note", "Calm start");
            DroidApp.Tap("ib_close_dialog");
            Assert.Equal("Calm start", AppSingleton.Repository.GetSessionsById(Guid.Parse("97000000-0000-4000-8000-000000000101")).Note);

            DroidApp.Tap("cancelSessionButton");
            DroidApp.Tap("btn_confirmyes");
            Assert.NotNull(DroidApp.Find("message_input"));
            DroidApp.Type("message_input", "Fire drill");
            DroidApp.Tap("btn_confirmyes");
            Assert.Single(AppSingleton.Repository.Session.GetAllByFK<FunctionalAnalysisCanceledSession>("FunctionalAnalysisId", aggression));
            Assert.Null(DroidApp.Find("conditionName"));
            Assert.All(AppSingleton.Repository.GetSessions(aggression), x => Assert.Null(x.DateCompleted));

            Pick("Tantrum screening");
            DroidApp.Tap("startSessionButton");
            DroidApp.Tap("record_button");
            TimeRunsOut(activity);
            DroidApp.Tap("continueButton");
            Assert.NotNull(AppSingleton.Repository.GetSessions(tantrums).Single().DateCompleted);
            Assert.Contains("\"Tantrum screening\" Completed", DroidApp.Texts);
            DroidApp.Close();
            Open(Sam);
            Pick("Tantrum screening");
            Assert.Contains("\"Tantrum screening\" Completed", DroidApp.Texts);
            Assert.Contains("Session 1: Demand", DroidApp.Texts);
        }

        /// <summary>A form with a field of each kind: left unsaved, then a draft saved and resumed, cleared; each field filled
        /// (text, date, time, interval, list, slider, Likert, signature) and saved as a response with an answer per field;
        /// past responses fetched from the server and one shown, its signature as an image.</summary>
        [Fact]
        public void AFormIsFilledDraftedClearedSavedAndItsPastResponsesShown()
        {
            Guid form = Guid.Parse("82000000-0000-4000-8000-000000000002");
            Open(Sam);
            Pick("Parent training");
            Assert.True(new[] { "Parent training record", "1. Topic covered", "2. Date of the training", "3. Start time", "4. Length of the training",
                "5. Who attended", "6. Parent confidence (0-10)", "7. The parent can follow the plan", "8. Parent signature",
                "By signing, the parent confirms the training took place." }.All(DroidApp.Texts.Contains), DroidApp.Screen());
            DroidApp.Tap("btn_save");
            Assert.Contains("Validation Failed", DroidApp.Texts);
            DroidApp.Tap("Ok");
            DroidApp.Type("1", "Visual schedule");
            Pick("Aggression analysis"); // left unsaved
            Pick("Parent training");
            Assert.Equal("", DroidApp.Find<EditText>("1").Text);

            DroidApp.Type("1", "Visual schedule");
            DroidApp.Tap("btn_save_draft");
            Pick("Parent training");
            Assert.Equal("Visual schedule", DroidApp.Find<EditText>("1").Text);
            DroidApp.Tap("btn_clear");
            DroidApp.Tap("Yes");
            Assert.Equal("", DroidApp.Find<EditText>("1").Text);
            Assert.Null(AppSingleton.Repository.GetFormsDraftLookup(Teacher, form, Sam));

            DroidApp.Type("1", "Visual schedule");
            DroidApp.Tap("-- Choose Date --");
            DroidApp.Views.OfType<DatePicker>().Single().Text = "2024-05-01";
            DroidApp.Tap("Set");
            DroidApp.Tap("-- Choose Time --");
            DroidApp.Views.OfType<TimePicker>().Single().Text = "09:30";
            DroidApp.Tap("Set");
            DroidApp.Tap("-- Choose Duration --");
            DroidApp.Tap("30");
            DroidApp.Tap("btn_set_time");
            DroidApp.Tap("-- Choose Options --");
            DroidApp.Tap("Father");
            DroidApp.Views.OfType<SeekBar>().Single().Progress = 7;
            DroidApp.Tap("Agree");
            DroidApp.Views.OfType<Mobile.Droid.Views.FormsSignaturePad>().Single().PerformClick();
            DroidApp.Tap("btn_save");
            Assert.Contains("Form Submitted", DroidApp.Texts);
            var response = AppSingleton.Repository.Session.GetAllByFK<Domain.FormBuilder.FormResponses>("FormId", form).Single(x => x.StudentCaseId == Sam);
            var answers = AppSingleton.Repository.Session.GetAllByFK<FormResponseAnswers>("FormResponseId", response.FormResponseId)
                .Select(x => x.Answer).ToList();
            Assert.Equal(new[] { "Visual schedule", new DateTime(2024, 5, 1).ToShortDateString(), new DateTime(2000, 1, 1, 9, 30, 0).ToShortTimeString(),
                "0 Min, 30 Sec", "Father", "7", "Agree" }, answers.Take(7));
            Assert.StartsWith("iVBOR", answers[7]);
            DroidApp.Tap("Ok");

            Pick("Parent training");
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            DroidApp.Tap("btn_past_data");
            Until(() => DroidApp.Find("formResponseList") != null, 5000);
            DroidApp.Tap("01/08/2024");
            Until(() => DroidApp.Find("Yes") != null, 5000);
            DroidApp.Tap("Yes");
            Assert.Equal("Using a visual schedule", DroidApp.Find<EditText>("1").Text);
            Assert.Single(DroidApp.Texts, "Parent training record");
            Assert.Equal(7, DroidApp.Views.OfType<SeekBar>().Single().Progress);
            var signature = DroidApp.Views.OfType<ImageView>().Single(v => v.Tag?.ToString() == "signature8");
            Assert.Equal(8, ((BitmapDrawable)signature.Drawable).Bitmap.Width);
            Assert.Null(DroidApp.Find("btn_save"));
            // A submitted response that left its last questions unanswered, the slider (without a minimum) among them.
            DroidApp.Tap("btn_past_data");
            Until(() => DroidApp.Find("formResponseList") != null, 5000);
            DroidApp.Tap("01/15/2024");
            Until(() => DroidApp.Find("Yes") != null, 5000);
            DroidApp.Tap("Yes");
            Assert.Equal(("Role play", 0), (DroidApp.Find<EditText>("1").Text, DroidApp.Views.OfType<SeekBar>().Single().Progress));
            Assert.DoesNotContain("*signed via electronic signature", DroidApp.Texts);
            Assert.Null(DroidApp.Find("btn_save"));
        }

        /// <summary>Trial sheets list the student's active targets by program with the day's trials; the arrows move between
        /// days (not past today). On a tablet a target opens its graph: a picture downloaded from the chart address for the
        /// chosen graph type and date range, or the download error when the request fails.</summary>
        [Fact]
        public void TrialSheetsShowTheDaysTrialsByTargetAndATargetsGraph()
        {
            var sitting = AppSingleton.Repository.Get<Target>(Guid.Parse("d1000000-0000-4000-8000-000000000104"));
            var yesterday = DateTime.Today.AddDays(-1).AddHours(12);
            AppSingleton.Repository.Session.Save(new TargetDurationData { TargetDataId = Guid.NewGuid(), TargetId = sitting.TargetId, TherapistId = Teacher,
                TimeStampUtc = yesterday.ToUniversalTime(), TimeStampOffset = TimeZoneInfo.Local.GetUtcOffset(yesterday).TotalMinutes, DurationInSeconds = 90 });
            AppSingleton.Repository.Session.Flush();
            TeachingService.Instance.UpdateStudent(Teacher, Sam);
            TeachingService.Instance.Student = AppSingleton.Repository.Get<Student>(Sam);
            DroidApp.Open<TrialSheetActivity>();
            Assert.Equal($"Trial Sheet ({DateTime.Now.ToShortDateString()})", DroidApp.Find<TextView>("dateLabel").Text);
            Assert.DoesNotContain("Blue", DroidApp.Texts); // in baseline, not active
            DroidApp.Tap("Attending");
            Assert.Equal("No trials", DroidApp.Find<TextView>("item_messageTextView").Text);
            DroidApp.Tap("rightButton");
            Assert.Contains(DateTime.Today.ToShortDateString(), DroidApp.Find<TextView>("dateLabel").Text);
            DroidApp.Tap("leftButton");
            Assert.Contains(DateTime.Today.AddDays(-1).ToShortDateString(), DroidApp.Find<TextView>("dateLabel").Text);
            Assert.Equal("01:30  1 trials (1)", DroidApp.Find<TextView>("item_messageTextView").Text);

            DroidApp.Tap("Sitting at table");
            var graph = DroidApp.Find<ImageView>("target_graph");
            // The graph is downloaded on a thread.
            Bitmap Picture(Bitmap before = null)
            {
                Until(() => (graph.Drawable as BitmapDrawable)?.Bitmap is var b && b != null && b != before, 5000);
                return ((BitmapDrawable)graph.Drawable).Bitmap;
            }
            var picture = Picture();
            Assert.Equal(450 * picture.Width / 850, picture.Height); // 850x450 times the resolution multiplier
            DroidApp.Tap("MAX");
            Picture(picture);
            DroidApp.Tap("graph_button");
            DroidApp.Tap("Average Duration");
            var request = new System.Text.RegularExpressions.Regex($"GET /Charting/TargetChart\\?targetId={sitting.TargetId}&.*&graphMode=AverageDuration&.*&chartRange=MAX&");
            Until(() => ServerLog.Any(request.IsMatch), 5000);
            Assert.Contains(AppFixture.ServerLog, request.IsMatch);

            SecureStorage.SetAsync(Shared.ApiKeys.ServerAddress, "http://127.0.0.1:1").Wait(); // nothing answers there
            try
            {
                DroidApp.Tap("1Y");
                const string error = "Unable to fetch the desired graph.  Please check your internet connection.";
                Until(() => DroidApp.Texts.Contains(error), 5000);
                Assert.Contains(error, DroidApp.Texts);
            }
            finally { SecureStorage.SetAsync(Shared.ApiKeys.ServerAddress, AppFixture.Server).Wait(); }
        }
    }
}
