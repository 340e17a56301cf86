/*
 * One entry of a form, with its answer type, text, sort order and required flag.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class FormEntriesModel
    {
        public Guid FormEntryId { get; set; }
        public Guid FormId { get; set; }
        public Guid FormAnswerTypeId { get; set; }
        public Guid OrganizationId { get; set; }
        public int Type { get; set; }
        public int SortOrder { get; set; }
        public string Text { get; set; }
        public string CustomEntryIdentifier { get; set; }
        public string FormAnswerName { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// Nullable, and kept alongside the IsDeleted flag.
        /// </summary>
        public DateTime? DateDeleted { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
