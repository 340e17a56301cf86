/*
 * Saves a FormsDraftLookup row that ties a therapist, a form and a student case to a draft id.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.Assessments;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class SaveFormDraftLookupHandler : BaseCommandHandler<SaveFormDraftLookup>
    {
        public SaveFormDraftLookupHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(SaveFormDraftLookup cmd)
        {
            // The lookup id and the draft id both come from the command; nothing here checks that
            // the draft or the form exists.
            Session.Save(new FormsDraftLookup
            {
                LookupId = cmd.LookupId,
                TherapistId = cmd.TherapistId,
                FormId = cmd.FormId,
                DraftId = cmd.DraftId,
                StudentCaseId = cmd.StudentCaseId
            });
        }
    }
}
