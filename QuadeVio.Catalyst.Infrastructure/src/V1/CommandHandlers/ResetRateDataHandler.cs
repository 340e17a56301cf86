/*
 * Loads the Target named by the command and calls its ResetRateData method. No Save follows, so
 * storing the result is left to the session.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ResetRateDataHandler : BaseCommandHandler<ResetRateData>
    {
        public ResetRateDataHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(ResetRateData cmd)
        {
            var target = Session.Load<Domain.Target>(cmd.TargetId); 

            target.ResetRateData();

        }
    }
}
