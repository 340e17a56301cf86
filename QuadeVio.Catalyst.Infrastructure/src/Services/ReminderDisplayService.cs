/*
 * Holds the reminders to display. Each Reminder is wrapped in a ReminderItem whose next show time
 * is calculated at construction. Due items are those whose ShouldShow is true, and pushing them
 * calls SetToShowing on each one. A time-of-day throttle tells the caller when to check again, and
 * the caller must call UpdateLastRun after each check, because otherwise only the constructor sets
 * it.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class ReminderDisplayService
    {
        /// <summary>
        /// The number of seconds to wait between checks, added to the last check time in
        /// IsTimeToCheckForReminders.
        /// </summary>
        public int ReminderCheckDelay { get; set; } = 30;
        public List<ReminderItem> Reminders { get; set; } = new List<ReminderItem>();

        TimeSpan lastCheckTime;

        public ReminderDisplayService(IList<Reminder> reminders)
        {
            UpdateLastRun();

            // A null list leaves Reminders as the empty default.
            if (reminders != null)
            {
                Reminders = reminders.Select(x => new ReminderItem(x)).ToList();
            }

            foreach (var item in Reminders)
            {
                item.CalculateNextTimeToShow();
            }
        }

        public bool HasRemindersToDisplay
        {
            get
            {
                return RemindersToShow.Any();
            }
        }

        public IEnumerable<ReminderItem> RemindersToShow
        {
            get
            {
                return Reminders.Where(x => x.ShouldShow).ToList();
            }
        }

        public bool IsTimeToCheckForReminders
        {
            get
            {
                // With a last check at 10:00:00 and the default delay of 30, this becomes true
                // once the time of day passes 10:00:30.
                var now = DateTime.Now.TimeOfDay;
                var elapsed = now - lastCheckTime;
                if (elapsed < TimeSpan.Zero) { elapsed += TimeSpan.FromDays(1); }
                return elapsed.TotalSeconds > ReminderCheckDelay;
            }
        }

        public void UpdateLastRun()
        {
            lastCheckTime = DateTime.Now.TimeOfDay;
        }

        /// <summary>
        /// Returns the list of reminders ready to show and marks them as showing.
        /// </summary>
        /// <returns>The reminders that need to show.</returns>
        public List<ReminderItem> PushRemindersThatNeedToShow()
        {
            // RemindersToShow is rebuilt on each access, so the list marked and returned is a
            // second snapshot, not the one that Any tested.
            if (!RemindersToShow.Any()) { return new List<ReminderItem>(); }

            var remindersToShow = RemindersToShow.ToList();

            SetRemindersToShowing(remindersToShow);

            return remindersToShow;
        }

        private static void SetRemindersToShowing(IEnumerable<ReminderItem> remindersToPush)
        {
            foreach (var reminder in remindersToPush)
            {
                reminder.SetToShowing();
            }
        }
    }
}
