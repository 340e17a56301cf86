using System;
using Realms;

namespace QuadeVio.Catalyst.Domain
{
    /// <summary>
    /// The journal of commands run on this device, kept in the event log realm.
    /// </summary>
    public class EventLogR : RealmObject
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string CommandType { get; set; }

        public string CommandText { get; set; }

        public string DeviceId { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        public long UTCOffset { get; set; }
    }
}
