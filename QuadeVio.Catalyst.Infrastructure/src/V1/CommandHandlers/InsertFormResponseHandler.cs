/*
 * Saves one FormResponses record copied field by field from the command: organization, form,
 * student case, therapist, and the UTC timestamp with its offset. No answer rows are written.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    /// <summary>
    /// Obsolete; the attribute points callers to RecordFormResponseHandler, which saves the same
    /// response fields and then one answer row per supplied answer.
    /// </summary>
    [Obsolete("InserFormResponseHandler is obsolete. User RecordFormResponseHandler")]
    public class InsertFormResponseHandler : BaseCommandHandler<InsertFormResponse>
    {
        public InsertFormResponseHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(InsertFormResponse command)
        {
            var response = new FormResponses
            {
                FormResponseId = command.FormResponseId,
                OrganizationId = command.OrganizationId,
                FormId = command.FormId,
                StudentCaseId = command.StudentCaseId,
                TherapistId = command.TherapistId,
                ResponseTimeStampOffset = command.ResponseTimeStampOffset,
                ResponseTimeStampUtc = command.ResponseTimeStampUtc
            };

            Session.Save(response);
        }
    }
}
