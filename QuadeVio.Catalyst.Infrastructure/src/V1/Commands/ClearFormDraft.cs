/*
 * Names a draft to clear; the constructor marks it as not to be sent to the server, and Validate
 * accepts any value.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class ClearFormDraft : BaseCommand, ICommand
    {
        public Guid DraftId { get; private set; }

        public ClearFormDraft(Guid draftId)
        {
            DraftId = draftId;

            SendToServer = false;
        }

        public void Validate()
        {
        }
    }
}
