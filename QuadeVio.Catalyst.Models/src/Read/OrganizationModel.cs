/*
 * Plain settable properties of an organization, keyed by OrganizationId; the flags and integer
 * codes carry no logic or validation here.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class OrganizationModel
    {
        public Guid OrganizationId { get; set; }
        public int AccountStatus { get; set; }
        public int SyncIndividualStudents { get; set; }
        public string CustomDeviceLogo { get; set; }
        public string UsernamePrefix { get; set; }
        public bool IsSyncingDocuments { get; set; }
        public bool IsUsingTeachingSessions { get; set; }
    }
}
