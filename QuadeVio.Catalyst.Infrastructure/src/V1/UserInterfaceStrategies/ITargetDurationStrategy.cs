/*
 * UI hooks for a duration timer: zeroed, started, stopped and cancelled states, label text with an
 * RGB colour, and scheduling or cancelling a local notification.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public interface ITargetDurationStrategy
    {
        void ZeroedOutState();

        void CancelledState();

        void StartedState();

        void StoppedState();

        void UpdateLabels(string text, int r, int g, int b);

        void ScheduleLocalNotification();

        void CancelLocalNotification();
    }
}
