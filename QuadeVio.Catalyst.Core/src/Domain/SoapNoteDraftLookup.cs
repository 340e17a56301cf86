/*
 * Stores a lookup row for a SOAP note draft, indexed so it can be searched by therapist, response
 * or student case.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{

    public class SoapNoteDraftLookup : Entity<SoapNoteDraftLookup>
    {
        public SoapNoteDraftLookup()
        {
            // Runs before any object initializer, so a caller or deserializer that sets
            // DateLastUpdated afterwards replaces this timestamp.
            DateLastUpdated = DateTime.UtcNow;
        }
       
        [PrimaryKey]
        public Guid LookupId { get; set; }

        [Indexed]
        public Guid TherapistId { get; set; }

        [Indexed]
        public Guid SoapNoteResponseId { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }

        public Guid SoapNoteTemplateId { get; set; }
        public Guid FormId { get; set; }
        public Guid DraftId { get; set; }
        public DateTime ResponseTimeUTC { get; set; }
        public string TherapistName { get; set; }
        public DateTime DateLastUpdated { get; set; }        
    }
}
