/*
 * TimeRangeValidation checks once, in the constructor, that the end time of day is strictly later
 * than the start time of day.
 */
using System;

namespace QuadeVio.Catalyst.ValueObjects
{
    public class TimeRangeValidation
    {
        public TimeRangeValidation(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
            IsValid = true;

            ValidateRange();
        }

        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public bool IsValid { get; private set; }

        private void ValidateRange()
        {
            // Dates are ignored, so 23:00 to 01:00 on the next day is invalid, and equal times are
            // invalid too.
            if (EndTime.TimeOfDay <= StartTime.TimeOfDay)
            {
                IsValid = false;
            }
        }
    }
}
