/*
 * UI hook with one operation that refreshes the reminder display.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
   public interface IReminderStrategy
    {
        void UpdateDisplay();
    }
}
