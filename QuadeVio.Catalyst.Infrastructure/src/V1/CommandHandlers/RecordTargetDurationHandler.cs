/*
 * Records a duration against a Target. It loads the target, flags a zero duration, asks the target
 * to build a data record from the command's fields, and saves that record.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordTargetDurationHandler : BaseCommandHandler<RecordDuration>
    {
        public RecordTargetDurationHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(RecordDuration cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);

            // An exact 0 sets ZeroedOutToday before HandleDuration runs, so the target already
            // carries the flag when it builds the record.
            if (cmd.DurationInSeconds == 0)
            {
                target.ZeroedOutToday = true;
            }

            var data = target.HandleDuration(cmd.DurationInSeconds,
                cmd.SessionKind,
                cmd.TherapistId,
                cmd.DataId,
                cmd.LocationId,
                cmd.TimeStampUtc,
                cmd.TimeStampOffset);

            // Only the returned data object is saved here; the target itself gets no Save call.
            Session.Save(data);
        }
    }
}
