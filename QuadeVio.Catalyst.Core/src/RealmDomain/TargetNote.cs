/*
 * Stores a text note tied to a target as a Realm object. The parameterized constructor turns each
 * incoming Guid into a string before storing it. The parameterless constructor lets Realm create
 * instances when reading saved records.
 */
using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class TargetNote : RealmObject
    {
        public TargetNote(Guid targetNoteId, Guid targetId, Guid portalUserId, Guid? locationId, string text, double timestampOffset, DateTimeOffset dateLastUpdated, bool isDeleted, Guid? siteId)
        {
            TargetNoteId = targetNoteId.ToString();
            TargetId = targetId.ToString();
            PortalUserId = portalUserId.ToString();
            // When locationId is null, Nullable<Guid>.ToString() returns an empty string, so
            // LocationId becomes empty rather than null. SiteId below behaves the same way.
            LocationId = locationId.ToString();
            Text = text;
            TimeStampOffset = timestampOffset;
            DateLastUpdated = dateLastUpdated;
            IsDeleted = isDeleted;
            SiteId = siteId.ToString();
        }

        public TargetNote()
        {
        }

        [PrimaryKey]
        public string TargetNoteId { get; set; }
        /// <summary>
        /// The constructor fills only the string ids, so the Target, User and Site links stay unset
        /// until they are assigned separately.
        /// </summary>
        public Target Target { get; set; }
        public string TargetId { get; set; }
        public User User { get; set; }
        public string PortalUserId { get; set; }
        public string LocationId { get; set; }
        public string Text { get; set; }
        public double TimeStampOffset { get; set; }
        public DateTimeOffset DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
        public Site Site { get; set; }
        public string SiteId { get; set; }

    }
}
