using QuadeVio.Catalyst.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    /// <summary>
    /// Manages the reminder content. When the reminder is presented, content removed from the
    /// queue.
    /// </summary>
    public class DisplayManager
    {
        /// <summary>
        /// The following queue is a list of times for when reminders
        /// should display. NOTE: If the same reminder is scheduled more 
        /// than once, this list may be immediately depleted. See 
        /// SetReminderToDisplay() for more detail.
        /// </summary>
        private readonly IList<ReminderItem> scheduleQueue;

        /// <summary>
        /// When scheduling, contains the time of day of the last run.
        /// </summary>
        private TimeSpan lastRun;

        public IEnumerable<Reminder> Reminders { get; set; }

        public bool HasRemindersToDisplay => scheduleQueue.Where(ScheduledToShow).Count() > 0;

        public int UniqueRemindersToDisplay => scheduleQueue.Where(ScheduledToShow).GroupBy(x => x.Id).Count();

        private Func<ReminderItem, bool> ScheduledToShow => x => x.ShowAt <= lastRun;

        public int CurrentIndex { get; set; }

        public DisplayManager(IEnumerable<Reminder> reminders)
        {
            UpdateLastRun();
            Reminders = reminders;
            scheduleQueue = reminders != null
                ? Reminders.SelectMany(CalculateDisplayTime).ToList()
                : new List<ReminderItem>();
            SetReminderToDisplay();
        }

        public Reminder CurrentlyDisplayed()
        {
            return Reminders?.FirstOrDefault(x => x.ReminderId == SetReminderToDisplay());
        }

        private void UpdateLastRun()
        {
            lastRun = DateTime.Now.TimeOfDay;
        }

        /// <summary>
        /// Schedule the lastRun using the delaySeconds to determine next lastRun to run.
        /// </summary>
        /// <param name="delaySeconds">Seconds to wait after the last run.</param>
        /// <returns>False when the last run was updated, otherwise true.</returns>
        public bool ScheduleReminders(int delaySeconds = 30)
        {
            var newScheduleTime = TimeSpan.FromSeconds(lastRun.TotalSeconds + delaySeconds);

            var currentTime = DateTime.Now.TimeOfDay;
            if (currentTime < lastRun) currentTime += TimeSpan.FromDays(1);

            if (currentTime >= newScheduleTime)
            {
                UpdateLastRun();
                SetReminderToDisplay();
                return false;
            }

            return true;
        }

        public void UnregisterReminders()
        {
            scheduleQueue.Clear();
        }

        public Reminder DismissAndSetNext()
        {
            var finding = scheduleQueue.Where(x => x.Id == SetReminderToDisplay() && x.ShowAt <= lastRun).ToList();

            foreach (var item in finding)
            {
                scheduleQueue.Remove(item);
            }
				CurrentIndex = 0;

            return CurrentlyDisplayed();
        }

		/// <summary>
		/// Sets the reminder to display. NOTE: For a given reminder, the user may 
		/// elect to schedule a slew of reminders throughout the day. In this case,
		/// the scheduleQueue will be full of all reminder instances that will display
		/// at the correct scheduled time. This will cause a problem if they don't
		/// read them all immediately (i.e. all but the last instance will disappear
		/// when added to the SeenList). Instead, we want to group by the unique
		/// Reminder Id and only present the first one in a given set so the person
		/// has the ability to see the reminder. When it is dismissed, we remove
		/// the rest.
		/// </summary>
		/// <returns>The id of the reminder at the current index, or null.</returns>
		public Guid? SetReminderToDisplay()
        {
            var currentlyActiveReminders = scheduleQueue.Where(ScheduledToShow).GroupBy(x => x.Id);
            return currentlyActiveReminders.ElementAtOrDefault(CurrentIndex)?.Key;
        }

        private IEnumerable<ReminderItem> CalculateDisplayTime(Reminder reminder)
        {
            var now = DateTime.Now;
            var nowInTimeSpan = now.TimeOfDay;

            if (reminder.ToTime == reminder.FromTime && reminder.FromTime > lastRun)
            {
                yield return new ReminderItem(reminder.ReminderId, reminder.FromTime);
            }
            else if (lastRun >= reminder.FromTime && lastRun < reminder.ToTime)
            {
                if (reminder.Interval == null) yield break;

                var interval = Convert.ToInt32(reminder.Interval.GetValueOrDefault().TotalMinutes);
                if (interval == 0) yield break;

                var endInterval = (int)((reminder.ToTime.Value.TotalMinutes / interval) + 1);

                var startInterval = (int)((nowInTimeSpan.TotalMinutes / interval) + 1);
                for (var i = startInterval; i < endInterval; i++)
                {
                    yield return new ReminderItem(reminder.ReminderId, new TimeSpan(0, i * interval, 0));
                }
            }
        }

        public void Next()
        {
            var groups = scheduleQueue.Where(ScheduledToShow).GroupBy(x => x.Id);
            var max = groups.Count()-1;
            if (groups.ElementAtOrDefault(CurrentIndex) != null && CurrentIndex < max)
            {
                CurrentIndex += 1;
            }
            else
            {
                CurrentIndex = 0;
            }

            SetReminderToDisplay();
        }
    }
}
