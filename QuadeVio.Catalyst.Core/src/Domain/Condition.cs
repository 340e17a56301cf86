/*
 * Stores a condition as a SQLite row keyed by ConditionId, with a sort order, last-update time and
 * an indexed soft-delete flag.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Condition : Entity<Condition>
    {
        [PrimaryKey]
        public Guid ConditionId { get; set; }

        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public string Definition { get; set; }
        public int SortOrder { get; set; }

        public virtual DateTime DateLastUpdated { get; set; }


        [Indexed]
        public virtual bool IsDeleted { get; set; }
    }
}
