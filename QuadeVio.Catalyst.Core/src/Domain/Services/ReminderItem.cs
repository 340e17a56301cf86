/*
 * Tracks when one reminder is next due, as a time of day on the local clock.
 * CalculateNextTimeToShow picks the latest slot already reached, SetToShowing moves on to the
 * first slot still ahead, and SetNext clears the time once a slot passes ToTime.
 */
namespace QuadeVio.Catalyst.Domain.Services
{
    using System;

    /// <summary>
    /// A reminder and the next time of day it is due: at its FromTime, then every Interval until its ToTime.
    /// </summary>
    public class ReminderItem
    {
        public ReminderItem(Reminder reminder)
        {
            TimedReminder = reminder;
        }

        public Reminder TimedReminder { get; private set; }

        public TimeSpan? NextTimeToShow { get; private set; }

        /// <summary>Set once the user has dismissed it.</summary>
        public bool Seen { get; private set; }

        public bool ShouldShow => NextTimeToShow.HasValue && DateTime.Now.TimeOfDay >= NextTimeToShow.Value;

        public void CalculateNextTimeToShow()
        {
            var next = TimedReminder.FromTime;
            var interval = TimedReminder.Interval ?? TimeSpan.Zero;
            if (interval > TimeSpan.Zero)
            {
                // FromTime 09:00, Interval 30 min and now 10:10 step to 10:00, a slot already
                // reached, so ShouldShow is true at once.
                while (next + interval <= DateTime.Now.TimeOfDay)
                    next += interval;
            }

            SetNext(next);
        }

        public void SetToShowing()
        {
            var interval = TimedReminder.Interval ?? TimeSpan.Zero;
            // Without a positive interval the reminder shows once and is then cleared.
            if (interval <= TimeSpan.Zero || !NextTimeToShow.HasValue)
            {
                NextTimeToShow = null;
                return;
            }

            var next = NextTimeToShow.Value + interval;
            while (next <= DateTime.Now.TimeOfDay)
                next += interval;
            SetNext(next);
        }

        public void SetAsSeen() => Seen = true;

        void SetNext(TimeSpan next)
        {
            // A slot past ToTime gives null, so ShouldShow stays false.
            NextTimeToShow = TimedReminder.ToTime.HasValue && next > TimedReminder.ToTime.Value ? (TimeSpan?)null : next;
        }
    }
}
