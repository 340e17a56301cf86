/*
 * Saves one interval score as a new TargetIntervalData record, copying each field from the
 * ScoreInterval command. The target is not loaded or checked.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ScoreIntervalHandler : BaseCommandHandler<ScoreInterval>
    {
        public ScoreIntervalHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(ScoreInterval command)
        {
            // Each row carries its IntervalNumber together with SessionId, SessionStartUtc and
            // SessionEndUtc. Every scored interval therefore repeats its session's time window
            // instead of referring to a stored session; for example, each interval row of one
            // session stores the same start and end.
            Session.Save(new TargetIntervalData
            {
                IntervalDataId = command.IntervalDataId,
                TargetId = command.TargetId,
                TherapistId = command.TherapistId,
                HasExhibited = command.HasExhibited,
                IntervalNumber = command.IntervalNumber,
                TimeStampUtc = command.TimeStampUtc,
                TargetKind = command.TargetKind,
                SessionId = command.SessionId,
                SessionStartUtc = command.SessionStartUtc,
                SessionEndUtc = command.SessionEndUtc,
                TimeStampOffset = command.TimeStampOffset
            });
            
        }
    }
}
