/*
 * Stores the device registration as a SQLite row keyed by OrgainizationId, with site, registered
 * user, version and sync dates.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Registration : Entity<Registration>
    {
        [PrimaryKey]
        public Guid OrgainizationId { get; set; }
        public Guid SiteId { get; set; }
        public DateTime LastSyncDate { get; set; }
        public DateTime? LastRunDate { get; set; }
        public int LatestVersion { get; set; }
        public DateTime LastSyncAttempt { get; set; }
		public int SyncIndividualStudents { get; set; }
		public Guid RegisteredToUser { get; set; }
    }
}
