/*
 * A condition with its name, abbreviation, definition, sort order, last update time and deleted
 * flag.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class ConditionModel
    {
        public Guid ConditionId { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public string Definition { get; set; }
        public int SortOrder { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
