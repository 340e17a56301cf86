namespace QuadeVio.Catalyst.Domain
{
    // Names the Android screens use for the stored kind numbers (Behavior.DataType, Target.TargetKind).
    // Behavior.DataType: 0 frequency, 1 duration, 2 momentary time sampling, 3 partial interval, 4 frequency over a duration (rate).

    /// <summary>The behavior kinds a scrolling tally row can be: frequency, or a rate counted while the rate timer runs.</summary>
    public static class DataType
    {
        public const int Frequency = 0;
        public const int Duration = 4;
    }

    /// <summary>The behaviors measured by duration (each with its own timer).</summary>
    public static class ProgressDataType
    {
        public const int Duration = 1;
    }

    public enum DatumType
    {
        Frequency = 0,
        Duration = 1,
        FrequencyDuration = 4
    }

    public enum SlotSample
    {
        MomentaryTimeSampling = 2,
        PartialInterval = 3
    }

    public static class TargetKinds
    {
        public const int Trips = 6;
    }
}
