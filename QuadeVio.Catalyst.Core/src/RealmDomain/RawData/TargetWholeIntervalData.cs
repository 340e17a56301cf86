/*
 * Records an exhibited flag for one numbered interval of a session. It links straight to Target
 * and User objects instead of storing their ids as strings. All setters are public, and no
 * constructor sets them.
 */
using QuadeVio.Catalyst.RealmDomain.RawData;
using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    [Preserve(AllMembers = true)]
    public class TargetWholeIntervalData : RealmObject
    {

        [Preserve(AllMembers = true)]
        public TargetWholeIntervalData() { }

        [PrimaryKey]
        public string WholeIntervalDataId { get; set; }

        public Target Target { get; set; }

        public User Therapist { get; set; }

        public bool HasExhibited { get; set; }

        public int IntervalNumber { get; set; }

        public string SessionId { get; set; }

        public DateTimeOffset? SessionStart { get; set; }

        public DateTimeOffset? SessionEnd { get; set; }
    }
}
