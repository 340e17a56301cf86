/*
 * Persisted row keyed by SessionGroupId, holding a name, a separate boolean for each of the seven
 * weekdays, and an integer Count.
 */
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class VSessionGroup : Entity<VSessionGroup>
    {
        [SQLite.PrimaryKeyAttribute]
        public Guid SessionGroupId { get; set; }
        public string Name { get; set; }
        public bool RunMonday { get; set; }
        public bool RunTuesday { get; set; }
        public bool RunWednesday { get; set; }
        public bool RunThursday { get; set; }
        public bool RunFriday { get; set; }
        public bool RunSaturday { get; set; }
        public bool RunSunday { get; set; }
        public int Count { get; set; }
    }
}
