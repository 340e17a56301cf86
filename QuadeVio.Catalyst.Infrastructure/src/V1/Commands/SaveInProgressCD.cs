/*
 * Keeps a target id together with the caller's data object, flagged not to be sent and never
 * validated.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveInProgressCD : BaseCommand, ICommand
    {
        public Guid TargetId { get; private set; }
        public RecordConditionalDiscriminationData Data { get; private set; }

        public SaveInProgressCD(Guid targetId, RecordConditionalDiscriminationData cdData)
        {
            SendToServer = false;
            TargetId = targetId;
            Data = cdData;
        }

        public void Validate()
        {
        }
    }
}
