/*
 * Enumerates input control kinds: date, time, interval, spinner and text.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public enum ControlType
    {
        Date, 
        Time,
        Interval, 
        Spinner,
        Text
    }
}
