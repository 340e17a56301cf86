/*
 * Identifies a target by id; the constructor marks it as not to be sent to the server, and it has
 * no validation.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class ClearInProgressCD : BaseCommand, ICommand
    {
        public Guid TargetId { get; private set; }

        public ClearInProgressCD(Guid targetId)
        {
            SendToServer = false;
            TargetId = targetId;
        }

        public void Validate()
        {
        }
    }
}
