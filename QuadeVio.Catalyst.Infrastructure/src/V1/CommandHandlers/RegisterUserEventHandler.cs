/*
 * Creates or updates a UserEvent keyed by EventId. An existing row fetched with Get is reused,
 * otherwise a new one is made; then every field is overwritten from the command, with EventType
 * stored as its int value, and the event is saved.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RegisterUserEventHandler : BaseCommandHandler<RegisterUserEvent>
	{
		public RegisterUserEventHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RegisterUserEvent command)
		{
			// Any exception from the lookup or the save is caught and dropped, so callers never
			// see a failure from this handler.
			try
			{
				var userEvent = Session.Get<UserEvent>(command.EventId) ?? new UserEvent();

				userEvent.UserEventsId = command.EventId;
                userEvent.DeviceUUID = command.DeviceUUID;
                userEvent.EventTimeUtc = command.EventTimeUtc;
				userEvent.EventType = (int)command.EventType;
				userEvent.OrganizationId = command.OrganizationId;
				userEvent.PortalUserId = command.PortalUserId;
                

				Session.Save(userEvent);
			}
			catch (Exception)
			{
                // ignored
			}
		}

	}
}
