/*
 * UI hooks for a rate counter: started, stopped and cancelled states, timer text in an RGB colour,
 * a count label and control of a local notification.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public interface ITargetRateStrategy
    {
        void UpdateTimerLabels(string text, int r, int g, int b);

        void StartedState();

        void StoppedState();

        void CancelledState();

        void CancelLocalNotification();

        void ScheduleLocalNotification();

        void UpdateCountLabel(int i);
    }
}
