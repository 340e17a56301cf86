/*
 * Tracks a partial interval recording session for a student case, persisting its observe and
 * record lengths and start and stop times in SQLite. The derived members work from those stored
 * values: CurrentInterval turns elapsed seconds into a phase snapshot, Selected reads SessionData
 * for the current interval, and GetDateForInterval maps an interval index back to a UTC time.
 */
using QuadeVio.Catalyst.Domain.RawData;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Domain
{
    public class PartialIntervalSession : Entity<PartialIntervalSession>
    {
        [PrimaryKey]
        public Guid SessionId { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }

        public int ObserveInterval { get; set; }
        public int RecordInterval { get; set; }

        public DateTime? StartTime { get; set; }
        public DateTime? StopTime { get; set; }

        [Ignore]
        public IList<PartialIntervalSessionData> SessionData { get; set; }

        [Ignore]
        public bool IsRunning
        {
            // True only when started and not yet stopped.
            get { return StartTime.HasValue ? !StopTime.HasValue : false; }
        }

        [Ignore]
        public CurrentInterval CurrentInterval
        {
            get
            {
                // Elapsed seconds run to StopTime, or to now while running; with no StartTime the
                // start is taken as one second after now.
                var totalSecondsDuration = (int)((StopTime ?? DateTime.UtcNow) - (StartTime ?? DateTime.UtcNow.AddSeconds(1))).TotalSeconds; // offset it by a second here so we never get a 0 value.
                var totalIntervalDurationInSeconds = ObserveInterval + RecordInterval;
                // Divides by the sum of both lengths, so that sum must not be zero. Example with
                // observe 10 and record 5: at 7 s elapsed, floor(7/15)+1 gives interval 1.
                var intervalNumber = (int)Math.Floor((decimal)totalSecondsDuration / (decimal)totalIntervalDurationInSeconds) + 1;

                var intervalEndSeconds = intervalNumber * totalIntervalDurationInSeconds;
                // Continuing the example, at 7 s, |7 - 15 + 1| = 7 remaining, so observe left is 2
                // and recording is false; at 12 s, remaining is 2, which is 5 or less, so
                // recording is on with 2 left and observe clamps to 0.
                var remaining = Math.Abs(totalSecondsDuration - intervalEndSeconds + 1); // add 1 so we don't underflow when grabbing the seconds left

                var recordingTime = RecordInterval;

                var observeSecondsLeft = remaining - RecordInterval;
                var recording = false;

                // were in record mode
                if (remaining <= RecordInterval)
                {
                    recording = true;
                    recordingTime = remaining;
                }

                if (observeSecondsLeft < 0)
                {
                    observeSecondsLeft = 0;
                }

                return new CurrentInterval(observeSecondsLeft, recordingTime, intervalNumber, totalSecondsDuration+1, recording, remaining);
            }
        }

        public bool Selected(Guid behaviorId)
        {
            var intervalNumber = CurrentInterval.IntervalNumber;
            // Matches on behavior, current interval number and this session, and returns false
            // when no row matches.
            var data = SessionData.FirstOrDefault(x => x.BehaviorId == behaviorId && x.IntervalNumber == intervalNumber && x.SessionId == SessionId);

            return data != null ? data.DidExhibitBehavior : false;
        }

        public DateTime GetDateForInterval(int i)
        {
            var totalIntervalDurationInSeconds = ObserveInterval + RecordInterval;
            var seconds = i * totalIntervalDurationInSeconds;

            // Counts from zero, unlike CurrentInterval's numbering from one: with 15 s intervals,
            // i = 2 gives StartTime + 30 s. Calling it without a StartTime throws.
            return DateTime.SpecifyKind(StartTime.Value.AddSeconds(seconds), DateTimeKind.Utc);
        }
    }
}
