/*
 * Opens a teaching session by saving a new TeachingSessions record with its id, user, student case
 * and UTC start. EndDateTimeUTC stays unset until StopTeachingSessionHandler loads the record by
 * the same TeachingSessionId.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class StartTeachingSessionHandler : BaseCommandHandler<StartTeachingSession>
    {
        public StartTeachingSessionHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(StartTeachingSession command)
        {
            // The local variable named session is the entity; it is distinct from the inherited
            // Session property that saves it.
            var session = new TeachingSessions
            {
                TeachingSessionId = command.TeachingSessionId,
                PortalUserId = command.PortalUserId,
                StudentCaseId = command.StudentCaseId,
                StartDateTimeUTC = command.StartDateTimeUTC

            };

            Session.Save(session);
        }
    }
}
