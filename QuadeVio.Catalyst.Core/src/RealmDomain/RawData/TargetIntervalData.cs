/*
 * Defines a Realm-persisted interval record that links a Target and a User object directly instead
 * of storing their ids. It has public setters and no constructor arguments, so callers fill in
 * every field after construction.
 */
using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    public class TargetIntervalData : RealmObject
    {
        [PrimaryKey]
        public string IntervalDataId { get; set; }
        public Target Target { get; set; }
        public User Therapist { get; set; }
        public bool HasExhibited { get; set; }
        public int IntervalNumber { get; set; }
        public int TargetKind { get; set; }
        public string SessionId { get; set; }
        public DateTimeOffset SessionStartUtc { get; set; }
        public DateTimeOffset SessionEndUtc { get; set; }
        public double TimeStampOffset { get; set; }

        public TargetIntervalData() { }
    }
}
