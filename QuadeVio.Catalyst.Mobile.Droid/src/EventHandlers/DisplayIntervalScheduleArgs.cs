/*
 * Carries no data; handlers learn only that the event fired.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class DisplayIntervalScheduleArgs
    {
        public DisplayIntervalScheduleArgs()
        {
        }
    }
}
