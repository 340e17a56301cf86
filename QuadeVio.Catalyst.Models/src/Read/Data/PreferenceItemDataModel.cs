/*
 * Holds one preference item record for a session. It carries ids, the item name, an integer
 * measurement, an optional value and duration, and a completion flag. Its timestamp setter stores
 * Local times as UTC.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read.Data
{
    public class PreferenceItemDataModel
    {
        private DateTime _timestamp;
        public Guid PreferenceItemDataId { get; set; }
        public Guid PreferenceItemId { get; set; }
        public Guid PreferenceId { get; set; }
        public Guid SessionId { get; set; }
        public int SessionIndex { get; set; }
        public string ItemName { get; set; }
        public int Measurement { get; set; }
        public int? Value { get; set; }
        public TimeSpan? Duration { get; set; }
        public bool IsComplete { get; set; }

        public DateTime TimeStampUtc { get
            {
                return _timestamp;
            }
            set
            {
                // Only Local kind is converted. Utc and Unspecified values are kept unchanged. On
                // a machine at UTC+2, for example, a Local 10:00 is stored as 08:00 Utc.
                if (value.Kind == DateTimeKind.Local)
                {
                    value = value.ToUniversalTime();
                }
                _timestamp = value;
            } }
        public double TimeStampOffset { get; set; }

        public PreferenceItemDataModel()
        {
        }
    }
}
