/*
 * Logs the upload of one video file as a Realm object, with a creation timestamp, an optional
 * status and error text. The public constructor stores each Guid in string form. Setters are
 * protected internal, so other code changes an entry only through UpdateStatus and UpdateError.
 */
using System;
using Realms;
using Newtonsoft.Json;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class VideoTransmissionLog : RealmObject
    {
        /// <summary>
        /// Status holds an int? rather than this enum, and this class does not map one to the
        /// other.
        /// </summary>
        public enum VideoSyncStatus
        {
            SyncHardwareSuccess,
            SyncHardwareInProgress,
            SyncHardwareFailed
        }

        public VideoTransmissionLog(Guid id, string fileName, Guid portalUserId, Guid studentCaseId, Guid organizationId, int? status, string title)
        {
            Id = id.ToString();
            FileName = fileName;
            // The timestamp is taken at construction, not passed in by the caller.
            TimeStampUTC = DateTimeOffset.UtcNow;
            PortalUserId = portalUserId.ToString();
            StudentCaseId = studentCaseId.ToString();
            OrganizationId = organizationId.ToString();
            Status = status;
            Title = title;
        }

        [Preserve]
        public VideoTransmissionLog()
        {
        }

        [PrimaryKey]
        [Preserve]
        public string Id { get; protected internal set; }

        /// <summary>
        /// FileName is indexed for lookups but, unlike Id, need not be unique.
        /// </summary>
        [Indexed]
        [Preserve]
        public string FileName { get; protected internal set; }

        [Preserve]
        public DateTimeOffset TimeStampUTC { get; protected internal set; }

        [Preserve]
        public string PortalUserId { get; protected internal set; }

        [Preserve]
        public string StudentCaseId { get; protected internal set; }

        [Preserve]
        public string OrganizationId { get; protected internal set; }

        [Preserve]
        public int? Status { get; protected internal set; }

        [Preserve]
        public string Title { get; protected internal set; }

        [Preserve]
        public string ErrorDescription { get; protected internal set; }

        /// <summary>
        /// Once the object is in a Realm, this must run inside a write transaction; it also cannot
        /// set Status back to null.
        /// </summary>
        public void UpdateStatus(int status)
        {
            Status = status;
        }

        public void UpdateError(string error)
        {
            ErrorDescription = error;
        }
    }
}
