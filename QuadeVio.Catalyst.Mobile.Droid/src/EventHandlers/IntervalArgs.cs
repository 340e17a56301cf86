/*
 * Carries a chosen interval as text and as total seconds. TotalSeconds and CancelIntervalSelection
 * have public setters, so handlers can change them after construction.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class IntervalArgs
    {
        public string SelectedInterval { get; private set; }
        public int TotalSeconds { get; set; }
        public bool CancelIntervalSelection { get; set; }

        public IntervalArgs(string interval, int totalSeconds, bool cancelSelection)
        {
            TotalSeconds = totalSeconds;
            SelectedInterval = interval;
            CancelIntervalSelection = cancelSelection;
        }
    }
}
