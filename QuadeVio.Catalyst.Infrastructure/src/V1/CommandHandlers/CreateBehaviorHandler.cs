/*
 * Creates and saves a new Behavior for a student case, taking its id, case and name straight from
 * the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class CreateBehaviorHandler : BaseCommandHandler<CreateBehavior>
    {
        public CreateBehaviorHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(CreateBehavior cmd)
        {
            // The id comes from the command, so the caller chooses it.
            Session.Save(new Behavior { Id = cmd.Id, StudentCaseId = cmd.StudentCaseId, Name = cmd.Name });
        }
    }
}
