/*
 * Stores one SOAP note response, tying together a template, form, form response, student case and
 * portal user with timing and deletion flags. Only SoapNoteResponseId has a mapping attribute.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class SoapNoteResponse : Entity<SoapNoteResponse>
    {
        [PrimaryKey]
        public Guid SoapNoteResponseId { get; set; }
        public Guid SoapNoteTemplateId { get; set; }        
        public Guid OrganizationId { get; set; }
        public Guid FormId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid PortalUserId { get; set; }
        public Guid FormResponseId { get; set; }
        public DateTime ResponseTimeStampUtc { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
        public bool WasEnteredOnPortal { get; set; }
        public string TherapistName { get; set; }
        /// <summary>
        /// Nullable, so a response can be stored without a recorded start or end time.
        /// </summary>
        public DateTime? StartTimeUtc { get; set; }
        public DateTime? EndTimeUtc { get; set; }        
    }
}
