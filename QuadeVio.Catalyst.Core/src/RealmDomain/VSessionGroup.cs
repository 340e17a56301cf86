/*
 * Stores a named session group as a Realm object keyed by SessionGroupId, holding one run flag per
 * weekday and an integer Count.
 */
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class VSessionGroup : RealmObject
    {
        [Preserve]
        public VSessionGroup()
        {
        }

        [PrimaryKey]
        [Preserve]
        public string SessionGroupId { get; set; }

        [Preserve]
        public string Name { get; set; }

        /// <summary>
        /// Each weekday flag is set on its own, so any mix of days, including none, can be stored.
        /// </summary>
        [Preserve]
        public bool RunMonday { get; set; }

        [Preserve]
        public bool RunTuesday { get; set; }

        [Preserve]
        public bool RunWednesday { get; set; }

        [Preserve]
        public bool RunThursday { get; set; }

        [Preserve]
        public bool RunFriday { get; set; }

        [Preserve]
        public bool RunSaturday { get; set; }

        [Preserve]
        public bool RunSunday { get; set; }

        [Preserve]
        public int Count { get; set; }
    }
}
