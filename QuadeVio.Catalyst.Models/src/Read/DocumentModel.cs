/*
 * A document or folder record of a student, with its creator, dates, checkout holder and download
 * flags.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class DocumentModel
    {
        public Guid DocumentId { get; set; }
        /// <summary>
        /// Nullable, so an entry may have no parent.
        /// </summary>
        public Guid? ParentId { get; set; }
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        /// <summary>
        /// Nullable; null when no checkout holder is recorded.
        /// </summary>
        public Guid? CheckedOutBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset? DateLastUpdated { get; set; }
        public bool LatestVersionDownloaded { get; set; }
        public bool IsFolder { get; set; }
        public bool SendToDevice { get; set; }
    }
}
