/*
 * Persisted video entry for a student case, storing a UTC timestamp and a minute offset from which
 * LocalTime is derived, plus a ReadyToSync flag.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Video : Entity<Video>
    {
        private DateTime _timestamp;

        [PrimaryKeyAttribute]
        public Guid Id { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid? TherapistId { get; set; }
        public DateTime TimeStampUtc
        {
            get { return _timestamp; }
            set
            {
                // Local-kind values are converted to UTC before storing; other kinds are kept as
                // given.
                if (value.Kind == DateTimeKind.Local)
                {
                    value = value.ToUniversalTime();
                }
                _timestamp = value;
            }
        }
        public double TimeStampOffset { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool ReadyToSync { get; set; }

        [IgnoreAttribute]
        public DateTime LocalTime
        {
            get
            {
                // Adds TimeStampOffset as minutes, so 15:30 UTC with an offset of 60 gives 16:30.
                return TimeStampUtc.AddMinutes(TimeStampOffset);
            }
        }

        [Obsolete("This is no longer used, but still required for legacy devices to sync")]
        public DateTime TimeStamp { get; set; }
    }
}
