/*
 * Plain data for a registration: organization, site and user ids, sync times, a version number and
 * the individual-student sync setting. Only LastRunDate may be null.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class RegistrationModel
    {
        public Guid OrgainizationId { get; set; }
        public Guid SiteId { get; set; }
        public Guid RegisteredToUser { get; set; }
        public DateTime LastSyncDate { get; set; }
        public DateTime LastSyncAttempt { get; set; }
        public DateTime? LastRunDate { get; set; }
        public int LatestVersion { get; set; }
        public int SyncIndividualStudents { get; set; }
    }
}
