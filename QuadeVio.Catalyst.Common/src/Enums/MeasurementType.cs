/*
 * Gives each measurement type its own bit so types can be combined, so Frequency | Duration is 9.
 * TotalDurationOfStudyActivity takes the next free bit.
 */
using System;
namespace QuadeVio.Catalyst.Enums
{
    [Flags]
    public enum MeasurementType
    {
        Unknown = 0,
        Frequency = 0x0000001,
        Interval = 0x0000002,
        Latency = 0x0000004,
        Duration = 0x0000008,
        Weighted = 0x0000010,
        TotalDurationOfStudyActivity = 0x0000020
    }
}
