/*
 * Adds one to a Target's TrialCount. The Target is fetched with Session.Get rather than Load, and
 * the raised count is not passed to Save here.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;


namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class IncementTargetThermometerHandler : BaseCommandHandler<IncementTargetThermometer>
    {
        public IncementTargetThermometerHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(IncementTargetThermometer command)
        {
            var target = Session.Get<Domain.Target>(command.TargetId);
            target.TrialCount++;
        } 
    }
}
