/*
 * Stores per-organization settings as one SQLite row keyed by OrganizationId, including logo,
 * username prefix, account status and sync options.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Organization : Entity<Organization>
    {
        [PrimaryKey]
        public Guid OrganizationId { get; set; }
        public string CustomDeviceLogo { get; set; }
        public bool IsUsingTeachingSessions { get; set; }
        public bool IsSyncingDocuments { get; set; }
        public int SyncIndividualStudents { get; set; }
        public string UsernamePrefix { get; set; }
        public int AccountStatus { get; set; }
    }
}
