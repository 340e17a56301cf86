/*
 * Runs a timed rate target, keeping the target's timer, frequency count and time display in step
 * with the shared timer store and the command log. Every visual change is passed on to the
 * injected ITargetRateStrategy. Button handlers follow one order: set the visual state, change the
 * timer or count, redraw the time text, refresh the scrolling menu and record a command for the
 * current user and organization. Counts shown after scoring are re-read from the stored Target,
 * not computed here.
 */
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.DataAccess;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public class TargetRateStrategy : TargetStrategy, ITargetRateStrategy
    {
        /// <summary>
        /// Implementation that does the actual UI work; this class implements the same interface
        /// and delegates to it.
        /// </summary>
        private readonly ITargetRateStrategy targetRateStrategy;

        public TargetRateStrategy(Target target, ITargetRateStrategy targetRateStrategy) : base(target)
        {
            this.targetRateStrategy = targetRateStrategy;
            LoadTimerFromDb();
        }

        /// <summary>
        /// Restores the timer from the target's stored start and end times only when the store has
        /// no timer for this target, so an existing in-memory timer is not replaced.
        /// </summary>
        private void LoadTimerFromDb()
        {
            if (!AppSingleton.Instance.Timers.Exists(target.TargetId))
            {
                AppSingleton.Instance.Timers.LoadFromDb(target.TargetId, target.DurationStartTime,
                    target.DurationEndTime);
                TeachingService.Instance.RefreshScrollingMenu();
            }
        }

        public void Initialize()
        {
            SetTimeText();
            CheckButtonStates();
        }

        /// <summary>
        /// The two checks are independent: when neither holds the visuals are left as they are, and
        /// when both hold StoppedState runs last.
        /// </summary>
        public void CheckButtonStates()
        {
            if (AppSingleton.Instance.Timers.IsTimerRunning(target.TargetId))
            {
                StartedState();
            }

            if (AppSingleton.Instance.Timers.IsTimerStopped(target.TargetId))
            {
                StoppedState();
            }
        }

        public void CancelledState()
        {
            targetRateStrategy.CancelledState();
        }

        public void StartedState()
        {
            targetRateStrategy.StartedState();
        }

        public void StoppedState()
        {
            targetRateStrategy.StoppedState();
        }

        /// <summary>
        /// Shows the time left until DurationInSeconds, or the overrun in parentheses once elapsed
        /// exceeds it. With duration 120 and elapsed 45 the display is 01:15 in color (0, 0, 0);
        /// with elapsed 150 it is (00:30) in color (2, 68, 21). A null duration counts as 0, so any
        /// elapsed time shows as an overrun.
        /// </summary>
        public void SetTimeText()
        {
            var elapsedSeconds = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(target.TargetId);

            var durationInSeconds = target.DurationInSeconds ?? 0;

            double timeValue;
            bool timeOver;

            if (durationInSeconds < elapsedSeconds)
            {
                timeValue = elapsedSeconds - durationInSeconds;
                timeOver = true;
            }
            else
            {
                timeValue = durationInSeconds - elapsedSeconds;
                timeOver = false;
            }

            var min = Math.Floor(timeValue / 60);
            var sec = timeValue % 60;

            if (timeOver)
            {
                var txt = string.Format("({0}:{1})", min.ToString().PadLeft(2, '0'), sec.ToString().PadLeft(2, '0'));
                UpdateTimerLabels(txt, 2, 68, 21);
            }
            else
            {
                var txt = string.Format("{0}:{1}", min.ToString().PadLeft(2, '0'), sec.ToString().PadLeft(2, '0'));
                UpdateTimerLabels(txt, 0, 0, 0);
            }
        }

        public void UpdateTimerLabels(string text, int r, int g, int b)
        {
            targetRateStrategy.UpdateTimerLabels(text, r, g, b);
        }

        #region Interface Implementation

        /// <summary>
        /// Resets the timer and count, redraws the time, then records ClearTimer after the
        /// ResetRateData command logged by the reset.
        /// </summary>
        public void CancelPressed(object sender, EventArgs e)
        {
            CancelledState();
            ResetControlsAndData();
            SetTimeText();

            var command = new ClearTimer(target.TargetId);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        public void StopPressed(object sender, EventArgs e)
        {
            StoppedState();
            AppSingleton.Instance.Timers.StopTimer(target.TargetId);
            SetTimeText();
            TeachingService.Instance.RefreshScrollingMenu();

            var command = new StopTimer(target.TargetId, DateTime.Now);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        /// <summary>
        /// The reset clears any old timer before the new one starts. A duration of 0 or null gives
        /// no end time; otherwise the end is now plus the duration, so 60 seconds from now for a
        /// 60-second target.
        /// </summary>
        public void StartPressed(object sender, EventArgs e)
        {
            StartedState();
            ResetControlsAndData();

            var durationInSeconds = target.DurationInSeconds ?? 0;
            DateTime? endTime = durationInSeconds != 0 ? DateTime.Now.AddSeconds(durationInSeconds) : new DateTime?();

            AppSingleton.Instance.Timers.StartTimer(target.TargetId, endTime);
            SetTimeText();
            TeachingService.Instance.RefreshScrollingMenu();

            var command = new StartTimer(target.TargetId, endTime);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        /// <summary>
        /// Zeroes the local count and label at once and logs ResetRateData so the reset is also
        /// recorded in the command log.
        /// </summary>
        private void ResetControlsAndData()
        {
            AppSingleton.Instance.Timers.ClearTimer(target.TargetId);

            var resetRateDataCommand = new ResetRateData(target.TargetId);
            CommandLogService.Instance.AddToCommandLog(resetRateDataCommand, user.PortalUserId, user.OrganizationId);

            target.FrequencyCount = 0;
            UpdateCountLabel(0);
        }

        public void UpdateCountLabel(int i)
        {
            targetRateStrategy.UpdateCountLabel(i);
        }

        public void CancelLocalNotification()
        {
            targetRateStrategy.CancelLocalNotification();
        }

        public void ScheduleLocalNotification()
        {
            targetRateStrategy.ScheduleLocalNotification();
        }
        /// <summary>
        /// Elapsed time is read before the timer is cleared, and the count comes from the stored
        /// Target, not the local copy. Targets with status NotSupported or CorrectIndependent are
        /// scored as Probe whatever the session mode.
        /// </summary>
        public void SavePressed(object sender, EventArgs e)
        {
            var elapsedTime = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(target.TargetId);
            var sessionKind = TeachingService.Instance.SessionMode;
            if (target.Status == (int)ProgramTrialStatus.NotSupported || target.Status == (int)ProgramTrialStatus.CorrectIndependent)
            {
                sessionKind = SessionKind.Probe;
            }
            var entity = AppSingleton.Repository.Session.Get<Target>(target.TargetId);
            var command = new RecordTargetFluency(target.TargetId,
               user.PortalUserId,
               null,
               elapsedTime,
               entity.FrequencyCount,
               sessionKind,
               student.TimeZoneOffset);
            TeachingService.Instance.ScoreTarget(command, true);
            AppSingleton.Instance.Timers.ClearTimer(target.TargetId);
            Platform.Console.WriteLine("Scored: " + elapsedTime);
        }

        public void IncreasePressed(object sender, EventArgs e)
        {
            Score(true);
        }

        public void DecreasePressed(object sender, EventArgs e)
        {
            Score(false);
        }

        public void RefreshCountFromDB()
        {
            var entity = AppSingleton.Repository.Session.Get<Target>(target.TargetId);
            target.FrequencyCount = entity.FrequencyCount;
            UpdateCountLabel(target.FrequencyCount);
        }

        /// <summary>
        /// Logs the increase or decrease as a command, then reloads FrequencyCount from the stored
        /// Target for the label instead of changing it here.
        /// </summary>
        void Score(bool increasse)
        {
            var increaseDecreaseRate = new IncreaseDecreaseRate(target.TargetId, increasse);
            CommandLogService.Instance.AddToCommandLog(increaseDecreaseRate, user.PortalUserId, user.OrganizationId);
            var entity = AppSingleton.Repository.Session.Get<Target>(target.TargetId);
            target.FrequencyCount = entity.FrequencyCount;
            UpdateCountLabel(target.FrequencyCount);
            TeachingService.Instance.RefreshScrollingMenu();
        }

        #endregion
    }
}
