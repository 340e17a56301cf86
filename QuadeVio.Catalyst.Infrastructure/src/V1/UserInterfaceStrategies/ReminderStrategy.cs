/*
 * Pages a user through a student case's reminders. A DisplayManager built from the repository's
 * reminders tracks the current position, and drawing is delegated to the wrapped
 * IReminderStrategy.
 */
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
	public class ReminderStrategy : IReminderStrategy
	{
		IReminderStrategy reminderStrategy;

        public DisplayManager DisplayManager { get; set; }
		public ReminderStrategy(Guid studentCaseId, IReminderStrategy reminderStrategy)
		{
			DisplayManager = new DisplayManager(AppSingleton.Repository.GetReminders(studentCaseId));
			this.reminderStrategy = reminderStrategy;
		}

		public void UpdateDisplay()
		{
			reminderStrategy.UpdateDisplay();
		}

		public virtual void CheckForUpdate(object sender, EventArgs e)
		{
			// Passes 5 to ScheduleReminders; only when that returns false does it read
			// HasRemindersToDisplay, and it discards the result.
			if (!DisplayManager.ScheduleReminders(5))
			{
				_ = DisplayManager.HasRemindersToDisplay;
			}
		}

        public string PositionLabel
        {
            // CurrentIndex is shown plus one, so index 0 of 3 reads "RemindR+ 1 of 3".
            get { return $"RemindR+ {DisplayManager.CurrentIndex + 1} of {DisplayManager.UniqueRemindersToDisplay}"; }
        }

        public void NextItem(object sender, EventArgs e)
        {
            DisplayManager.Next();
            reminderStrategy.UpdateDisplay();
        }
    }
}

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
	/// <summary>
	/// Showing starts false, and Visible only ever sets it to true.
	/// </summary>
	public class ReminderItem
	{
		public Guid Id { get; protected set; }

		public TimeSpan ShowAt { get; protected set; }

		public bool Showing { get; protected set; }

		public ReminderItem(Guid id, TimeSpan showAt)
		{
			Id = id;
			ShowAt = showAt;
			Showing = false;
		}

		public void Visible()
		{
			Showing = true;
		}
	}
}
