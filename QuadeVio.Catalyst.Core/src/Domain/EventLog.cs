/*
 * Records one logged command per SQLite row under an auto-incremented key, with realm, device,
 * timestamp and UTC offset; it does not derive from Entity.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class EventLog
    {
        public EventLog()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public Guid RealmId { get; set; }
        public string CommandType { get; set; }
        public string DeviceId { get; set; }
        public string CommandText { get; set; }
        public DateTime TimeStamp { get; set; }
        public long UTCOffset { get; set; }
    }
}
