/*
 * Closes a teaching session by loading the TeachingSessions record by id, setting its UTC end time
 * and saving it again.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class StopTeachingSessionHandler : BaseCommandHandler<StopTeachingSession>
    {
        public StopTeachingSessionHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(StopTeachingSession command)
        {
            // The id is expected to be one saved by StartTeachingSessionHandler. The local session
            // variable is the entity, not the ISession.
            var session = Session.Load<TeachingSessions>(command.TeachingSessionId);
            session.EndDateTimeUTC = command.EndDateTimeUTC;
            Session.Save(session);
        }
    }
}
