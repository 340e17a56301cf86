/*
 * Runs teaching sessions end to end on the Android target activities. Each test saves a teacher,
 * five prompt codes, a student and targets, and starts an "All Targets" session through
 * TeachingService. It then opens TargetPhoneActivity or TargetTabletActivity and taps views by id
 * or text through DroidApp. Assertions read records back through AppSingleton.Repository, and many
 * finish with Synced: it uploads the command log, then fetches the server's SyncCommands to get
 * the types of commands about this test's student and targets. The constructor starts the app on a
 * phone and bootstraps TeachingService with this test's store; Dispose undoes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using Android.Widget;
using Autofac;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.ViewModels.SessionSettings;
using Xamarin.Essentials;
using Xunit;
using static QuadeVio.Catalyst.Tests.AppFixture;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// A teaching session: the target screens of the Android app in TargetPhoneActivity or
    /// TargetTabletActivity, driven by tapping their views, with the real TeachingService, command bus and stores;
    /// each job reads its record back from the store.
    /// </summary>
    [Collection("app")]
    public class TeachingSessionTests : IDisposable
    {
        // The seed's organization and teacher1 (stubs/Server/seed.json), so the records can go up to the server stand-in.
        static readonly Guid Org = Guid.Parse("a1000000-0000-4000-8000-000000000001"), Teacher = Guid.Parse("b1000000-0000-4000-8000-000000000001");
        /// <summary>
        /// Independent, verbal and physical prompts are kept as fields because conditional
        /// discrimination lists them and an assertion compares against Verbal. The gestural and
        /// model ids are only written inline in StartSession.
        /// </summary>
        static readonly Guid Independent = Guid.Parse("e1000000-0000-4000-8000-000000000001"), Verbal = Guid.Parse("e1000000-0000-4000-8000-000000000003"),
            Physical = Guid.Parse("e1000000-0000-4000-8000-000000000005");

        /// <summary>
        /// A new student per test, so records and synced commands can be matched to this test
        /// alone.
        /// </summary>
        readonly Guid student = Guid.NewGuid();
        // The test's student and targets: the commands about them are the ones looked for on the server.
        readonly List<Guid> ids = new List<Guid>();
        /// <summary>
        /// The unit of work handed to TeachingService and used by Synced to drop other
        /// organizations' command rows.
        /// </summary>
        readonly UnitOfWork store = new UnitOfWork();

        public TeachingSessionTests(AppFixture app)
        {
            // The app starts in the phone idiom; tests that need a tablet switch after this.
            DroidApp.Start();
            DroidApp.Phone();
            // TeachingService is a process-wide singleton, so it is bootstrapped again for each
            // test with this test's store.
            TeachingService.Instance.Bootstrap(store, DependencySingleton.Instance.Container.Resolve<IProgramService>());
        }

        public void Dispose()
        {
            // Closes the activities first, then resets the service, then puts the phone idiom back
            // for tests that switched to tablet.
            DroidApp.Close();
            TeachingService.Instance.Cleanup();
            DroidApp.Phone();
        }

        /// <summary>teacher1, the organization's prompt codes and a student with these targets, then a session of them
        /// started as the student list starts one ("All Targets").</summary>
        void StartSession(TargetSelectionMode mode, params Target[] targets)
        {
            // The five prompts have sort orders 0 to 4 and abbreviations I, G, V, M, P; only
            // "Independent" counts as independent, so every other button scores a prompted trial.
            // CorrectionTrials = 1 gives the one repeat after a prompted trial.
            Save(new User { PortalUserId = Teacher, OrganizationId = Org, Active = true, FirstName = "Ann", LastName = "Lee", IPadPin = "1234" },
                Prompt(Independent, "Independent", "I", 0, independent: true), Prompt(Guid.Parse("e1000000-0000-4000-8000-000000000002"), "Gestural", "G", 1),
                Prompt(Verbal, "Verbal", "V", 2), Prompt(Guid.Parse("e1000000-0000-4000-8000-000000000004"), "Model", "M", 3), Prompt(Physical, "Physical", "P", 4),
                new Student { StudentCaseId = student, OrganizationId = Org, FirstName = "Sam", LastName = "Roe", Active = true, TimeZone = "America/New_York", CorrectionTrials = 1,
                    SelectionMode = (int)mode, MomentumType = (int)MomentumType.Suggested, BaselineTrialsRequired = 3, BaselineTrialsPerDay = 1,
                    PartialIntervalInSeconds = 60, PartialIntervalRecordSeconds = 10, IsUsingTeachingSessions = true });
            // Every target is tied to this student, saved, and recorded in ids so that Synced
            // recognizes commands about it.
            foreach (var t in targets) { t.StudentCaseId = student; Save(t); ids.Add(t.TargetId); }
            var ts = TeachingService.Instance;
            // Steps in order: organization, then the student (so the programs below are this
            // student's), then the group id, then every program of an All Targets session, then
            // the start.
            ts.OrganizationId = Org;
            ts.UpdateStudent(Teacher, student);
            ts.CurrentSessionGroupId = "Teaching";
            ts.SetSelectedPrograms(ts.GetPrograms(SessionKind.AllTargets), "Teaching");
            ts.StartTeachingSession("Teaching", SessionKind.AllTargets);
        }

        /// <summary>
        /// Every target kind flag is on, so each prompt applies to accuracy, toileting, task
        /// analysis, baseline and maintenance targets alike.
        /// </summary>
        static PromptCode Prompt(Guid id, string label, string abbreviation, int order, bool independent = false) => new PromptCode
        {
            PromptCodeId = id, OrganizationId = Org, Label = label, Abbreviation = abbreviation, SortOrder = order, Position = order, Independent = independent,
            DTT = true, Toileting = true, TaskAnalysis = true, Baseline = true, Maintenance = true
        };

        /// <summary>
        /// The program defaults to the name plus " program", for example "Blue program", the text
        /// the undo and instructions screens show. Targets start in acquisition with 10 desired
        /// trials and empty notes.
        /// </summary>
        static Target NewTarget(TargetKind kind, string name, string program = null) => new Target
        {
            TargetId = Guid.NewGuid(), TargetKind = (int)kind, Name = name, ProgramName = program ?? name + " program", SD = "Do " + name,
            Status = (int)TargetStatus.Acquisition, DesiredTrials = 10, HTMLNotes = ""
        };

        /// <summary>Syncs as the app does (the command log's upload, signed in as teacher1) and returns the types of the
        /// commands about this test's student and targets that the server stand-in now holds.</summary>
        IList<string> Synced()
        {
            // The token is kept for the request to SyncCommands below.
            var token = ServerSignIn.SignIn(DependencySingleton.Instance.Container.Resolve<IAuthTokenService>(), "demo.teacher1", Teacher);
            // Rows other tests queued for organizations the server stand-in does not know would hold up the queue.
            foreach (var row in CommandLogService.Instance.GetAllCommandLogs().Where(r => r.OrganizationId != Org)) store.CommandLogRepository.RemoveCommandLog(row);
            // Case-insensitive match of any of this test's target ids, or the student id, anywhere
            // in a command's text.
            bool Mine(string text) => ids.Append(student).Any(id => text.Contains(id.ToString(), StringComparison.OrdinalIgnoreCase));
            // The network is on only while uploading; finally turns it off even if an upload
            // throws.
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            try
            {
                // Up to 100 upload rounds 100 ms apart, about ten seconds, stopping early once no
                // queued row mentions this test's ids. Rows still queued after that are not waited
                // for, so the count below covers only what arrived.
                for (var i = 0; i < 100 && CommandLogService.Instance.GetAllCommandLogs().Any(r => Mine(r.CommandText)); i++)
                {
                    CommandLogService.Instance.StartUpload();
                    Thread.Sleep(100);
                }
            }
            finally { Connectivity.NetworkAccess = NetworkAccess.None; }
            // The server is queried directly with the bearer token from the sign-in; .Result
            // blocks until the response is read.
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var received = JsonDocument.Parse(http.GetStringAsync(GlobalSetting.Instance.ApiEndPointUrl + "/v2/SyncCommands").Result).RootElement;
            // The server's answer is filtered with Mine again, so commands from other tests are
            // not counted.
            return received.EnumerateArray().Where(c => Mine(c.GetProperty("CommandText").GetString())).Select(c => c.GetProperty("CommandType").GetString()).ToList();
        }

        /// <summary>
        /// The text of the target label, or null when the screen has none.
        /// </summary>
        string Shown => DroidApp.Find<TextView>("targetValue")?.Text;

        /// <summary>Each prompt button scores a trial of the target shown with its prompt code; the next target follows the
        /// session's order, a prompted trial repeating the target once (one correction trial). GSA targets share the screen.</summary>
        [Fact]
        public void AccuracyScoresATrialWithEachButtonAndShowsTheTargetsInOrder()
        {
            // Ordered selection shows Blue, Green, Red in turn. Green is a GSA accuracy target,
            // scored on the same screen as the DTT ones.
            var blue = NewTarget(TargetKind.DTT, "Blue");
            var green = NewTarget(TargetKind.AccuracyGSA, "Green");
            var red = NewTarget(TargetKind.DTT, "Red");
            StartSession(TargetSelectionMode.Ordered, blue, green, red);
            DroidApp.Open<TargetPhoneActivity>();

            var seen = new List<string>();
            // Trace: Blue I, independent, goes to Green. Green G is prompted, so Green repeats.
            // Green M is still prompted, but the one correction trial is used, so Red follows. Red
            // P repeats Red, and Red V wraps back to Blue.
            foreach (var button in new[] { "I", "G", "M", "P", "V" })
            {
                // The shown label is read before the tap, because the tap moves on to the next
                // target.
                seen.Add(Shown);
                DroidApp.Tap(button);
                // The trial belongs to the target shown before the tap, found by name among the
                // three.
                var scored = new[] { blue, green, red }.Single(t => t.Name == seen.Last());
                Assert.Contains(AppSingleton.Repository.GetPastAccuracyData(scored.TargetId), d => d.PromptCodeAbbrev == button);
            }
            Assert.Equal(new[] { "Blue", "Green", "Green", "Red", "Red" }, seen);
            Assert.Equal("Blue", Shown);
            // Green got two trials, the first and its correction.
            Assert.Equal(2, AppSingleton.Repository.Get<Target>(green.TargetId).TrialCount);
            // One RecordAccuracy command for each of the five taps.
            Assert.Equal(5, Synced().Count(x => x == "RecordAccuracy"));
        }

        /// <summary>On a tablet the buttons carry the prompts' full labels.</summary>
        [Fact]
        public void AccuracyOnATabletScoresWithTheFullPromptLabels()
        {
            // Switched to tablet before the session starts and the tablet activity opens.
            DroidApp.Tablet();
            var blue = NewTarget(TargetKind.DTT, "Blue");
            StartSession(TargetSelectionMode.Ordered, blue);
            DroidApp.Open<TargetTabletActivity>();
            // On a tablet the button is found by the prompt's label, yet the record stores its
            // abbreviation.
            DroidApp.Tap("Physical");
            Assert.Equal("P", Assert.Single(AppSingleton.Repository.GetPastAccuracyData(blue.TargetId)).PromptCodeAbbrev);
        }

        /// <summary>Random and weighted selection never repeat the target just taught while another is open.</summary>
        [Theory]
        [InlineData(TargetSelectionMode.Random)]
        [InlineData(TargetSelectionMode.WeightedLeastFrequent)]
        public void RandomAndWeightedSelectionShowAnotherTargetAfterAnIndependentTrial(TargetSelectionMode mode)
        {
            // With two targets, a new target after each independent trial means the screen
            // alternates.
            StartSession(mode, NewTarget(TargetKind.DTT, "Blue"), NewTarget(TargetKind.DTT, "Red"));
            DroidApp.Open<TargetPhoneActivity>();
            // Four taps, so both targets are taught twice and each change is checked.
            for (var i = 0; i < 4; i++)
            {
                var before = Shown;
                DroidApp.Tap("I");
                Assert.NotEqual(before, Shown);
            }
        }

        /// <summary>Start shows Stop and Clear; Clear starts over; Stop shows Save, which records the time and moves on.</summary>
        [Fact]
        public void DurationStartsStopsClearsAndSaves()
        {
            var sitting = NewTarget(TargetKind.Duration, "Sitting");
            // 300 seconds, which the label shows as "05:00" before the timer starts.
            sitting.DurationInSeconds = 300;
            StartSession(TargetSelectionMode.Ordered, sitting);
            DroidApp.Open<TargetPhoneActivity>();
            Assert.Equal("05:00", DroidApp.Find<TextView>("Time_Label").Text);

            // While running, Start gives way to Stop and Cancel; Cancel brings back Start and no
            // Save.
            DroidApp.Tap("Start_Button");
            Assert.Null(DroidApp.Find("Start_Button"));
            DroidApp.Tap("Cancel_Button");
            Assert.NotNull(DroidApp.Find("Start_Button"));
            Assert.Null(DroidApp.Find("Save_Button"));

            DroidApp.Tap("Start_Button");
            // A little over one second, so the recorded duration is at least 1; the range up to 3
            // allows for rounding and slow taps.
            Thread.Sleep(1100);
            DroidApp.Tap("Stop_Button");
            DroidApp.Tap("Save_Button");

            var saved = Assert.Single(AppSingleton.Repository.GetPastDurationData(sitting.TargetId));
            Assert.InRange(saved.DurationInSeconds, 1, 3);
            // After the save the screen is ready for the next timing.
            Assert.NotNull(DroidApp.Find("Start_Button"));
            Assert.Contains("RecordDuration", Synced());
        }

        /// <summary>The count goes up and down only while the timer runs; Save records count and time, Cancel clears both.</summary>
        [Fact]
        public void RateCountsWhileTimedThenSavesOrCancels()
        {
            var words = NewTarget(TargetKind.Rate, "Words");
            words.DurationInSeconds = 60;
            StartSession(TargetSelectionMode.Ordered, words);
            DroidApp.Open<TargetPhoneActivity>();
            // The count buttons appear only while the timer runs.
            Assert.Null(DroidApp.Find("btnIncrease"));

            DroidApp.Tap("startButton");
            DroidApp.Tap("btnIncrease");
            // Cancel clears the one count taken and shows Start again.
            DroidApp.Tap("cancelButton");
            Assert.Equal("0", DroidApp.Find<TextView>("currentCount").Text);
            Assert.NotNull(DroidApp.Find("startButton"));

            DroidApp.Tap("startButton");
            DroidApp.Tap("btnIncrease");
            DroidApp.Tap("btnIncrease");
            DroidApp.Tap("btnIncrease");
            DroidApp.Tap("btnDecrease");
            // Three ups and one down leave 2.
            Assert.Equal("2", DroidApp.Find<TextView>("currentCount").Text);
            DroidApp.Tap("stopButton");
            // Stop hides the count buttons, so the count cannot change before the save.
            Assert.Null(DroidApp.Find("btnIncrease"));
            DroidApp.Tap("saveButton");

            var saved = Assert.Single(AppSingleton.Repository.GetPastFluencyData(words.TargetId));
            Assert.Equal(2, saved.Count);
            Assert.Contains("RecordTargetFluency", Synced());
        }

        /// <summary>Save shows only once a number is picked; closing the picker without one leaves "Choose".</summary>
        [Fact]
        public void QuantitySavesOnlyAfterANumberIsPicked()
        {
            var cups = NewTarget(TargetKind.Quantity, "Cups");
            // The picker offers numbers up to 20, which includes 7 and 3.
            cups.MaxThreshold = 20;
            StartSession(TargetSelectionMode.Ordered, cups);
            DroidApp.Open<TargetPhoneActivity>();
            Assert.Null(DroidApp.Find("saveButton"));

            DroidApp.Tap("chooseBtn");
            // Closing without a pick leaves the button text "Choose" and no Save.
            DroidApp.Tap("closeBtn");
            Assert.Equal("Choose", DroidApp.Find<Button>("chooseBtn").Text);
            Assert.Null(DroidApp.Find("saveButton"));

            DroidApp.Tap("chooseBtn");
            // The picker's number button is found by its text; the label above it shows the pick
            // before closing.
            DroidApp.Tap("7");
            Assert.Equal("7", DroidApp.Find<TextView>("numberLabel").Text);
            DroidApp.Tap("closeBtn");
            Assert.Equal("7", DroidApp.Find<Button>("chooseBtn").Text);
            DroidApp.Tap("saveButton");

            Assert.Equal(7, Assert.Single(AppSingleton.Repository.GetPastQuantityData(cups.TargetId)).Quantity);
            Assert.Contains("RecordQuantity", Synced());
        }

        /// <summary>
        /// Steps numbered 1 up in the order given, all enabled. One desired trial is the default,
        /// which a test may raise.
        /// </summary>
        Target TaskWithSteps(params string[] steps)
        {
            var task = NewTarget(TargetKind.TaskAnalysis, "Hand washing");
            task.DesiredTrials = 1;
            var order = 0;
            foreach (var step in steps)
                Save(new Step { StepId = Guid.NewGuid(), TargetId = task.TargetId, DisplayOrder = ++order, Name = step, SD = step, Enabled = true });
            return task;
        }

        /// <summary>+ and − score each step and keep the trial in progress (it comes back when the target is shown
        /// again, and a step scored again keeps its score when the list draws its rows anew); Save records the steps and
        /// drops the in-progress trial.</summary>
        [Fact]
        public void TaskAnalysisScoresStepsKeepsTheTrialInProgressAndSavesIt()
        {
            var task = TaskWithSteps("Tap on", "Soap", "Rinse");
            var other = NewTarget(TargetKind.DTT, "Zebra");
            StartSession(TargetSelectionMode.Ordered, task, other);
            DroidApp.Open<TargetPhoneActivity>();

            // One row per step, in display order.
            var rows = DroidApp.Rows("data_list");
            DroidApp.Tap(rows[0], "btnPlus");
            DroidApp.Tap(rows[1], "btnPlus");
            // Scoring a step keeps the unfinished trial in temporary storage before any save.
            Assert.NotNull(AppSingleton.Repository.GetTemporaryStorage(task.TargetId));

            // Showing another target and then this one again reloads the screen, so the rows are
            // fetched anew.
            TeachingService.Instance.ManuallyDisplayTarget(new[] { other });
            TeachingService.Instance.ManuallyDisplayTarget(new[] { task });
            rows = DroidApp.Rows("data_list");
            // The first plus button found, from the first row, still shows its "on" drawable, so
            // the kept trial came back.
            Assert.Equal(Resource.Drawable.bt_step_toggle_on_plus_material, DroidApp.Find<Button>("btnPlus").Background.ResourceId);
            // The second step, scored + before, is now scored −.
            DroidApp.Tap(rows[1], "btnMinus");
            // The list asks for every row's view again with none to reuse, as after a data refresh.
            ((BaseAdapter)DroidApp.Find<ListView>("data_list").Adapter).NotifyDataSetChanged();
            rows = DroidApp.Rows("data_list");
            // The redrawn second row shows the − score, not a stale or empty one.
            Assert.Equal(Resource.Drawable.bt_step_toggle_on_minus_material, rows[1].FindViewById<Button>(Resource.Id.btnMinus).Background.ResourceId);
            DroidApp.Tap(rows[2], "btnPlus");
            DroidApp.Tap("btnSaveTA");

            var steps = AppSingleton.Repository.GetPastTAData(task.TargetId);
            // Final scores: step 1 +, step 2 changed to −, step 3 +.
            Assert.Equal(new[] { ("Tap on", true), ("Soap", false), ("Rinse", true) }, steps.OrderBy(x => x.DisplayOrder).Select(x => (x.Name, x.Correct)));
            Assert.Null(AppSingleton.Repository.GetTemporaryStorage(task.TargetId));
            // Exactly one RecordTAData, for the single saved trial.
            Assert.Equal(new[] { "RecordTAData" }, Synced().Where(x => x == "RecordTAData"));
        }

        /// <summary>With prompts scored, + offers the independent prompts and − the others, in a menu.</summary>
        [Fact]
        public void TaskAnalysisStepsTakeAPromptWhenTheStudentScoresPrompts()
        {
            var task = TaskWithSteps("Tap on", "Soap", "Rinse", "Dry");
            StartSession(TargetSelectionMode.Ordered, task);
            // The flag is set after the session started, so RefreshStudent makes TeachingService
            // read the student again before the screen opens.
            var student = AppSingleton.Repository.Get<Student>(this.student);
            student.ScoreTaskAnalysisAsPrompt = true;
            Save(student);
            TeachingService.Instance.RefreshStudent();
            DroidApp.Open<TargetPhoneActivity>();

            var rows = DroidApp.Rows("data_list");
            DroidApp.Tap(rows[0], "btnPlus"); // one independent prompt: taken at once
            // − offers the four non-independent prompts; the menu's texts come first in Texts and
            // are sorted before comparing.
            DroidApp.Tap(rows[1], "btnMinus");
            Assert.Equal(new[] { "Gestural", "Model", "Physical", "Verbal" }, DroidApp.Texts.Take(4).OrderBy(x => x));
            DroidApp.Tap("Verbal");
            // A menu closed without a choice keeps the step as shown, without a prompt; a step tapped off again is not kept.
            DroidApp.Tap(rows[2], "btnMinus");
            Android.App.Dialog.Showing.Last().Dismiss();
            DroidApp.Tap(rows[3], "btnPlus");
            DroidApp.Tap(rows[3], "btnPlus");
            DroidApp.Tap("btnSaveTA");

            var steps = AppSingleton.Repository.GetPastTAData(task.TargetId).OrderBy(x => x.DisplayOrder).ToList();
            // Three records only: "Tap on" with I, "Soap" with V, "Rinse" with no prompt; "Dry",
            // tapped on and off, is absent.
            Assert.Equal(new[] { "I", "V", null }, steps.Select(x => x.Abbreviation));
        }

        /// <summary>Record and Stop run the recorder (the stand-in's); each slider tap steps its rating N/A, 0, 0.5, 1;
        /// Save records the ratings with the recording.</summary>
        [Fact]
        public void EchoicRecordsAndRatesTheResponse()
        {
            var moo = NewTarget(TargetKind.Echoic, "Moo");
            StartSession(TargetSelectionMode.Ordered, moo);
            DroidApp.Open<TargetPhoneActivity>();

            // While recording, Record gives way to Stop; Stop brings it back.
            DroidApp.Tap("btnEchoicRecord");
            Assert.Null(DroidApp.Find("btnEchoicRecord"));
            DroidApp.Tap("btnEchoicStop");
            Assert.NotNull(DroidApp.Find("btnEchoicRecord"));
            // Taps per slider: one gives 0, two give 0.5, three give 1; speed is not tapped and
            // stays N/A.
            DroidApp.Tap("seekBarAnecdotal"); // articulation
            DroidApp.Tap("seekBarTone");
            DroidApp.Tap("seekBarTone");
            DroidApp.Tap("seekBarRythm");
            DroidApp.Tap("seekBarRythm");
            DroidApp.Tap("seekBarRythm");
            DroidApp.Tap("seekBarVolume");
            // Labels in the order articulation, tone, rhythm, speed, volume, matching the taps
            // above.
            Assert.Equal(new[] { "0", "0.5", "1", "N/A", "0" }, new[] { "labAnecdotal", "labTone", "labRythm", "labSpeed", "lblVolume" }.Select(x => DroidApp.Find<TextView>(x).Text));
            DroidApp.Tap("btnEchoicSave");

            var saved = Assert.Single(AppSingleton.Repository.GetPastEchoicData(moo.TargetId));
            // N/A is saved as a null speed, not as zero.
            Assert.Equal((0f, 0.5f, 1f, (float?)null, 0f), (saved.Articulation, saved.Intonation, saved.Rhythm, saved.Speed, saved.Volume));
            Assert.Contains("RecordEchoic", Synced());
        }

        /// <summary>A trip needs a void (the code's own alert otherwise); on-toilet and off-toilet voids exclude
        /// each other; the sit duration comes from the interval picker; a prompt button records the trip.</summary>
        [Fact]
        public void ToiletingButtonsRecordATripWithItsVoidAndSitDuration()
        {
            var toilet = NewTarget(TargetKind.Toileting, "Toilet training");
            StartSession(TargetSelectionMode.Ordered, toilet);
            DroidApp.Open<TargetPhoneActivity>();

            // A prompt without any void type shows the alert and records nothing.
            DroidApp.Tap("I");
            Assert.Contains("Please choose at least one Void Type!", DroidApp.Texts);
            DroidApp.Tap("Ok");
            Assert.Empty(AppSingleton.Repository.GetPastToiletTrips(toilet.TargetId));

            // Choosing an off-toilet void clears the on-toilet one, and the reverse.
            DroidApp.Tap("on_toilet_urinate_btn");
            DroidApp.Tap("off_toilet_bowel_movement_btn");
            Assert.False(DroidApp.Find("on_toilet_urinate_btn").Selected);
            DroidApp.Tap("on_toilet_bowel_movement_btn");
            DroidApp.Tap("on_toilet_urinate_btn");
            Assert.False(DroidApp.Find("off_toilet_bowel_movement_btn").Selected);

            // The picker takes minutes and seconds separately: 2 min and 30 s give 150 seconds.
            DroidApp.Tap("btnSitDuration");
            DroidApp.Tap("2");   // minutes
            DroidApp.Tap("30");  // seconds
            Assert.Equal("2 Min, 30 Sec", DroidApp.Find<TextView>("tvw_selected_time").Text);
            DroidApp.Tap("btn_set_time");
            Assert.Equal("2 Min, 30 Sec", DroidApp.Find<Button>("btnSitDuration").Text);
            // The V button both names the prompt and saves the trip.
            DroidApp.Tap("V");

            var trip = Assert.Single(AppSingleton.Repository.GetPastToiletTrips(toilet.TargetId));
            // Order: bowel movement on, urination on, bowel movement off, urination off, no void,
            // duration, prompt.
            Assert.Equal((true, true, false, false, false, 150, "V"), (trip.BmOn, trip.UriOn, trip.BmOff, trip.UriOff, trip.NoVoid, trip.Duration, trip.Abbreviation));
            Assert.Contains("RecordToiletEvent", Synced());
        }

        /// <summary>+ and − change the day's count (never below zero, the code's own check); zero-out shows only at zero
        /// and records a zero.</summary>
        [Fact]
        public void FrequencyCountsUpAndDownAndZeroesOut()
        {
            var hello = NewTarget(TargetKind.Frequency, "Greetings");
            StartSession(TargetSelectionMode.Ordered, hello);
            DroidApp.Open<TargetPhoneActivity>();

            // − at zero leaves zero, and by the count asserted at the end it sends no command.
            DroidApp.Tap("btn_decrease");
            Assert.Equal("0", DroidApp.Find<TextView>("frequency_count").Text);
            DroidApp.Tap("btn_increase");
            DroidApp.Tap("btn_increase");
            // Zero-out is hidden while the count is above zero.
            Assert.Null(DroidApp.Find("btn_zeroout"));
            DroidApp.Tap("btn_decrease");
            Assert.Equal("1", DroidApp.Find<TextView>("frequency_count").Text);
            // The count is on the target record, not only on the screen.
            Assert.Equal(1, AppSingleton.Repository.Get<Target>(hello.TargetId).FrequencyCount);
            DroidApp.Tap("btn_decrease");
            DroidApp.Tap("btn_zeroout");
            // Zeroing out marks the target for today.
            Assert.True(AppSingleton.Repository.Get<Target>(hello.TargetId).ZeroedOutToday);
            Assert.Equal(5, Synced().Count(x => x == "RecordTargetFrequency")); // +, +, −, −, zero out; the − at zero sent nothing
        }

        /// <summary>Each sub-target's button counts it; the spinner switches the buttons to decrement.</summary>
        [Fact]
        public void GroupedFrequencyCountsEachSubTarget()
        {
            var hit = NewTarget(TargetKind.Frequency, "Hitting");
            var kick = NewTarget(TargetKind.Frequency, "Kicking");
            // Closed sub-targets are not taught alone; they are only counted through the group.
            hit.Status = kick.Status = (int)TargetStatus.Closed; // only in the group
            var group = NewTarget(TargetKind.GroupedFrequency, "Aggression");
            // Sub-targets are listed as comma-separated target ids.
            group.SubTargetIds = hit.TargetId + "," + kick.TargetId;
            StartSession(TargetSelectionMode.Ordered, hit, kick, group);
            DroidApp.Open<TargetPhoneActivity>();

            var rows = DroidApp.Rows("subTargetsList");
            // Row order is not asserted, only the two labels.
            Assert.Equal(new[] { "Hitting", "Kicking" }, rows.Select(r => ((TextView)r.FindViewById(Resource.Id.behaviorLabel)).Text).OrderBy(x => x));
            var kicking = rows.Single(r => ((TextView)r.FindViewById(Resource.Id.behaviorLabel)).Text == "Kicking");
            DroidApp.Tap(kicking, "incrementFrequencyButton");
            DroidApp.Tap(kicking, "incrementFrequencyButton");
            Assert.Equal("2", ((TextView)kicking.FindViewById(Resource.Id.frequencyCountLabel)).Text);
            // Picks "Decrement" in the spinner, so each sub-target's button counts down instead.
            DroidApp.Tap("Decrement");
            // The row is looked up again after the switch instead of reusing the old view.
            kicking = DroidApp.Rows("subTargetsList").Single(r => ((TextView)r.FindViewById(Resource.Id.behaviorLabel)).Text == "Kicking");
            DroidApp.Tap(kicking, "incrementFrequencyButton");

            // Kicking: 2 − 1 = 1; hitting was never tapped.
            Assert.Equal((0, 1), (AppSingleton.Repository.Get<Target>(hit.TargetId).FrequencyCount, AppSingleton.Repository.Get<Target>(kick.TargetId).FrequencyCount));
            // Three commands: two increments and one decrement.
            Assert.Equal(3, Synced().Count(x => x == "RecordTargetFrequency"));
        }

        (IntervalSchedule schedule, Target play, Target turns) IntervalWorld()
        {
            // A 60-second interval with a 10-second recording window, shared by both targets
            // returned.
            var schedule = new IntervalSchedule { IntervalScheduleId = Guid.NewGuid(), StudentCaseId = student, OrganizationId = Org, Name = "Every minute",
                IntervalInSeconds = 60, RecordDurationInSeconds = 10, DateLastUpdated = DateTime.UtcNow };
            Save(schedule);
            var play = NewTarget(TargetKind.Interval, "Peer play");
            var turns = NewTarget(TargetKind.Interval, "Turn taking");
            play.IntervalScheduleId = turns.IntervalScheduleId = schedule.IntervalScheduleId;
            StartSession(TargetSelectionMode.Ordered, play, turns);
            return (schedule, play, turns);
        }

        /// <summary>
        /// A parameterized raw query, since the repository is not asked for this kind's past data
        /// elsewhere here.
        /// </summary>
        IList<TargetIntervalData> IntervalData(Guid target) =>
            AppSingleton.Repository.Session.Query<TargetIntervalData>("select * from TargetIntervalData where TargetId = ?", false, target);

        /// <summary>The schedule opens from the target list; Start runs it, a tap on a target's row marks it for the
        /// interval, Stop offers Save, and Save records every interval of every target.</summary>
        [Fact]
        public void IntervalScheduleStartsTogglesStopsAndSaves()
        {
            var (schedule, play, turns) = IntervalWorld();
            DroidApp.Open<TargetPhoneActivity>();
            DroidApp.Tap("Interval Schedules");
            DroidApp.Tap("Every minute");
            Assert.Equal("Every minute", DroidApp.Find<TextView>("Title").Text);
            Assert.Null(DroidApp.Find("SaveButton"));

            // Start shows Stop; a tap on "Turn taking" marks only that target for the running
            // interval.
            DroidApp.Tap("StartButton");
            Assert.NotNull(DroidApp.Find("StopButton"));
            DroidApp.Tap("Turn taking");
            Assert.True(PartialInterval.GetSession(schedule.IntervalScheduleId).Selected(turns.TargetId));
            DroidApp.Tap("StopButton");
            DroidApp.Tap("SaveButton");

            // Saving completes after the tap returns, so the test polls until data exists and
            // Start is shown again.
            Until(() => IntervalData(play.TargetId).Any() && DroidApp.Find("StartButton") != null);
            // One interval per target: unmarked "Peer play" is saved as not exhibited, marked
            // "Turn taking" as exhibited.
            Assert.Equal(new[] { false }, IntervalData(play.TargetId).Select(x => x.HasExhibited));
            Assert.Equal(new[] { true }, IntervalData(turns.TargetId).Select(x => x.HasExhibited));
            // One ScoreInterval per target.
            Assert.Equal(2, Synced().Count(x => x == "ScoreInterval"));
        }

        /// <summary>Cancel asks first; "Cancel &amp; Delete" drops the running session and its marks.</summary>
        [Fact]
        public void IntervalScheduleCancelDropsTheSession()
        {
            var (schedule, play, _) = IntervalWorld();
            DroidApp.Open<TargetPhoneActivity>();
            DroidApp.Tap("Interval Schedules");
            DroidApp.Tap("Every minute");
            DroidApp.Tap("StartButton");
            DroidApp.Tap("Peer play");
            // Cancel first asks for confirmation; only "Cancel & Delete" drops the session.
            DroidApp.Tap("CancelButton");
            Assert.Contains("Canceling will delete all data from this Partial Interval Session", DroidApp.Texts);
            DroidApp.Tap("Cancel & Delete");

            // No session is left for the schedule, no data was saved, and Start is back.
            Assert.Null(PartialInterval.GetSession(schedule.IntervalScheduleId));
            Assert.NotNull(DroidApp.Find("StartButton"));
            Assert.Empty(IntervalData(play.TargetId));
        }

        /// <summary>An interval target's own screen: while its schedule runs it shows the interval and a check that marks
        /// the target for the current interval; without a schedule it says so.</summary>
        [Fact]
        public void IntervalTargetMarksItselfWhileItsScheduleRuns()
        {
            var (schedule, play, turns) = IntervalWorld();
            // Belongs to the student but is not in the session and has no schedule.
            var lone = NewTarget(TargetKind.Interval, "Waiting");
            lone.StudentCaseId = student;
            Save(lone);
            // Started directly, not through the schedule screen, so the target screen finds it
            // already running.
            PartialInterval.Start(schedule.IntervalScheduleId, schedule.IntervalInSeconds, schedule.RecordDurationInSeconds);
            TeachingService.Instance.ManuallyDisplayTarget(new[] { play });
            DroidApp.Open<TargetPhoneActivity>();

            // Polled, as the check appears only once the screen sees the running session.
            Until(() => DroidApp.Find("btnCheck") != null);
            // The first interval, shown with two digits.
            Assert.Equal("01", DroidApp.Find<TextView>("interval_number").Text);
            DroidApp.Tap("btnCheck");
            Assert.True(PartialInterval.GetSession(schedule.IntervalScheduleId).Selected(play.TargetId));

            TeachingService.Instance.ManuallyDisplayTarget(new[] { lone });
            Until(() => DroidApp.Find("interval_error") != null);
            Assert.StartsWith("This target does not have an Interval Schedule.", DroidApp.Find<TextView>("interval_error").Text);
            // Cancelled so the running session does not reach later tests.
            PartialInterval.Cancel(schedule);
        }

        Target ConditionalDiscrimination(bool withPrompts = true)
        {
            var cup = NewTarget(TargetKind.DTT, "Cup");
            var ball = NewTarget(TargetKind.DTT, "Ball");
            var shoe = NewTarget(TargetKind.DTT, "Shoe");
            // The three sub-targets are closed and saved here, not through StartSession, so their
            // ids are added to ids here for Synced.
            foreach (var t in new[] { cup, ball, shoe }) { t.Status = (int)TargetStatus.Closed; t.StudentCaseId = student; Save(t); ids.Add(t.TargetId); }
            var matching = NewTarget(TargetKind.ConditionalDiscrimination, "Matching objects");
            matching.SubTargetIds = string.Join(",", cup.TargetId, ball.TargetId, shoe.TargetId);
            // Without these prompts the tablet screen shows its notice instead of trials.
            if (withPrompts) matching.PromptCodes = string.Join(",", Independent, Verbal, Physical);
            return matching;
        }

        /// <summary>Tablet: tapping a stimulus offers Score Trial; the prompt comes from the chooser list; each scored trial
        /// is kept in progress, and "Abort and Save" records the trials scored.</summary>
        [Fact]
        public void ConditionalDiscriminationScoresTrialsOnATablet()
        {
            DroidApp.Tablet();
            var matching = ConditionalDiscrimination();
            StartSession(TargetSelectionMode.Ordered, matching);
            DroidApp.Open<TargetTabletActivity>();

            // Trial 1 is a probe.
            Assert.StartsWith("Probe: 1/", DroidApp.Find<TextView>("trialCountLabel").Text);
            // The chooser starts on the independent prompt, and Score Trial stays hidden until a
            // stimulus is tapped.
            Assert.Equal("Independent", DroidApp.Find<Button>("chooserButton").Text);
            Assert.Null(DroidApp.Find("scoreTrialButton"));
            // The first button whose text ends in ": True" is tapped as the selection.
            var sample = DroidApp.Views.OfType<Button>().First(b => b.Text.EndsWith(": True"));
            sample.PerformClick();
            DroidApp.Tap("chooserButton");
            DroidApp.Tap("Verbal");
            Assert.Equal("Verbal", DroidApp.Find<Button>("chooserButton").Text);
            DroidApp.Tap("scoreTrialButton");
            // The scored trial is kept in temporary storage, and the count moves to trial 2.
            Assert.NotNull(AppSingleton.Repository.GetTemporaryStorage(matching.TargetId));
            Assert.StartsWith("Probe: 2/", DroidApp.Find<TextView>("trialCountLabel").Text);
            // Saving here, after one trial, records only that trial.
            DroidApp.Tap("saveTrialButton");

            var trial = Assert.Single(AppSingleton.Repository.Session.Query<TargetConditionalDiscriminationData>(
                "select * from TargetConditionalDiscriminationData where ParentTargetId = ?", false, matching.TargetId));
            // The selected position equals the sample's, so the tapped stimulus was the matching
            // one.
            Assert.Equal((Verbal, true, trial.SampleStimulusPosition), (trial.PromptCodeId, trial.IsProbe, trial.SelectedStimulusPosition));
            // The in-progress trial is dropped once saved.
            Assert.Null(AppSingleton.Repository.GetTemporaryStorage(matching.TargetId));
            Assert.Contains("RecordConditionalDiscriminationData", Synced());
        }

        /// <summary>Without a prompt schedule the code says one must be attached.</summary>
        [Fact]
        public void ConditionalDiscriminationNeedsPromptCodes()
        {
            DroidApp.Tablet();
            StartSession(TargetSelectionMode.Ordered, ConditionalDiscrimination(withPrompts: false));
            DroidApp.Open<TargetTabletActivity>();
            // The message is found among the visible texts.
            Assert.Contains("A prompt schedule must be attached to use conditional discrimination", DroidApp.Texts);
        }

        /// <summary>A phone shows the placeholder and its notice instead.</summary>
        [Fact]
        public void ConditionalDiscriminationOnAPhoneShowsItsNotice()
        {
            StartSession(TargetSelectionMode.Ordered, ConditionalDiscrimination());
            DroidApp.Open<TargetPhoneActivity>();
            Assert.Contains("Conditional discrimination is not availble on phones", DroidApp.Texts);
            // No trial counter, so the trial screen was not built.
            Assert.Null(DroidApp.Find("trialCountLabel"));
        }

        /// <summary>Leaving the target keeps the text as a draft, which comes back; Save records the note and drops the
        /// draft; an empty note is not saved.</summary>
        [Fact]
        public void AnecdotalKeepsADraftAndRecordsTheNote()
        {
            var note = NewTarget(TargetKind.Anecdotal, "Peer play");
            var other = NewTarget(TargetKind.DTT, "Zebra");
            StartSession(TargetSelectionMode.Ordered, note, other);
            DroidApp.Open<TargetPhoneActivity>();

            // Save with an empty note records nothing.
            DroidApp.Tap("saveButton");
            Assert.Empty(AppSingleton.Repository.GetPastAnecdotalData(note.TargetId));
            DroidApp.Type("noteText", "Shared the blocks");
            TeachingService.Instance.ManuallyDisplayTarget(new[] { other });
            // Leaving the target saves the typed text as a draft in temporary storage.
            Assert.Equal("Shared the blocks", AppSingleton.Repository.GetTemporaryStorage(note.TargetId).RetrieveData<string>());
            TeachingService.Instance.ManuallyDisplayTarget(new[] { note });
            // Returning restores the draft into the text box.
            Assert.Equal("Shared the blocks", DroidApp.Find<EditText>("noteText").Text);
            DroidApp.Type("noteText", "Shared the blocks with Ben");
            DroidApp.Tap("saveButton");

            Assert.Equal("Shared the blocks with Ben", Assert.Single(AppSingleton.Repository.GetPastAnecdotalData(note.TargetId)).Text);
            // The draft is dropped once the note is saved.
            Assert.Null(AppSingleton.Repository.GetTemporaryStorage(note.TargetId));
            Assert.Contains("RecordAnecdote", Synced());
        }

        /// <summary>With momentum probes of the "miscellaneous" kind, an independent trial brings up the momentum targets
        /// together; each takes a prompt from its menu and Save records them all, then the session moves on.</summary>
        [Fact]
        public void MultipleMomentumScoresEachTargetThenMovesOn()
        {
            var level = Guid.NewGuid();
            var red = NewTarget(TargetKind.DTT, "Red");
            var clap = NewTarget(TargetKind.DTT, "Clap");
            var wave = NewTarget(TargetKind.DTT, "Wave");
            // Both targets sit in maintenance at the level the student will pull from.
            foreach (var t in new[] { clap, wave }) { t.Status = (int)TargetStatus.Maintenance; t.MaintainenceLevelId = level; }
            StartSession(TargetSelectionMode.Ordered, red, clap, wave);
            var student = AppSingleton.Repository.Get<Student>(this.student);
            (student.MomentumProbes, student.MomentumType, student.MaintenanceLevelToPullFrom) = (2, (int)MomentumType.Miscellaneous, level);
            Save(student);
            // The student changed after the session started, so the student is reloaded and the
            // session started again.
            TeachingService.Instance.UpdateStudent(Teacher, this.student);
            TeachingService.Instance.StartTeachingSession("Teaching", SessionKind.AllTargets);
            DroidApp.Open<TargetPhoneActivity>();

            // An independent trial on Red brings up the two momentum targets in a list, with the
            // next button reading "Save".
            DroidApp.Tap("I");
            var rows = DroidApp.Rows("multiple_momentum_list");
            Assert.Equal(new[] { "Clap", "Wave" }, rows.Select(r => ((TextView)r.FindViewById(Resource.Id.behaviorLabel)).Text).OrderBy(x => x));
            Assert.Equal("Save", DroidApp.Find<Button>("nextButton").Text);
            var clapRow = rows.Single(r => ((TextView)r.FindViewById(Resource.Id.behaviorLabel)).Text == "Clap");
            // Each row's prompt button opens a menu; the choice shows on the button.
            DroidApp.Tap(clapRow, "promptButton");
            DroidApp.Tap("I");
            Assert.Equal("I", ((Button)clapRow.FindViewById(Resource.Id.promptButton)).Text);
            var waveRow = rows.Single(r => r != clapRow);
            DroidApp.Tap(waveRow, "promptButton");
            DroidApp.Tap("P");
            DroidApp.Tap("nextButton");

            // Each momentum target got one trial with its chosen prompt.
            Assert.Equal("I", Assert.Single(AppSingleton.Repository.GetPastAccuracyData(clap.TargetId)).PromptCodeAbbrev);
            Assert.Equal("P", Assert.Single(AppSingleton.Repository.GetPastAccuracyData(wave.TargetId)).PromptCodeAbbrev);
            Assert.Equal("Red", Shown);
            Assert.Null(DroidApp.Find("multiple_momentum_list"));

            DroidApp.Tap("I"); // the momentum targets again: Save with no prompt chosen skips them
            DroidApp.Tap("nextButton");
            Assert.Equal("Red", Shown);
            Assert.Single(AppSingleton.Repository.GetPastAccuracyData(clap.TargetId));
            // Four: Red twice, Clap once, Wave once.
            Assert.Equal(4, Synced().Count(x => x == "RecordAccuracy"));
        }

        /// <summary>A fling across the target skips it; with two fingers it skips to another program (sticky programs
        /// keep the session there).</summary>
        [Fact]
        public void FlingsSkipTheTargetOrTheProgram()
        {
            // Two programs: "Colours" with A1 and A2, "Shapes" with B1.
            StartSession(TargetSelectionMode.Ordered, NewTarget(TargetKind.DTT, "A1", "Colours"), NewTarget(TargetKind.DTT, "A2", "Colours"),
                NewTarget(TargetKind.DTT, "B1", "Shapes"));
            // Set after the session started, so it holds for the flings below.
            TeachingService.Instance.StickyPrograms = true;
            DroidApp.Open<TargetPhoneActivity>();
            Assert.Equal("A1", Shown);

            // A one-finger fling skips to the next target in the same program.
            DroidApp.Fling("prev_resp_label");
            Assert.Equal("A2", Shown);
            // A two-finger fling leaves the program.
            DroidApp.Fling("prev_resp_label", twoFingers: true);
            Assert.Equal("B1", Shown);
            // Skipping records no trial for the first target the repository returns for the
            // student.
            Assert.Empty(AppSingleton.Repository.GetPastAccuracyData(AppSingleton.Repository.GetTargetsByStudent(student).First().TargetId));
        }

        /// <summary>Programs are chosen for one session group; a program new to the student, synced into another group, is
        /// among that group's programs when its session opens.</summary>
        [Fact]
        public void ANewProgramInAnotherSessionGroupIsAmongItsProgramsWhenItsSessionOpens()
        {
            var (morning, afternoon) = (Guid.NewGuid(), Guid.NewGuid());
            SessionGroupAssignment Assign(Guid group, Target target) =>
                new SessionGroupAssignment { SessionGroupAssignmentId = Guid.NewGuid(), SessionGroupId = group, TargetId = target.TargetId, OrderNumber = 1 };
            var colours = NewTarget(TargetKind.DTT, "Red", "Colours");
            var shapes = NewTarget(TargetKind.DTT, "Circle", "Shapes");
            StartSession(TargetSelectionMode.Ordered, colours, shapes);
            Save(new SessionGroup { SessionGroupId = morning, StudentCaseId = student, Name = "Morning", RunMonday = true },
                new SessionGroup { SessionGroupId = afternoon, StudentCaseId = student, Name = "Afternoon", RunMonday = true },
                Assign(morning, colours), Assign(morning, shapes));
            // Leaving the program selection saves the choice for the morning group; a fresh
            // recorder takes the navigation.
            new SelectProgramViewModel(new NavigationRecorder(), store, Org, Teacher, morning.ToString(), SessionKind.Teaching,
                DependencySingleton.Instance.Container.Resolve<IProgramService>()).ExitSelectProgramCommand.Execute(null);

            var numbers = NewTarget(TargetKind.DTT, "Three", "Numbers");
            numbers.StudentCaseId = student;
            // Numbers is saved after that choice and assigned only to the afternoon group.
            Save(numbers, Assign(afternoon, numbers));
            TeachingService.Instance.CurrentSessionGroupId = afternoon.ToString();
            // Only the afternoon group's program is listed.
            Assert.Equal(new[] { "Numbers" }, TeachingService.Instance.GetPrograms(SessionKind.Teaching));
        }

        /// <summary>Undo lists the student's last records; choosing one asks, then takes it back.</summary>
        [Fact]
        public void UndoTakesBackAChosenRecord()
        {
            var blue = NewTarget(TargetKind.DTT, "Blue");
            StartSession(TargetSelectionMode.Ordered, blue);
            DroidApp.Open<TargetPhoneActivity>();
            DroidApp.Tap("I");
            DroidApp.Tap("V");
            // Two trials, independent then verbal.
            Assert.Equal(2, AppSingleton.Repository.Get<Target>(blue.TargetId).TrialCount);

            DroidApp.Tap("undoButton");
            Assert.Contains("Undo Past Data", DroidApp.Texts);
            var rows = DroidApp.Rows("UndoList");
            Assert.Equal(2, rows.Count);
            // Rows are buttons; the verbal trial is picked by the end of its text.
            var verbal = (Button)rows.Single(r => ((Button)r).Text.EndsWith("Blue program: Blue  Verbal"));
            verbal.PerformClick();
            Assert.Contains("Undo the data recorded for Blue?", DroidApp.Texts);
            // After Yes the list keeps the remaining record.
            DroidApp.Tap("Yes");
            Assert.Single(DroidApp.Rows("UndoList"));
            DroidApp.Tap("btnClose");

            Assert.Equal("I", Assert.Single(AppSingleton.Repository.GetPastAccuracyData(blue.TargetId)).PromptCodeAbbrev);
            // The verbal record is gone and the trial count drops to 1.
            Assert.Equal(1, AppSingleton.Repository.Get<Target>(blue.TargetId).TrialCount);
            Assert.Contains("UndoTargetData", Synced());
        }

        /// <summary>The back button closes the session: the timers stop and the app returns to the student list.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BackClosesTheSessionToTheStudentList(bool tablet)
        {
            if (tablet) DroidApp.Tablet();
            StartSession(TargetSelectionMode.Ordered, NewTarget(TargetKind.DTT, "Blue"));
            if (tablet) DroidApp.Open<TargetTabletActivity>(); else DroidApp.Open<TargetPhoneActivity>();
            DroidApp.Tap("backButton");

            // The app returns to the main activity, told to skip to the student list.
            Assert.IsType<MainActivity>(DroidApp.Top);
            Assert.True(DroidApp.Top.Intent.GetBooleanExtra("SkipToStudentList", false));
            // The session's timers no longer run.
            Assert.False(TeachingService.Instance.CanShowMomentary);
        }

        /// <summary>The target menu's past data lists today's records of the target, whatever its kind.</summary>
        [Theory]
        [InlineData(TargetKind.DTT, "Recent Accuracy Data", "Independent by Ann Lee")]
        [InlineData(TargetKind.Duration, "Recent Duration Data", " by Ann Lee")]
        [InlineData(TargetKind.Fluency, "Recent Rate Data", "0 responses in ")]
        [InlineData(TargetKind.Quantity, "Recent Quantity Data", "Quantity: 3 by Ann Lee")]
        [InlineData(TargetKind.Echoic, "Recent Echoic Data", " by Ann Lee")]
        [InlineData(TargetKind.Toileting, "Toileting Trips", "I Initiation")]
        [InlineData(TargetKind.Anecdotal, "Today's Anecedotal Data", "")]
        public void TheTargetMenuShowsPastDataOfEachKind(TargetKind kind, string title, string row)
        {
            var target = NewTarget(kind, "Thing");
            // 60 seconds for the timed kinds; the other kinds ignore it.
            target.DurationInSeconds = 60;
            StartSession(TargetSelectionMode.Ordered, target);
            DroidApp.Open<TargetPhoneActivity>();
            // The taps that record one item of each kind: an independent trial, a timing, a count,
            // a quantity of 3, echoic ratings, a trip with no void, or a note.
            var taps = kind switch
            {
                TargetKind.DTT => new[] { "I" },
                TargetKind.Duration => new[] { "Start_Button", "Stop_Button", "Save_Button" },
                TargetKind.Fluency => new[] { "startButton", "stopButton", "saveButton" },
                TargetKind.Quantity => new[] { "chooseBtn", "3", "closeBtn", "saveButton" },
                TargetKind.Echoic => new[] { "btnEchoicSave" },
                TargetKind.Toileting => new[] { "no_void_btn", "I" },
                _ => new[] { "saveButton" },
            };
            // The note has to be typed before its save.
            if (kind == TargetKind.Anecdotal) DroidApp.Type("noteText", "Played well");
            foreach (var tap in taps) DroidApp.Tap(tap);

            DroidApp.Tap("btnMenu");
            // The target menu has three items, in this order.
            Assert.Equal(new[] { "Notes", "Past Data", "Program Instructions" }, DroidApp.Rows("menuList").Select(r => ((TextView)r.FindViewById(Resource.Id.cell_programname)).Text));
            DroidApp.Tap("Past Data");
            Assert.Equal(title, DroidApp.Find<TextView>("titleLabel").Text);
            Assert.Contains(DroidApp.Texts, t => t.Contains(row));
            // One past record, the one just made.
            Assert.Single(DroidApp.Rows("pastDataList"));
            if (kind == TargetKind.Anecdotal)
            {
                // An anecdotal row opens the note's text.
                DroidApp.Rows("pastDataList")[0].PerformClick();
                Assert.Contains("Played well", DroidApp.Texts);
            }
            // Clear closes the past data screen.
            DroidApp.Tap("clearButton");
            Assert.Null(DroidApp.Find("titleLabel"));
        }

        /// <summary>Past data of a task analysis lists the trials, and a trial its steps.</summary>
        [Fact]
        public void TheTargetMenuShowsTheStepsOfAPastTaskAnalysisTrial()
        {
            var task = TaskWithSteps("Tap on", "Soap");
            // Ten desired trials.
            task.DesiredTrials = 10;
            StartSession(TargetSelectionMode.Ordered, task);
            DroidApp.Open<TargetPhoneActivity>();
            var rows = DroidApp.Rows("data_list");
            DroidApp.Tap(rows[0], "btnPlus");
            DroidApp.Tap(rows[1], "btnMinus");
            DroidApp.Tap("btnSaveTA");

            DroidApp.Tap("btnMenu");
            // The task analysis menu item reads "Past Trips".
            DroidApp.Tap("Past Trips");
            Assert.Equal("Today's TA Data", DroidApp.Find<TextView>("titleLabel").Text);
            DroidApp.Rows("pastDataList")[0].PerformClick();
            // The opened trial lists its steps, correct then incorrect.
            Assert.Equal(new[] { "Correct ()", "Incorrect ()" }, DroidApp.Texts.Where(t => t.EndsWith(")")));
        }

        /// <summary>The menu shows the program's instructions, and its notes: a note is added, listed and opened.</summary>
        [Fact]
        public void TheTargetMenuShowsInstructionsAndAddsATargetNote()
        {
            var blue = NewTarget(TargetKind.DTT, "Blue");
            // The instructions text is matched with Contains, so the screen may add text around
            // it.
            blue.ProgramInstructions = "Hold up the card and wait 3 seconds.";
            StartSession(TargetSelectionMode.Ordered, blue);
            DroidApp.Open<TargetPhoneActivity>();

            DroidApp.Tap("btnMenu");
            DroidApp.Tap("Program Instructions");
            Assert.Equal("Program Instructions for Blue program", DroidApp.Find<TextView>("instructionTitleLabel").Text);
            Assert.Contains("Hold up the card and wait 3 seconds.", DroidApp.Find<TextView>("programInstructionText").Text);
            // Back returns to the target menu, where Notes is then tapped.
            DroidApp.Tap("backButton");

            DroidApp.Tap("Notes");
            // The note is typed into et_changeduration and saved.
            DroidApp.Tap("fnl_add_note_button");
            DroidApp.Type("et_changeduration", "Needed two prompts today");
            DroidApp.Tap("btn_save");
            Assert.Equal("Needed two prompts today", Assert.Single(AppSingleton.Repository.GetPastTargetNotes(blue.TargetId)).Text);
            DroidApp.Tap("Notes");
            // Opening the listed note shows its text.
            DroidApp.Rows("fnl_list")[0].PerformClick();
            Assert.Contains("Needed two prompts today", DroidApp.Texts);
            DroidApp.Tap("clearButton");
            // The note is synced as AddTargetNote.
            Assert.Contains("AddTargetNote", Synced());
        }
    }
}
