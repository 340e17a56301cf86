/*
 * Records a user's registration on a device by copying user, organization, device id, current
 * version and username into a new UserRegistration and saving it.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class InsertUserRegistrationHandler : BaseCommandHandler<InsertUserRegistration>
    {
        public InsertUserRegistrationHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(InsertUserRegistration command)
        {
            var registration = new UserRegistration
            {
                UserId = command.UserId,
                OrganizationId = command.OrganizationId,
                DeviceId = command.DeviceId,
                CurrentVersion = command.CurrentVersion,
                Username = command.Username
            };

            // A new object is always built, so no existing registration is read first; Save
            // decides what happens with a repeated id.
            Session.Save(registration);
        }
    }
}
