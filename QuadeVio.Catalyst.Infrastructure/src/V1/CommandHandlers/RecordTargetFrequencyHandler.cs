/*
 * Applies a three-way frequency command to a Target. True calls IncreaseFrequency, false calls
 * DecreaseFrequency, and null sets ZeroedOutToday without calling either method.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordTargetFrequencyHandler : BaseCommandHandler<RecordTargetFrequency>
    {
        public RecordTargetFrequencyHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(RecordTargetFrequency cmd)
        {
            var target = Session.Load<Domain.Target>(cmd.TargetId);

            // Increase is a nullable bool. The null check comes first, so the == true test only
            // has to choose between the two non-null values.
            if (cmd.Increase != null)
            {
                if (cmd.Increase == true)
                    target.IncreaseFrequency();
                else
                    target.DecreaseFrequency();
            } else
            {
                target.ZeroedOutToday = true;
            }
        }
    }
}
