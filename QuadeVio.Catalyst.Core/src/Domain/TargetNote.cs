/*
 * Persisted note linked to a target and a portal user, keeping its timestamp in UTC alongside a
 * minute offset from which LocalTime is computed.
 */
namespace QuadeVio.Catalyst.Domain
{
    using SQLite;
    using System;

    public class TargetNote : Entity<TargetNote>
    {
        private DateTime _timestamp;

        [PrimaryKeyAttribute]
        public Guid TargetNoteId { get; set; }

        public Guid TargetId { get; set; }

        public Guid PortalUserId { get; set; }

        public Guid? LocationId { get; set; }

        public string Text { get; set; }

        public DateTime TimeStampUtc
        {
            get { return _timestamp; }
            // Values of Local kind are converted to UTC; Utc and Unspecified values are stored
            // unchanged.
            set
            {
                if (value.Kind == DateTimeKind.Local)
                {
                    value = value.ToUniversalTime();
                }

                _timestamp = value;
            }
        }

        public double TimeStampOffset { get; set; }

        public DateTime DateLastUpdated { get; set; }

        public bool IsDeleted { get; set; }

        public Guid? SiteId { get; set; }

        [IgnoreAttribute]
        public DateTime LocalTime
        {
            // The offset is in minutes: 12:00 UTC with an offset of -300 gives 07:00.
            get
            {
                return TimeStampUtc.AddMinutes(TimeStampOffset);
            }
        }
    }
}
