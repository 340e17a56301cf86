/*
 * Saves one momentary score as a new TargetMomentaryData record copied from the command, without
 * loading or checking the target.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ScoreMomentaryDataHandler : BaseCommandHandler<ScoreMomentaryData>
    {
        public ScoreMomentaryDataHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(ScoreMomentaryData command)
        {
            // Unlike interval scoring, this record stores only a single TimeStamp. It has no UTC
            // offset, session id or session window, so these rows cannot be grouped by session
            // from their own fields.
            Session.Save(new TargetMomentaryData
            {
                MomentaryDataId = command.MomentaryDataId,
                TargetId = command.TargetId,
                TherapistId = command.TherapistId,
                HasExhibited = command.HasExhibited,
                TimeStamp = command.TimeStamp
            });
            
        }
    }
}
