/*
 * Holds a target id and is flagged not to be sent; it has no validation.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RemoveAnecdotalTargetDraft : BaseCommand, ICommand
    {
        public Guid TargetId { get; private set; }

        public RemoveAnecdotalTargetDraft(Guid TargetId)
        {
            ShouldSendToServer = false;
            // The parameter shares the property's name, so this. is needed; without it the
            // parameter would be assigned to itself and TargetId would stay empty.
            this.TargetId = TargetId;
        }

        public void Validate()
        {
        }
    }
}
