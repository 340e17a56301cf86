/*
 * Stores one entry of a form as a SQLite row keyed by FormEntryId, with sort order, required flag
 * and answer type; the form id, custom identifier and deletion flag are indexed.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class FormEntries : Entity<FormEntries>
    {
        [PrimaryKey]
        public Guid FormEntryId { get; set; }
        public int Type { get; set; }
        public string Text { get; set; }
        public Guid FormAnswerTypeId { get; set; }
        public int SortOrder { get; set; }
        public bool IsRequired { get; set; }
        public Guid OrganizationId { get; set; }

        [Indexed]
        public string CustomEntryIdentifier { get; set; }

        [Indexed]
        public Guid FormId { get; set; }
        public string FormAnswerName { get; set; }
        public DateTime DateLastUpdated { get; set; }
        /// <summary>
        /// Nullable, so it is empty while the entry has no deletion date.
        /// </summary>
        public DateTime? DateDeleted { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }
    }
}
