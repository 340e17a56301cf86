/*
 * Runs the duration timer for one target: it starts, stops, clears and scores a timer kept in the
 * shared Timers registry under the target's id, and logs each action as a command. Display changes
 * go to the ITargetDurationStrategy passed to the constructor, which handles button states, labels
 * and notifications. The constructor loads a saved timer only when the registry has none for this
 * target. Initialize then refreshes the time text and button state before the handlers are used.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    using Domain;
    using Bootstrap;
    using Commands;
    using QuadeVio.Catalyst.Enums;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.Services.Syncing;

    public class TargetDurationStrategy : TargetStrategy, ITargetDurationStrategy
    {
        /// <summary>
        /// Receives every state, label and notification call; this class adds timer and command-log
        /// logic around it.
        /// </summary>
        private readonly ITargetDurationStrategy targetDurationStrategy;

        public TargetDurationStrategy(Target target, ITargetDurationStrategy targetDurationStrategy) : base(target)
        {
            this.targetDurationStrategy = targetDurationStrategy;
            LoadTimerFromDb();
        }

        private void LoadTimerFromDb()
        {
            // An existing timer in the registry is left as it is, so a timer already running for
            // this target is not reloaded from the database.
            if (!AppSingleton.Instance.Timers.Exists(target.TargetId))
            {
                AppSingleton.Instance.Timers.LoadFromDb(target.TargetId, target.DurationStartTime,
                    target.DurationEndTime);
            }
        }

        public void Initialize()
        {
            SetTimeText();
            CheckButtonStates();
        }

        /// <summary>
        /// The checks are not exclusive and run in order, so when several apply, the stopped state
        /// is applied last.
        /// </summary>
        private void CheckButtonStates()
        {
            if (target.ZeroedOutToday)
            {
                ZeroedOutState();
            }

            if (AppSingleton.Instance.Timers.IsTimerRunning(target.TargetId))
            {
                StartedState();
            }

            if (AppSingleton.Instance.Timers.IsTimerStopped(target.TargetId))
            {
                StoppedState();
            }
        }

        /// <summary>
        /// Each handler updates the view state first, then the timer, then the displayed time, and
        /// finally logs the matching command under the user's portal id and organization.
        /// </summary>
        public void StartPressed(object sender, EventArgs e)
        {
            StartedState();
            AppSingleton.Instance.Timers.StartTimer(target.TargetId);
            SetTimeText();

            var command = new StartTimer(target.TargetId, null);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        public void StoppedPressed(object sender, EventArgs e)
        {
            StoppedState();
            AppSingleton.Instance.Timers.StopTimer(target.TargetId);
            SetTimeText();

            // Stopping records the current local time, while StartTimer above is logged with null
            // as its second argument.
            var command = new StopTimer(target.TargetId, DateTime.Now);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        public void CancelPressed(object sender, EventArgs e)
        {
            CancelledState();
            AppSingleton.Instance.Timers.ClearTimer(target.TargetId);
            SetTimeText();

            var command = new ClearTimer(target.TargetId);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        public void ZeroOutPressed(object sender, EventArgs e) => Score(zeroOut: true);

        public void SavePressed(object sender, EventArgs e) => Score(zeroOut: false);

        /// <summary>
        /// Shows the time remaining as mm:ss, or the time past the target duration in parentheses
        /// with colour values 2, 68, 21. With a 300-second duration, 125 elapsed seconds leaves 175
        /// and shows 02:55, while 330 elapsed is 30 over and shows (00:30).
        /// </summary>
        public void SetTimeText()
        {
            var elapsedSeconds = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(target.TargetId);
            double totalSeconds;

            var isOverDuration = target.DurationInSeconds < elapsedSeconds;

            if (isOverDuration)
            {
                totalSeconds = elapsedSeconds - target.DurationInSeconds.Value;
            }
            else
            {
                totalSeconds = target.DurationInSeconds.Value - elapsedSeconds;
            }

            var minutes = Math.Floor(totalSeconds / 60);
            var seconds = totalSeconds % 60;

            if (isOverDuration)
            {
                var timerText = $"({minutes.ToString().PadLeft(2, '0')}:{seconds.ToString().PadLeft(2, '0')})";
                UpdateLabels(timerText, 2, 68, 21);
            }
            else
            {
                var timerText = $"{minutes.ToString().PadLeft(2, '0')}:{seconds.ToString().PadLeft(2, '0')}";
                UpdateLabels(timerText, 0, 0, 0);
            }
        }

        private void Score(bool zeroOut)
        {
            var time = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(target.TargetId);
            // Zeroing out records a duration of 0 whatever the timer shows.
            if (zeroOut) time = 0;

            var kind = TeachingService.Instance.SessionMode;
            if (target.Status == (int)TargetStatus.MasteredInMaintenanceDTP ||
                target.Status == (int)TargetStatus.Maintenance)
            {
                kind = SessionKind.DTP;
            }

            var recordDurationCommand = new RecordDuration(target.TargetId, user.PortalUserId, 
                                                           null, time, kind, student.TimeZoneOffset);

            // The timer is cleared and its ClearTimer command logged before the duration is
            // scored, so the registry no longer holds this target's timer once scoring runs.
            AppSingleton.Instance.Timers.ClearTimer(target.TargetId);
            var clearTimerCommand = new ClearTimer(target.TargetId);
            CommandLogService.Instance.AddToCommandLog(clearTimerCommand, user.PortalUserId, user.OrganizationId);

            // Duration results are always passed to the teaching service with true as the second
            // argument.
            TeachingService.Instance.ScoreTarget(recordDurationCommand, true);
            Platform.Console.WriteLine("Scored: " + time);
        }

        /// <summary>
        /// The remaining members pass calls straight through to the wrapped strategy.
        /// </summary>
        public void ZeroedOutState() => targetDurationStrategy.ZeroedOutState();

        public void StartedState() => targetDurationStrategy.StartedState();

        public void StoppedState() => targetDurationStrategy.StoppedState();

        public void UpdateLabels(string text, int r, int g, int b)
        {
            targetDurationStrategy.UpdateLabels(text, r, g, b);
        }

        public void CancelledState() => targetDurationStrategy.CancelledState();

        public void CancelLocalNotification()
        {
            targetDurationStrategy.CancelLocalNotification();
        }

        public void ScheduleLocalNotification()
        {
            targetDurationStrategy.ScheduleLocalNotification();
        }
    }
}
