/*
 * Stores one filled-in response as a Realm object, keeping each related record both as an id
 * string and as a linked object property. The full constructor turns each Guid into its string
 * form and copies the other values. It leaves every linked object property null, so those links
 * exist only once other code assigns them. The empty constructor lets Realm build instances itself
 * when reading stored data.
 */
using System;
using System.ComponentModel;
using QuadeVio.Catalyst.RealmDomain.FormBuilder;
using Newtonsoft.Json;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    /// <summary>
    /// Keeps every member through linker trimming, so properties that only Realm touches are not
    /// removed when the app is linked.
    /// </summary>
    [Preserve(AllMembers = true, Conditional = false)]
    public class SoapNoteResponse : RealmObject
    {
        public SoapNoteResponse(Guid soapNoteResponseId, Guid soapNoteTemplateId, Guid organizationId, Guid formId,
            Guid studentCaseId, Guid portalUserId, Guid formResponseId, string therapistName,
            DateTimeOffset responseTimeStampUtc, DateTimeOffset dateLastUpdated, bool isDeleted, bool wasEnteredOnPortal,
            DateTimeOffset? startTimeUtc, DateTimeOffset? endTimeUtc)
        {
            // Guid.ToString() gives the 36-character hyphenated form, so any lookup by these ids
            // must use that same format to match.
            SoapNoteResponseId = soapNoteResponseId.ToString();
            SoapNoteTemplateId = soapNoteTemplateId.ToString();
            OrganizationId = organizationId.ToString();
            FormId = formId.ToString();
            StudentCaseId = studentCaseId.ToString();
            PortalUserId = portalUserId.ToString();
            FormResponseId = formResponseId.ToString();
            TherapistName = therapistName;
            ResponseTimeStampUtc = responseTimeStampUtc;
            DateLastUpdated = dateLastUpdated;
            IsDeleted = isDeleted;
            WasEnteredOnPortal = wasEnteredOnPortal;
            StartTimeUtc = startTimeUtc;
            EndTimeUtc = endTimeUtc;
        }

        /// <summary>
        /// Realm needs a public parameterless constructor to create the objects it loads from
        /// storage.
        /// </summary>
        [Preserve]
        public SoapNoteResponse()
        {

        }

        /// <summary>
        /// Primary key: each stored response needs a distinct id string.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string SoapNoteResponseId { get; set; }

        [Preserve]
        public string SoapNoteTemplateId { get; set; }
        [Preserve]
        public SoapNoteTemplates SoapNoteTemplate { get; set; }

        [Preserve]
        public string OrganizationId { get; set; }
        [Preserve]
        public Organization Organization { get; set; }

        [Preserve]
        public string FormId { get; set; }
        [Preserve]
        public Forms Form { get; set; }

        [Preserve]
        public string StudentCaseId { get; set; }
        [Preserve]
        public Student Student { get; set; }

        [Preserve]
        public string PortalUserId { get; set; }
        [Preserve]
        public User PortalUser { get; set; }

        [Preserve]
        public string FormResponseId { get; set; }
        [Preserve]
        public FormResponses FormResponse { get; set; }

        [Preserve]
        public System.DateTimeOffset ResponseTimeStampUtc { get; set; }

        [Preserve]
        public System.DateTimeOffset DateLastUpdated { get; set; }

        [Preserve]
        [DefaultValue(false)]
        public bool IsDeleted { get; set; }

        [Preserve]
        [DefaultValue(false)]
        public bool WasEnteredOnPortal { get; set; }

        [Preserve]
        public string TherapistName { get; set; }

        /// <summary>
        /// Both times are optional and null is stored as is; nothing here requires the start to
        /// come before the end.
        /// </summary>
        [Preserve]
        public System.DateTimeOffset? StartTimeUtc { get; set; }

        [Preserve]
        public System.DateTimeOffset? EndTimeUtc { get; set; }
    }
}
