using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    /// <summary>
    /// This timer is meant to track current time for sessions.
    /// </summary>
    public class Timer
    {
        public Guid Id { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public DateTime? AutomaticEndTime { get; set; }

        public Timer(Guid id, DateTime? startTime, DateTime? endTime)
        {
            Id = id;
            StartTime = startTime;
            EndTime = endTime;
        }
    }
}
