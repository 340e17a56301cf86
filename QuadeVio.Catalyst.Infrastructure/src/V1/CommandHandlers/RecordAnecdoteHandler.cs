/*
 * Loads the Target and asks it to create anecdote data from the command's text, session kind,
 * therapist, ids and timestamps, then saves the returned data object. The IncreaseTrialCount flag
 * is passed through, and the Target decides any trial-count change.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordAnecdoteHandler : BaseCommandHandler<RecordAnecdote>
    {
        public RecordAnecdoteHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordAnecdote cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);
            var data = target.RecordAnecdote(cmd.Text, cmd.SessionKind, cmd.TherapistId, cmd.DataId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset, cmd.IncreaseTrialCount);
            Session.Save(data);
        }
    }
}
