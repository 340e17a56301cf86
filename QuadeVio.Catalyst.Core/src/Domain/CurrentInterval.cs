/*
 * Carries a snapshot of a partial interval timer, built by PartialIntervalSession.CurrentInterval
 * and handed to callers.
 */
namespace QuadeVio.Catalyst.Domain
{
    public struct CurrentInterval
    {
        /// <summary>
        /// Chaining to this() zero-initialises the struct first, so its auto-properties may be
        /// assigned inside the constructor.
        /// </summary>
        public CurrentInterval(double observe, double record, int intervalNumber, int totalDuration, bool recording, int remaining) : this()
        {
            ObserveSecondsLeft = observe;
            RecordSecondsLeft = record;
            IntervalNumber = intervalNumber;
            TotalDuration = totalDuration;
            Recording = recording;
            Remaining = remaining;
        }

        public double ObserveSecondsLeft { get; set; }
        public double RecordSecondsLeft { get; set; }
        public int IntervalNumber { get; set; }
        public int TotalDuration { get; set; }
        public bool Recording { get; set; }
        public int Remaining { get; set; }
    }
}
