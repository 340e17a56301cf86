/*
 * UI hooks a student notebook screen implements: scoring, skipping and undoing targets, playing
 * sounds, momentary screens keyed by Guid, manual target display and interval schedules.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public interface IStudentNotebookStrategy
    {
        /// <summary>
        /// Receives the score as a command object plus a flag marking whether the response was
        /// independent.
        /// </summary>
        void ScoreTarget(ICommand scoreCommand, bool independentResponse);
        void SkipTarget();
        void SkipProgram();
        void UndoTarget(System.Guid targetId);
        void RefreshScrollingMenu();
        void PlayShortSound();
        void PlayLongSound();
        void ShowMomentaryScreen(System.Guid key);
        /// <summary>
        /// Start and stop take the same Guid key, so a momentary started here is stopped by passing
        /// that key; the interval is an int.
        /// </summary>
        void StartMomentary(System.Guid key, int interval);
        void StopMomentary(System.Guid key);
        void ManuallyDisplayTarget(Target[] target);
        void ToggleLeft();
        void DisplayIntervalSchedule(IntervalSchedule intervalSchedule);
    }
}
