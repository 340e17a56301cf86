/*
 * Creates and saves a new Location for a student case, taking its id, case and name straight from
 * the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class CreateLocationHandler : BaseCommandHandler<CreateLocation>
    {
        public CreateLocationHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(CreateLocation cmd)
        {
            // The id comes from the command, so the caller chooses it.
            Session.Save(new Location { Id = cmd.Id, StudentCaseId = cmd.StudentCaseId, Name = cmd.Name });
        }
    }
}
