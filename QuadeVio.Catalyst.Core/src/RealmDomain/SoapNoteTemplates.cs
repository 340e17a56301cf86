/*
 * Stores a named template as a Realm object tied to an organization and a form, each kept as an id
 * string beside a linked object property. The full constructor converts the Guids to strings and
 * sets the flags but leaves the linked objects null. The empty constructor is the one Realm uses
 * when loading.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using NodaTime;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{

    [Preserve(AllMembers = true, Conditional = false)]
    public class SoapNoteTemplates : RealmObject
    {
        public SoapNoteTemplates(Guid soapNoteTemplateId, Guid organizationId, Guid formId, string name, bool isDeleted,
            bool isArchived)
        {
            SoapNoteTemplateId = soapNoteTemplateId.ToString();
            OrganizationId = organizationId.ToString();
            FormId = formId.ToString();
            Name = name;
            IsDeleted = isDeleted;
            IsArchived = isArchived;
        }

        [Preserve]
        public SoapNoteTemplates()
        {
        }

        /// <summary>
        /// Primary key, holding the Guid string set by the full constructor; it must be unique
        /// across stored templates.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string SoapNoteTemplateId { get; set; }


        [Preserve]
        public Organization Organization { get; set; }

        [Preserve]
        public string OrganizationId { get; set; }

        [Preserve]
        public FormBuilder.Forms Form { get; set; }

        [Preserve]
        public string FormId { get; set; }

        [Preserve]
        public string Name { get; set; }

        [Preserve]
        [DefaultValue(false)]
        public bool IsDeleted { get; set; }

        [Preserve]
        [DefaultValue(false)]
        public bool IsArchived { get; set; }
    }
}
