/*
 * Checks domain rules directly on plain objects, with no app or store: the SOAP-note validators,
 * how targets are picked from a list, what RecordAccuracy does to a target's prompt delay,
 * counters and maintenance flag, the floor on a behaviour's frequency, and a student's time-zone
 * conversion. The Record helper at the bottom wraps RecordAccuracy, so each test supplies only the
 * outcome, the session kind and the student.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.ValueObjects;
using Xunit;

namespace QuadeVio.Catalyst.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void SoapNoteValidationsAcceptOnlyWhatTheirRuleAllows()
        {
            Assert.True(new NumberValidation("12.5").IsValid);
            Assert.False(new NumberValidation("twelve").IsValid);
            // (1, 10, 10) passes and (1, 10, 11) fails; with both first values 10 it fails even
            // for a value of 10.
            Assert.True(new MinMaxRange(1, 10, 10).IsValid);
            Assert.False(new MinMaxRange(1, 10, 11).IsValid);
            Assert.False(new MinMaxRange(10, 10, 10).IsValid);
            var nine = DateTime.Today.AddHours(9);
            Assert.True(new TimeRangeValidation(nine, nine.AddMinutes(1)).IsValid);
            // A range whose end equals its start fails, so one minute apart is the smallest gap
            // tried.
            Assert.False(new TimeRangeValidation(nine, nine).IsValid);
            Assert.True(new FutureDatesNotAllowed(DateTime.Now).IsValid);
            Assert.False(new FutureDatesNotAllowed(DateTime.Now.AddDays(1)).IsValid);
            // The boundary pair -90, 180 passes, while 91 in the first place fails.
            Assert.True(new LocationCoordinatesValidation(-90, 180).IsValid);
            Assert.False(new LocationCoordinatesValidation(91, 0).IsValid);
        }

        [Fact]
        public void PickWeightedNeverPicksAWeightlessTargetAndPickNextWrapsAround()
        {
            var heavy = new Target { TargetId = Guid.NewGuid(), DesiredTrials = 5 };
            // Although this target has met its desired trials and carries a weight of -10, its
            // Weight is asserted to be 1, not zero or less.
            var done = new Target { TargetId = Guid.NewGuid(), DesiredTrials = 1, TrialCount = 1, IncorrectTrialWeight = -10 };
            var targets = new List<Target> { heavy, done };

            Assert.Equal(5, heavy.Weight);
            Assert.Equal(1, done.Weight);
            // PickNext starts at the first target when given null and wraps from the last back to
            // the first.
            Assert.Equal(heavy, targets.PickNext<Target>(null));
            Assert.Equal(done, targets.PickNext<Target>(heavy));
            Assert.Equal(heavy, targets.PickNext<Target>(done));
            // An empty list gives null from PickRandom and default from PickWeighted rather than
            // throwing.
            Assert.Null(new List<Target>().PickRandom());
            Assert.Equal(default, new List<Target>().PickWeighted());
            var picks = Enumerable.Range(0, 600).Select(_ => targets.PickWeighted()).ToList();
            // With weights 5 and 1, about 5/6 of 600 picks, or 500, should be heavy; the range
            // leaves room for chance.
            Assert.InRange(picks.Count(x => x == heavy), 420, 580);
        }

        [Fact]
        public void RecordAccuracyMovesThePromptDelayAndTheWeight()
        {
            var student = new Student { UsePromptDelays = true, AdvanceDelayCorrectOnly = true, AdvanceDelayAfter = 2, RegressDelayAfter = 1, DelayInterval = 3, MaxDelay = 4 };
            var target = new Target { TargetId = Guid.NewGuid() };

            // Trace: AdvanceDelayAfter 2 moves the delay 0 to 3 after the second correct trial;
            // two more would reach 6 but MaxDelay caps it at 4; one error with RegressDelayAfter 1
            // drops it by DelayInterval, 4 to 1.
            Record(target, true, SessionKind.Teaching, student);
            Assert.Equal(0, target.CurrentPromptDelay);
            var data = Record(target, true, SessionKind.Teaching, student);
            Assert.Equal(3, target.CurrentPromptDelay);
            Record(target, true, SessionKind.Teaching, student);
            Record(target, true, SessionKind.Teaching, student);
            Assert.Equal(4, target.CurrentPromptDelay);
            Record(target, false, SessionKind.Teaching, student);
            Assert.Equal(1, target.CurrentPromptDelay);

            Assert.Equal(5, target.TrialCount);
            Assert.Equal(-2, target.IncorrectTrialWeight);
            Assert.Equal(target.TargetId, data.TargetId);
            // LastResponse holds the response string of the last call, "-" for that final
            // incorrect trial.
            Assert.Equal("-", target.LastResponse);
        }

        [Fact]
        public void RecordAccuracyCountsBaselinesAndClosesMaintenance()
        {
            var target = new Target { CanCollectMaintenance = true };
            // A baseline trial adds to the baseline count but leaves maintenance open; the
            // maintenance trial after it closes maintenance and stamps its date.
            Record(target, true, SessionKind.Baseline, new Student());
            Assert.Equal(1, target.CurrentBaselineCount);
            Assert.True(target.CanCollectMaintenance);
            Record(target, true, SessionKind.Maintenance, new Student());
            Assert.False(target.CanCollectMaintenance);
            Assert.NotNull(target.LastMaintenanceRecordedDate);
        }

        [Fact]
        public void BehaviorFrequencyNeverGoesBelowZero()
        {
            var behavior = new Behavior();
            behavior.IncrementFrequency();
            behavior.DecrementFrequency();
            // At zero a decrement throws, and the count stays 0.
            Assert.Throws<InvalidOperationException>(() => behavior.DecrementFrequency());
            Assert.Equal(0, behavior.FrequencyCount);
        }

        /// <summary>A student's local time uses the offset of that date, in winter and in summer alike, and converts back.</summary>
        [Fact]
        public void AStudentsLocalTimeUsesTheOffsetOfThatDate()
        {
            var student = new Student { TimeZone = "America/New_York" };
            // 17:00 UTC in January and 16:00 UTC in July both give local noon, because New York is
            // five hours behind in winter and four in summer.
            foreach (var utc in new[] { new DateTime(2025, 1, 15, 17, 0, 0, DateTimeKind.Utc), new DateTime(2025, 7, 15, 16, 0, 0, DateTimeKind.Utc) })
            {
                var local = student.ConvertDateTimeToStudentTimezone(utc);
                Assert.Equal(new DateTime(2025, utc.Month, 15, 12, 0, 0), local);
                Assert.Equal(utc, student.ConvertDateTimeToUTC(local));
            }
        }

        /// <summary>
        /// The response is "+" or "-" from the outcome, with fresh ids on each call.
        /// </summary>
        static Domain.RawData.TargetData Record(Target target, bool independent, SessionKind kind, Student student) =>
            target.RecordAccuracy(independent, kind, independent ? "+" : "-", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), null, DateTime.UtcNow, 0, student);
    }
}
