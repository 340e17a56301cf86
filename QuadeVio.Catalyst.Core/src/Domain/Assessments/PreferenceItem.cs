/*
 * Stores one named item that belongs to a preference as a SQLite row, indexed by its preference,
 * its student case and its IsDeleted flag.
 */
namespace QuadeVio.Catalyst.Domain.Assessments
{
    using System;
    using SQLite;

    public class PreferenceItem : Entity<PreferenceItem>
    {
        [PrimaryKey]
        public Guid PreferenceItemId { get; set; }

        [Indexed]
        public Guid PreferenceId { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }

        public string Name { get; set; }
    
        [Indexed]
        public bool IsDeleted { get; set; }

        public DateTime DateLastUpdated { get; set; }
    }
}
