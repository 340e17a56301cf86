/*
 * Stores one quantity count for a target as a SQLite row. The timestamp is normalized to UTC, and
 * the client's offset in minutes is kept beside it for LocalTime.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    public class TargetQuantityData : Entity<TargetQuantityData>
    {
        DateTime _timestamp;
        /// <summary>
        /// Each new instance gets a fresh key, so a record can be identified before it is saved;
        /// sqlite-net overwrites the key with the stored value when it reads rows back.
        /// </summary>
        public TargetQuantityData()
        {
            TargetDataId = Guid.NewGuid();
        }

        [PrimaryKey]
        public Guid TargetDataId { get; set; }

        /// <summary>
        /// The Id of the Target in CatalystForms for this study/form
        /// </summary>
        [Indexed]
        public Guid TargetId { get; set; }

        public Guid TherapistId { get; set; }

        public int SessionKind { get; set; }

        public int Quantity { get; set; }

        public DateTime TimeStampUtc
        {
            get
            {
                return _timestamp;
            }
            set
            {
                // Local values become UTC; Utc and Unspecified values are kept as they are.
                if (value.Kind == DateTimeKind.Local)
                    value = value.ToUniversalTime();
                _timestamp = value;
            }
        }
        public double TimeStampOffset { get; set; }
        public Guid? LocationId { get; set; }

        /// <summary>
        /// This is the actual date of the client.
        /// </summary>
        [Ignore]
        public DateTime LocalTime
        {
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }

        [Obsolete("This is no longer used, but still required for legacy devices to sync")]
        public DateTime TimeStamp { get; set; }
    }
}
