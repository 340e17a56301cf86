/*
 * Stores a form's draft response answers in TemporaryStorage under the draft id with the current
 * UTC time.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class SaveResponseAnswersDraftHandler : BaseCommandHandler<SaveResponseAnswersDraft>
    {
        public SaveResponseAnswersDraftHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(SaveResponseAnswersDraft cmd)
        {
            // Read back with GetDraftForm, which ignores TimeToLive: a form draft stays until cleared.
            var draft = new TemporaryStorage { Key = cmd.DraftId, TimeStamp = DateTime.UtcNow };
            // No TimeToLive is set here, unlike the other TemporaryStorage handlers; the answers
            // go in through StoreData before Save.
            draft.StoreData(cmd.FormResponseAnswers);
            Session.Save(draft);
        }
    }
}
