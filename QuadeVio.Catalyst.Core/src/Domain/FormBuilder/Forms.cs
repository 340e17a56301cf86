/*
 * Stores one form definition as a SQLite row; MaxLength limits Name to 100 characters, and
 * IsDeleted is indexed.
 */
namespace QuadeVio.Catalyst.Domain.FormBuilder
{

    using System;
    using SQLite;

    public class Forms : Entity<Forms>
    {
        [PrimaryKey]
        public Guid FormId { get; set; }
        public Guid OrganizationId { get; set; }
        [MaxLength(100)]
        public string Name { get; set; }

        public DateTime DateLastUpdated { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }
        public bool IsPublished { get; set; }
        public string SecurityGroupsWithAccess { get; set; }
    }
}
