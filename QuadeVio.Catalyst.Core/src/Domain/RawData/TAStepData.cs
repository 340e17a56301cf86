/*
 * Stores one recorded result for a step of a target as a SQLite row. The timestamp is kept in UTC
 * with the client's offset in minutes beside it. LocalTime adds the two back together and is not
 * stored.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using Newtonsoft.Json;
    using SQLite;

    public class TAStepData : Entity<TAStepData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid DataId { get; set; }

        [Indexed]
        public Guid StepId { get; set; }

        [Indexed]
        public Guid TargetId { get; set; }

        public bool Correct { get; set; }

        public Guid? TherapistId { get; set; }

        public Guid? LocationId { get; set; }
        
        public Guid? PromptCodeId { get; set; }

        public string Abbreviation { get; set; }

        public DateTime TimeStampUtc
        {
            get
            {
                return _timestamp;
            }
            set
            {
                // Local values are converted to UTC; Utc and Unspecified values are stored
                // unchanged, and LocalTime then treats them as UTC.
                if (value.Kind == DateTimeKind.Local)
                    value = value.ToUniversalTime();
                _timestamp = value;
            }
        }
        public double TimeStampOffset { get; set; }
        public Guid? TrialId { get; set; }

        /// <summary>
        /// This is the actual date of the client.
        /// </summary>
        [Ignore]
        public DateTime LocalTime
        {
            // For example, 17:00 UTC with offset -300 gives 12:00; AddMinutes keeps the original
            // Kind.
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }

        [Obsolete("This is no longer used, but still required for legacy devices to sync")]
        public DateTime DateRecorded { get; set; }
    }
}
