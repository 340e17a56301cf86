/*
 * Clears the frequency of the behaviour named by the command, after loading that behaviour through
 * the session.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ClearBehaviorFrequencyHandler : BaseCommandHandler<ClearBehaviorFrequency>
    {
        public ClearBehaviorFrequencyHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(ClearBehaviorFrequency cmd)
        {
            // The change is made on the loaded object only; no Save is called here.
            var behavior = Session.Load<Behavior>(cmd.BehaviorId);
            behavior.ClearFrequency();
        }
    }
}
