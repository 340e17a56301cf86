/*
 * Command that sets a target's trial count.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class UpdateTrialCount : BaseCommand, ICommand
    {
        public Guid TargetId { get; private set; }
        public int TrialCount { get; private set; }

        public UpdateTrialCount(Guid targetId, int trialCount)
        {
            TargetId = targetId;
            TrialCount = trialCount;
        }

        public void Validate()
        {
            // Only TargetId is validated; TrialCount is accepted as given, including zero or
            // negative values.
            ValidateGuid(TargetId);
        }
    }
}
