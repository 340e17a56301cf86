/*
 * Upserts a SoapNoteDraftLookup by LookupId. An existing lookup is reused, otherwise a new one is
 * created with that id; in both cases every other field is overwritten from the command before
 * saving.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class SaveSoapNoteDraftHandler : BaseCommandHandler<SaveSoapNoteDraftLookup>
	{
		public SaveSoapNoteDraftHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(SaveSoapNoteDraftLookup command)
		{
            //	Using Get so it returns null
            var draftLookup = Session.Get<SoapNoteDraftLookup>(command.LookupId) ?? new SoapNoteDraftLookup
            {
                LookupId = command.LookupId,
            };

            draftLookup.TherapistId = command.TherapistId;
            draftLookup.SoapNoteResponseId = command.SoapNoteResponseId;
            draftLookup.DraftId = command.DraftId;
            draftLookup.StudentCaseId = command.StudentCaseId;
            draftLookup.ResponseTimeUTC = command.ResponseTimeUTC;
            draftLookup.TherapistName = command.TherapistName;
            // DateLastUpdated takes the server's current UTC time rather than a time from the
            // command, so it marks when this save ran.
            draftLookup.DateLastUpdated = DateTime.UtcNow;
            draftLookup.FormId = command.FormId;
            draftLookup.SoapNoteTemplateId = command.SoapNoteTemplateId;

            Session.Save(draftLookup);
		}

	}
}
