/*
 * Stores one momentary observation for a target as a SQLite row; TimeStamp is saved exactly as
 * given, with no UTC conversion or offset.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    public class TargetMomentaryData : Entity<TargetMomentaryData>
    {
        [PrimaryKey]
        public Guid MomentaryDataId { get; set; }

        public Guid TargetId { get; set; }

        public Guid TherapistId { get; set; }

        public bool HasExhibited { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
