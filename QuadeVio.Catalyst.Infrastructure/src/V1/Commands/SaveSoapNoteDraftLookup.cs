/*
 * Stores the ids linking a soap note draft to its response, student case, form, template and
 * therapist, with the therapist's name and a response time read from the UTC clock at
 * construction. Every id is supplied by the caller, none is generated here, and Validate accepts
 * all values.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	// [not delivered to server]
	public class SaveSoapNoteDraftLookup : BaseCommand, ICommand
	{
		public Guid LookupId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid SoapNoteResponseId { get; private set; }
		public Guid StudentCaseId { get; private set; }	
		public Guid DraftId { get; private set; }
		public Guid SoapNoteTemplateId { get; private set; }
		public Guid FormId { get; private set; }
		public DateTime ResponseTimeUTC { get; private set;}
		public string TherapistName { get; private set; }

		public SaveSoapNoteDraftLookup(
			Guid lookupId,
			Guid therapistId, 
			Guid soapNoteResponseId, 
			Guid draftId,
			Guid studentCaseId,
			Guid formId,
			Guid templateId,
			string therapistName
		)
		{
			TherapistId = therapistId;
			SoapNoteResponseId = soapNoteResponseId;
			DraftId = draftId;

			// This class sets the inherited SendToServer member to false, while the other commands
			// here set ShouldSendToServer instead.
			SendToServer = false;

			LookupId = lookupId;
			StudentCaseId = studentCaseId;
			ResponseTimeUTC = DateTime.UtcNow;
			TherapistName = therapistName;

			FormId = formId;
			SoapNoteTemplateId = templateId;
		}

		public void Validate() {}
	}
}
