/*
 * Pairs a target id with a steps view model, flagged not to be sent; Validate checks neither, so a
 * null model or an empty id passes.
 */
using System;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveInprocessTA : BaseCommand, ICommand
    {
        public Guid TargetId { get; private set; }
        public TAStepsViewModel Data { get; private set; }

        public SaveInprocessTA(Guid targetId, TAStepsViewModel data)
        {
            SendToServer = false;
            TargetId = targetId;
            Data = data;
        }

        public void Validate()
        {
        }
    }
}
