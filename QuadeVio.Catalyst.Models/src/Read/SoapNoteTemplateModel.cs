/*
 * Plain data for a named SOAP note template of an organization, tied to a form, with archived and
 * deleted flags.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class SoapNoteTemplateModel
    {
        public Guid SoapNoteTemplateId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid FormId { get; set; }
        public string Name { get; set; }
        public bool IsArchived { get; set; }
        public bool IsDeleted { get; set; }
    }
}
