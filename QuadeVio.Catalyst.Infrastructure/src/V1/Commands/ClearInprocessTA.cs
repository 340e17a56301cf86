/*
 * Has the same shape as the other clear commands: one target id, flagged not to be sent to the
 * server, and an empty Validate.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class ClearInprocessTA : BaseCommand, ICommand
    {
        public Guid TargetId { get; private set; }

        public ClearInprocessTA(Guid targetId)
        {
            SendToServer = false;
            TargetId = targetId;
        }

        public void Validate()
        {
        }
    }
}
