/*
 * Stores one named string parameter for a form entry as a SQLite row keyed by a Guid, tied to its
 * entry, form and answer type.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class FormEntryParameters : Entity<FormEntryParameters>
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid FormEntryId { get; set; }
        public Guid FormId { get; set; }
        public Guid FormAnswerTypeId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public DateTime DateLastUpdated { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }
    }
}
