/*
 * Stores a SOAP note template linked to a form within an organization; both ids are indexed, and a
 * template can be flagged deleted or archived separately.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class SoapNoteTemplates : Entity<SoapNoteTemplates>
    {
        [PrimaryKey]
        public Guid SoapNoteTemplateId { get; set; }        

        [Indexed]
        public Guid OrganizationId { get; set; }

        [Indexed]
        public Guid FormId { get; set; }

        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsArchived { get; set; }
    }
}
