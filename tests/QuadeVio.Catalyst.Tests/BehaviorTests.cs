using System;
using System.Linq;
using System.Threading;
using Android.Views;
using Android.Widget;
using Autofac;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Phone;
using Xunit;
using static QuadeVio.Catalyst.Tests.AppFixture;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// The behaviour tools of a teaching session: the tally bar, and the tools of
    /// BehaviorNavFragment in BehaviorPhoneActivity (phone) or BehaviorDialog (tablet), reminders and the inactivity
    /// time-out; each driven by tapping the Android app's views, with the real TeachingService, command bus and stores, and read back
    /// from the store.
    /// </summary>
    [Collection("app")]
    public class BehaviorTests : IDisposable
    {
        readonly Guid org = Guid.NewGuid(), teacher = Guid.NewGuid(), student = Guid.NewGuid();
        readonly UnitOfWork store = new UnitOfWork();
        readonly Behavior aggression, tantrum, outOfSeat, offTask, humming;
        readonly Antecedent demand;
        readonly Consequence attention;
        readonly Location classroom;
        readonly Target tokens;

        public BehaviorTests(AppFixture app)
        {
            DroidApp.Start();
            DroidApp.Phone();
            TeachingService.Instance.Bootstrap(store, DependencySingleton.Instance.Container.Resolve<IProgramService>());
            // One behaviour of each data type the tools offer, the ABC lists and a tally (reinforcer) target.
            Behavior NewBehavior(string name, int dataType, int order) =>
                new Behavior { Id = Guid.NewGuid(), StudentCaseId = student, Name = name, DataType = dataType, Definition = name + " seen", FrequencySortOrder = order };
            aggression = NewBehavior("Aggression", 0, 1);
            tantrum = NewBehavior("Tantrum", 1, 2);
            humming = NewBehavior("Humming", 2, 3);
            offTask = NewBehavior("Off task", 3, 4);
            outOfSeat = NewBehavior("Out of seat", 4, 5);
            demand = new Antecedent { Id = Guid.NewGuid(), StudentCaseId = student, Name = "Demand placed" };
            attention = new Consequence { Id = Guid.NewGuid(), StudentCaseId = student, Name = "Attention given" };
            classroom = new Location { Id = Guid.NewGuid(), StudentCaseId = student, Name = "Classroom" };
            tokens = new Target { TargetId = Guid.NewGuid(), StudentCaseId = student, TargetKind = (int)TargetKind.Reinforcer, Name = "Tokens earned", ProgramName = "Token board",
                Status = (int)TargetStatus.Acquisition, DesiredTrials = 10, HTMLNotes = "", FrequencySortOrder = 6 };
        }

        public void Dispose()
        {
            DroidApp.Close();
            TeachingService.Instance.StopMomentary(Guid.Empty);
            TeachingService.Instance.Cleanup();
            DroidApp.Phone();
        }

        /// <summary>The teacher, the student (momentary samples every second) with the behaviours, one target and a tally
        /// target, and a reminder when asked; then a session started as the student list starts one ("All Targets").</summary>
        void StartSession(Reminder reminder = null)
        {
            Save(new User { PortalUserId = teacher, OrganizationId = org, Active = true, FirstName = "Ann", LastName = "Lee", IPadPin = "1234" },
                new Student { StudentCaseId = student, OrganizationId = org, FirstName = "Sam", LastName = "Roe", Active = true, TimeZone = "America/New_York", CorrectionTrials = 1,
                    SelectionMode = (int)TargetSelectionMode.Ordered, MomentumType = (int)MomentumType.Suggested, BaselineTrialsRequired = 3, BaselineTrialsPerDay = 1,
                    PartialIntervalInSeconds = 60, PartialIntervalRecordSeconds = 10, MomentaryTimeSampleIntervalInSeconds = 1, MomentaryPopupDuration = 60, IsUsingTeachingSessions = true },
                aggression, tantrum, humming, offTask, outOfSeat, demand, attention, classroom, tokens,
                new Target { TargetId = Guid.NewGuid(), StudentCaseId = student, TargetKind = (int)TargetKind.DTT, Name = "Red", ProgramName = "Colours", SD = "Touch red",
                    Status = (int)TargetStatus.Acquisition, DesiredTrials = 10, HTMLNotes = "" });
            if (reminder != null) Save(reminder);
            var ts = TeachingService.Instance;
            ts.OrganizationId = org;
            ts.UpdateStudent(teacher, student);
            ts.CurrentSessionGroupId = "Teaching";
            ts.SetSelectedPrograms(ts.GetPrograms(SessionKind.AllTargets), "Teaching");
            ts.StartTeachingSession("Teaching", SessionKind.AllTargets);
        }

        static Behavior Stored(Behavior behavior) => AppSingleton.Repository.Get<Behavior>(behavior.Id);

        static System.Collections.Generic.IList<T> Data<T>(string table, string column, Guid id) where T : class, IEntity, new() =>
            AppSingleton.Repository.Session.Query<T>($"select * from {table} where {column} = ?", false, id);

        /// <summary>A tap on a button of the tally bar counts its behaviour or its target, and the button shows the count.</summary>
        [Fact]
        public void TallyBarCountsABehaviourAndATarget()
        {
            StartSession();
            DroidApp.Open<TargetPhoneActivity>();

            DroidApp.Tap("Aggression");
            DroidApp.Tap("Aggression");
            DroidApp.Tap("Tokens earned");

            Assert.Equal(2, Stored(aggression).FrequencyCount);
            Assert.Equal(1, AppSingleton.Repository.Get<Target>(tokens.TargetId).FrequencyCount);
            string Count(string name) => ((View)DroidApp.Find(name).Parent).FindViewById<TextView>(Mobile.Droid.Resource.Id.resultCountLabel).Text;
            Assert.Equal("2", Count("Aggression"));
            Assert.Equal("1", Count("Tokens earned"));
        }

        /// <summary>On a tablet the tally bar's behaviours button opens BehaviorDialog; a tap on a frequency behaviour adds
        /// one, and once the list is set to decrease a tap takes one away.</summary>
        [Fact]
        public void FrequencyIncreasesAndDecreasesInTheTabletDialog()
        {
            DroidApp.Tablet();
            StartSession();
            DroidApp.Open<TargetTabletActivity>();
            DroidApp.Tap("allBehaviorsButton");
            DroidApp.Tap("btnFrequencyData");

            DroidApp.Tap("Aggression");
            DroidApp.Tap("Aggression");
            DroidApp.Tap("Decrement");
            DroidApp.Tap("Aggression");

            Assert.Equal(1, Stored(aggression).FrequencyCount);
            Assert.Contains("- 1", DroidApp.Texts);
        }

        /// <summary>Taps count only while the rate timer runs; Save records the count with the time and starts over;
        /// Cancel (confirmed) clears timer and count without a record.</summary>
        [Fact]
        public void RateCountsWhileTimedThenSavesOrClears()
        {
            StartSession();
            DroidApp.Open<BehaviorPhoneActivity>();
            DroidApp.Tap("btnRateData");
            DroidApp.Tap("Out of seat");
            Assert.Contains("+ 0", DroidApp.Texts);

            DroidApp.Tap("startButton");
            DroidApp.Tap("Out of seat");
            DroidApp.Tap("Out of seat");
            DroidApp.Tap("stopButton");
            DroidApp.Tap("saveButton");
            Until(() => DroidApp.Find("startButton") != null);

            var saved = Assert.Single(Data<BehaviorRateData>("BehaviorRateData", "BehaviorId", outOfSeat.Id));
            Assert.Equal(2, saved.Count);
            Assert.Equal(0, Stored(outOfSeat).FrequencyCount);

            DroidApp.Tap("startButton");
            DroidApp.Tap("Out of seat");
            DroidApp.Tap("cancelButton");
            DroidApp.Tap("Cancel & Delete");
            Assert.False(AppSingleton.Instance.Timers.IsTimerRunning(student));
            Assert.Equal(0, Stored(outOfSeat).FrequencyCount);
            Assert.NotNull(DroidApp.Find("startButton"));
            Assert.Single(Data<BehaviorRateData>("BehaviorRateData", "BehaviorId", outOfSeat.Id));
        }

        /// <summary>Each duration behaviour has its own timer: Start, Stop and Save record the time; Start and Cancel clear it.</summary>
        [Fact]
        public void DurationStartsStopsAndSavesOrClears()
        {
            StartSession();
            DroidApp.Open<BehaviorPhoneActivity>();
            DroidApp.Tap("btnDurationData");

            DroidApp.Tap("btn_start");
            Thread.Sleep(1100);
            DroidApp.Tap("btn_stop");
            DroidApp.Tap("btn_save");

            var saved = Assert.Single(Data<BehaviorDurationData>("BehaviorDurationData", "BehaviorId", tantrum.Id));
            Assert.InRange(saved.DurationInSeconds, 1, 3);

            DroidApp.Tap("btn_start");
            Assert.True(AppSingleton.Instance.Timers.IsTimerRunning(tantrum.Id));
            DroidApp.Tap("btn_cancel");
            Assert.False(AppSingleton.Instance.Timers.IsTimerRunning(tantrum.Id));
            Assert.NotNull(DroidApp.Find("btn_start"));
            Assert.Single(Data<BehaviorDurationData>("BehaviorDurationData", "BehaviorId", tantrum.Id));
        }

        /// <summary>The partial-interval flow: rows toggle only while a session runs; Start, a toggle, Stop and Save
        /// record the interval; a new session is cancelled (confirmed) without a record.</summary>
        [Fact]
        public void PartialIntervalStartsTogglesStopsSavesAndCancels()
        {
            StartSession();
            DroidApp.Open<BehaviorPhoneActivity>();
            DroidApp.Tap("btnPartialIntervalData");
            DroidApp.Tap("Off task");
            Assert.Null(PartialInterval.GetSession(student));

            DroidApp.Tap("StartPartialIntervalButton");
            Assert.True(PartialInterval.IsRunning(student));
            DroidApp.Tap("Off task");
            Assert.True(PartialInterval.GetSession(student).Selected(offTask.Id));
            DroidApp.Tap("StopPartialIntervalButton");
            Assert.True(PartialInterval.IsStopped(student));
            DroidApp.Tap("SavePartialIntervalButton");
            Until(() => DroidApp.Find("StartPartialIntervalButton") != null);

            var saved = Assert.Single(Data<PartialIntervalData>("PartialIntervalData", "BehaviorId", offTask.Id));
            Assert.True(saved.DidExhibitBehavior);
            Assert.Equal(1, saved.IntervalNumber);

            DroidApp.Tap("StartPartialIntervalButton");
            DroidApp.Tap("CancelPartialIntervalButton");
            DroidApp.Tap("Cancel & Delete");
            Assert.False(PartialInterval.IsRunning(student));
            Assert.False(PartialInterval.IsStopped(student));
            Assert.NotNull(DroidApp.Find("StartPartialIntervalButton"));
            Assert.Single(Data<PartialIntervalData>("PartialIntervalData", "BehaviorId", offTask.Id));
        }

        /// <summary>Start runs the sample; at each interval the prompt asks whether the behaviour occurred and its close
        /// records the answer; Stop ends the sample.</summary>
        [Fact]
        public void MomentarySamplePromptsAndRecordsWhetherTheBehaviourOccurred()
        {
            StartSession();
            DroidApp.Open<BehaviorPhoneActivity>();
            DroidApp.Tap("btnMomentaryData");
            DroidApp.Tap("btnMomentaryTimeSampleStart");
            Assert.True(TeachingService.Instance.IsMomentarRunning(Guid.Empty, out var interval));
            Assert.Equal(1, interval);

            Until(() => DroidApp.Find("sampleCloseBtn") != null);
            DroidApp.Tap("plusImageView");
            DroidApp.Tap("sampleCloseBtn");

            Assert.True(Assert.Single(Data<BehaviorMomentaryData>("BehaviorMomentaryData", "BehaviorId", humming.Id)).IsExibitingBehavior);
            DroidApp.Tap("btnMomentaryDurationStop");
            Assert.False(TeachingService.Instance.IsMomentarRunning(Guid.Empty, out _));
        }

        /// <summary>An ABC event with a behaviour, antecedent, consequence and location ticked, response, group size, notes,
        /// a duration, date and time is saved as one record (a severity chosen and set back to none is saved as none), and
        /// the phone returns to the session.</summary>
        [Fact]
        public void EventRecordsEveryField()
        {
            StartSession();
            DroidApp.Open<BehaviorPhoneActivity>();
            foreach (var choice in new[] { "Aggression", "Demand placed", "Attention given", "Classroom", "Moderate", "Verbal" }) DroidApp.Tap(choice);
            DroidApp.Rows("severity_spin_view")[0].PerformClick();
            DroidApp.Rows("group_size_spin_view")[3].PerformClick();
            DroidApp.Type("notes", "Hit a peer");
            DroidApp.Tap("event_choose_duration_button");
            DroidApp.Rows("lst_minutes")[1].PerformClick();
            DroidApp.Rows("lst_seconds")[30].PerformClick();
            DroidApp.Tap("btn_set_time");
            DroidApp.Tap("event_choose_date_button");
            DroidApp.Views.OfType<DatePicker>().Single().Text = "2024-03-05";
            DroidApp.Tap("Set");
            DroidApp.Tap("event_choose_time_button");
            DroidApp.Views.OfType<TimePicker>().Single().Text = "10:15";
            DroidApp.Tap("Set");
            DroidApp.Tap("save_button");

            var saved = Assert.Single(Data<BehaviorEventData>("BehaviorEventData", "StudentCaseId", student));
            Assert.Equal((aggression.Id.ToString(), demand.Id.ToString(), attention.Id.ToString(), classroom.Id.ToString()),
                (saved.Behaviors, saved.Antecedents, saved.Consequences, saved.Locations));
            Assert.Equal((90, (int?)null, 2, 3, "Hit a peer"), (saved.DurationInSeconds, saved.Severity, saved.Response, saved.GroupSize, saved.Notes));
            Assert.Equal(new DateTime(2024, 3, 5, 10, 15, 0), saved.TimeStampUtc.AddMinutes(saved.TimeStampOffset));
            Assert.IsType<TargetPhoneActivity>(DroidApp.Top);
        }

        /// <summary>A reminder due now shows during the session; Dismiss marks it seen and closes it.</summary>
        [Fact]
        public void ADueReminderShowsDuringTheSessionAndIsMarkedSeen()
        {
            StartSession(new Reminder { ReminderId = Guid.NewGuid(), StudentCaseId = student, Title = "Water break", Message = "Offer a drink of water", FromTime = TimeSpan.Zero });
            TeachingService.Instance.ReminderDisplay.ReminderCheckDelay = 0;
            DroidApp.Open<BehaviorPhoneActivity>();

            Until(() => DroidApp.Find("dismissBtn") != null);
            Assert.Contains("Water break", DroidApp.Texts);
            Assert.Contains("RemindR+ 1 of 1", DroidApp.Texts);
            var reminder = Assert.Single(TeachingService.Instance.ReminderDisplay.Reminders);
            Assert.False(reminder.Seen);

            DroidApp.Tap("dismissBtn");
            Assert.True(reminder.Seen);
            Assert.Null(DroidApp.Find("dismissBtn"));
            Assert.False(TeachingService.Instance.ReminderShowing);
        }

        /// <summary>When the time-out passes without a touch, the session stops and the app returns to the login page, told
        /// it timed out.</summary>
        [Fact]
        public void InactivityEndsTheSessionAndReturnsToLoginTimedOut()
        {
            StartSession();
            DroidApp.Open<BehaviorPhoneActivity>();
            var clock = AppSingleton.Instance.TimeoutClock;
            clock.SetTimeout(0);
            try { clock.CheckTimeout(); }
            finally { clock.SetTimeout(); }

            var main = Assert.IsType<MainActivity>(DroidApp.Top);
            Assert.True(main.Intent.GetBooleanExtra("timedOut", false));
            Assert.DoesNotContain(Android.App.ActivityStack.Activities, a => a is TeachingActivity);
            Assert.False(TeachingService.Instance.CanShowMomentary);
            Assert.Contains("You have been logged out due to inactivity.", Toast.Shown);
        }
    }
}
