/*
 * Records a behavior rate observation: the Behavior is loaded by id, Behavior.RecordRate turns the
 * count, duration in seconds and context fields into a data record, and that record is saved.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordBehaviorRateHandler : BaseCommandHandler<RecordBehaviorRate>
    {
        public RecordBehaviorRateHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordBehaviorRate cmd)
        {
            var behavior = Session.Load<Behavior>(cmd.BehaviorId);
            var data = behavior.RecordRate(cmd.Count, cmd.DurationInSeconds, cmd.TherapistId, cmd.DataId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset);
            // Only the new record is passed to Save, not the Behavior.
            Session.Save(data);
        }
    }
}
