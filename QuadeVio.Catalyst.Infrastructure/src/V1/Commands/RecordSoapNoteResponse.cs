/*
 * Builds a note response from ids and a time supplied by the caller, starting with an empty answer
 * list that AddResponseAnswer extends.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordSoapNoteResponse : BaseCommand, ICommand
    {
        public Guid SoapNoteResponseId { get; private set; }
        public Guid SoapNoteTemplateId { get; private set; }
        public Guid OrganizationId { get; private set; }
        public Guid FormId { get; private set; }
        public Guid StudentCaseId { get; private set; }
        public Guid PortalUserId { get; private set; }
        public DateTime ResponseTimeStampUtc { get; private set; }
        public IList<AddFormResponseAnswer> FormResponseAnswers { get; private set; }
        public Guid FormResponseId { get; private set; }
        public string TherapistName { get; private set; }
        public string AccessToken { get; private set; }
        public bool WasEnteredOnPortal { get; private set; }

        public RecordSoapNoteResponse(Guid soapNoteResponseId, Guid soapNoteTemplateId, Guid organizationId, Guid formId, Guid studentCaseId, Guid portalUserId, DateTime responseTimeStampUtc, string therapistName, bool wasEnteredOnPortal)
        {
            SoapNoteResponseId = soapNoteResponseId;
            SoapNoteTemplateId = soapNoteTemplateId;
            OrganizationId = organizationId;
            FormId = formId;
            StudentCaseId = studentCaseId;
            PortalUserId = portalUserId;
            ResponseTimeStampUtc = responseTimeStampUtc;
            // The list cannot be replaced from outside, and AddResponseAnswer appends in call
            // order without checking for duplicates or nulls.
            FormResponseAnswers = new List<AddFormResponseAnswer>();
            // Starts as Guid.Empty, and with a private setter nothing in this class changes it;
            // the same holds for AccessToken below.
            FormResponseId = default(Guid);
            TherapistName = therapistName;
            AccessToken = "";
            WasEnteredOnPortal = wasEnteredOnPortal;
        }

        public void AddResponseAnswer(AddFormResponseAnswer data)
        {
            FormResponseAnswers.Add(data);
        }

        /// <summary>
        /// Performs no checks, so empty ids and an empty answer list pass.
        /// </summary>
        public void Validate()
        {

        }
    }   
}
