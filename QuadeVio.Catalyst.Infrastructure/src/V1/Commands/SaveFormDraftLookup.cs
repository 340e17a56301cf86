/*
 * Links a therapist, form, student case and draft under a lookup id, all supplied by the caller,
 * and flags itself not to be sent. Each constructor line assigns a different member, so their
 * order does not matter, and Validate accepts any values.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveFormDraftLookup : BaseCommand, ICommand
    {
        public Guid LookupId { get; private set; }

        public Guid TherapistId { get; private set; }

        public Guid FormId { get; private set; }

        public Guid StudentCaseId { get; private set; }

        public Guid DraftId { get; private set; }

        public SaveFormDraftLookup(Guid lookupId, Guid therapistId, Guid formId, Guid draftId, Guid studentCaseId)
        {

            TherapistId = therapistId;
            FormId = formId;
            DraftId = draftId;

            SendToServer = false;

            LookupId = lookupId;

            StudentCaseId = studentCaseId;
        }

        public void Validate()
        {
        }
    }
}
