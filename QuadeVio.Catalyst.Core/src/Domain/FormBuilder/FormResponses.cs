/*
 * Stores the header of one form response as a SQLite row, linking form, organization, student case
 * and therapist, with an optional UTC timestamp, an offset and a portal-entry flag.
 */
namespace QuadeVio.Catalyst.Domain.FormBuilder
{
    using System;
    using SQLite;

    public class FormResponses : Entity<FormResponses>
    {
        [PrimaryKey]
        public Guid FormResponseId { get; set; }
        public Guid FormId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid TherapistId { get; set; }
        public DateTime? ResponseTimeStampUtc { get; set; }
        public double? ResponseTimeStampOffset { get; set; }
        public bool WasEnteredOnPortal { get; set; }
    }
}
