/*
 * Stores the sync registration for one organization: its site, the user it is registered to, the
 * last sync and attempt times, the latest version seen and a student sync setting. UpdateSyncDate
 * stamps both sync times with the current local time.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(true, false)]
    public class Registration : RealmObject
    {

        public Registration(Guid organizationId, Site site, DateTimeOffset lastSyncDate, int latestVersion, DateTimeOffset lastSyncAttempt, int syncIndividualStudents, Guid registerToUser, Guid siteId)
        {
            OrganizationId = organizationId.ToString();
            Site = site;
            LastSyncDate = lastSyncDate;
            LatestVersion = latestVersion;
            LastSyncAttempt = lastSyncAttempt;
            SyncIndividualStudents = syncIndividualStudents;
            RegisteredToUser = registerToUser.ToString();
            SiteId = siteId.ToString();
        }

        [Preserve]
        public Registration()
        {
        }

        /// <summary>
        /// The organization id is the primary key, so a realm holds at most one registration per
        /// organization.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string OrganizationId { get; set; }

        [Preserve]
        public string SiteId { get; set; }

        [Preserve]
        public Site Site { get; set; }

        [Preserve]
        public DateTimeOffset LastSyncDate { get; set; }

        [Preserve]
        public DateTimeOffset? LastRunDate { get; set; }

        [Preserve]
        public int LatestVersion { get; set; }

        [Preserve]
        public DateTimeOffset LastSyncAttempt { get; set; }

        [Preserve]
        public int SyncIndividualStudents { get; set; }

        [Preserve]
        public string RegisteredToUser { get; set; }

        /// <summary>
        /// Reads DateTimeOffset.Now twice, so the two stamps can differ by a few ticks. On an
        /// object managed by a realm, this must run inside a write transaction.
        /// </summary>
        public void UpdateSyncDate()
        {
            LastSyncDate = DateTimeOffset.Now;
            LastSyncAttempt = DateTimeOffset.Now;
        }
    }
}
