/*
 * Stores one item's result in a preference assessment session as a SQLite row, indexed by item and
 * by preference so both lookups are direct.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// A result for one item in a preference assessment session.
    /// </summary>
    public class PreferenceItemData : Entity<PreferenceItemData>
    {
        [PrimaryKey]
        public Guid PreferenceItemDataId { get; set; }

        [Indexed]
        public Guid PreferenceItemId { get; set; }

        [Indexed]
        public Guid PreferenceId { get; set; }

        public Guid SessionId { get; set; }

        public string ItemName { get; set; }

        public int? SessionIndex { get; set; }

        /// <summary>
        /// An int rather than MeasurementType, so the flag value is stored as its number.
        /// </summary>
        public int Measurement { get; set; }

        public int? Value { get; set; }

        /// <summary>
        /// Nullable like Value, so a result with no timing holds null rather than zero.
        /// </summary>
        public TimeSpan? Duration { get; set; }

        public bool IsComplete { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
