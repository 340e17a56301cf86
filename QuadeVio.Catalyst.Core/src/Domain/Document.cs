/*
 * Stores a document or folder entry for a student case as a SQLite row keyed by DocumentId, with
 * an indexed case id and deletion flag.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Document : Entity<Document>
    {
		[PrimaryKey]
        public Guid DocumentId { get; set; }
		/// <summary>
		/// Nullable, so an entry may have no parent.
		/// </summary>
		public Guid? ParentId { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
		public string Description { get; set; }
		public Guid CreatedBy { get; set; }
		public DateTime CreatedDate { get; set; }
		/// <summary>
		/// Null when no one has the document checked out.
		/// </summary>
		public Guid? CheckedOutBy { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }
		public DateTime? DateLastUpdated { get; set; }
		public bool LatestVersionDownloaded { get; set; }
		public bool IsFolder { get; set; }

        public bool SendToDevice { get; set; }
	}
}
