/*
 * Persists a document or folder record in a Realm database, storing every identifier as a GUID
 * string and exposing unpersisted Guid views of those strings. The full constructor converts each
 * Guid argument with ToString, so a null parentId or checkedOutBy is stored as an empty string.
 * The nullable accessors turn that empty string back into null, while the non-nullable ones call
 * Guid.Parse directly and throw on an empty or null value, such as on an instance made by the
 * default constructor. MarkAsDownloaded and MarkAsDirty set and clear the single download flag.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(AllMembers = true)]
    public class Document : RealmObject
    {
        /// <summary>
        /// Default constructor.  This is needed for frameworks like FluentAssertions (used in tests).
        /// </summary>
        [Preserve]
        public Document() { }

        /// <summary>
        /// Leaves Student unset; only the StudentCaseId string is filled, so the Realm link must be
        /// assigned separately.
        /// </summary>
        public Document(Guid documentId, Guid? parentId, Guid studentCaseId, string name, string description, Guid createdBy, DateTimeOffset createdDate, Guid? checkedOutBy, bool isDeleted, DateTimeOffset? dateLastUpdated, bool latestVersionDownloaded, bool isFolder, bool sendToDevice)
        {
            DocumentId = documentId.ToString();
            ParentId = parentId.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;
            Description = description;
            CreatedBy = createdBy.ToString();
            CreatedDate = createdDate;
            CheckedOutBy = checkedOutBy.ToString();
            IsDeleted = isDeleted;
            DateLastUpdated = dateLastUpdated;
            LatestVersionDownloaded = latestVersionDownloaded;
            IsFolder = isFolder;
            SendToDevice = sendToDevice;
        }

        /// <summary>
        /// Realm primary key, so each DocumentId string is unique in its table; the protected
        /// internal setter keeps code outside the assembly from changing it.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string DocumentId { get; protected internal set; }

        [Preserve]
        public string ParentId { get; protected internal set; }

        [Preserve]
        public string StudentCaseId { get; protected internal set; }

        [Preserve]
        public Student Student { get; protected internal set; }

        [Preserve]
        public string Name { get; protected internal set; }

        [Preserve]
        public string Description { get; protected internal set; }

        [Preserve]
        public string CreatedBy { get; protected internal set; }

        [Preserve]
        public DateTimeOffset CreatedDate { get; protected internal set; }

        [Preserve]
        public string CheckedOutBy { get; protected internal set; }

        /// <summary>
        /// Indexed in Realm to speed up queries that filter on the soft-delete flag.
        /// </summary>
        [Indexed]
        [Preserve]
        public bool IsDeleted { get; protected internal set; }

        [Preserve]
        public DateTimeOffset? DateLastUpdated { get; protected internal set; }

        [Preserve]
        public bool LatestVersionDownloaded { get; protected internal set; }

        [Preserve]
        public bool IsFolder { get; protected internal set; }

        [Preserve]
        public bool SendToDevice { get; protected internal set; }

        /// <summary>
        /// Ignored keeps these computed Guid views out of the Realm schema, and each call parses
        /// the stored string again.
        /// </summary>
        [Ignored]
        public Guid? CheckOutByGuid => string.IsNullOrEmpty(CheckedOutBy) ? (Guid?)null : Guid.Parse(CheckedOutBy);

        [Ignored]
        public Guid? ParentIdGuid => string.IsNullOrEmpty(ParentId) ? (Guid?)null : Guid.Parse(ParentId);

        [Ignored]
        public Guid CreatedByGuid => Guid.Parse(CreatedBy);

        [Ignored]
        public Guid DocumentIdGuid => Guid.Parse(DocumentId);

        [Ignored]
        public Guid StudentCaseIdGuid => Guid.Parse(StudentCaseId);

        public void MarkAsDownloaded()
        {
            LatestVersionDownloaded = true;
        }

        public void MarkAsDirty()
        {
            LatestVersionDownloaded = false;
        }
    }
}
