/*
 * Records a toileting event by loading the target, letting Target.RecordToiletData build a data
 * record from the command's context, duration and the BmOn, BmOff, UriOn, UriOff and NoVoid flags,
 * and saving it.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordToiletEventHandler : BaseCommandHandler<RecordToiletEvent>
    {
        public RecordToiletEventHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordToiletEvent cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);
            var data = target.RecordToiletData(cmd.DataId, cmd.TherapistId, cmd.PromptCodeId, cmd.LocationId, cmd.Abbreviation, cmd.SessionKind, cmd.TimeStampUtc, cmd.TimeStampOffset,
                cmd.Duration, cmd.BmOn, cmd.BmOff, cmd.UriOn, cmd.UriOff, cmd.NoVoid);
            // Only the new record is passed to Save; the target is not.
            Session.Save(data);
        }
    }
}
