/*
 * Saves a form response, then its answers. The FormResponses row is copied from the command and
 * saved first; then each supplied answer becomes a FormResponseAnswers row with a newly generated
 * id.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordFormResponseHandler : BaseCommandHandler<RecordFormResponse>
    {
        public RecordFormResponseHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordFormResponse cmd)
        {
            var response = new FormResponses
            {
                FormResponseId = cmd.FormResponseId,
                OrganizationId = cmd.OrganizationId,
                FormId = cmd.FormId,
                StudentCaseId = cmd.StudentCaseId,
                TherapistId = cmd.TherapistId,
                ResponseTimeStampOffset = cmd.ResponseTimeStampOffset,
                ResponseTimeStampUtc = cmd.ResponseTimeStampUtc
            };

            Session.Save(response);

            // Each answer keeps the FormResponseId it carries, not cmd.FormResponseId, so it links
            // to the saved response only when the two match. An empty list saves the response
            // alone, and existing answers are never removed.
            foreach (var a in cmd.FormResponseAnswers)
            {
                var answers = new FormResponseAnswers
                {
                    FormResponseAnswerId = Guid.NewGuid(),
                    FormEntryId = a.FormEntryId,
                    Answer = a.Answer,
                    FormResponseId = a.FormResponseId
                };

                Session.Save(answers);
            }
        }

    }
}
