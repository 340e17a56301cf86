/*
 * Holds registration details for a user on a device, set once through the constructor and flagged
 * not to be sent to the server. Validate checks nothing, so an empty DeviceId or Username passes.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class InsertUserRegistration: BaseCommand, ICommand
    {
        public Guid UserId { get; private set; }
        public Guid OrganizationId { get; private set; }
        public string DeviceId { get; private set; }
        public int CurrentVersion { get; private set; }
        public string Username { get; private set; }
        public InsertUserRegistration(Guid userId, Guid organizationId, string deviceId, int currentVersion, string username)
        {
            UserId = userId;
            OrganizationId = organizationId;
            DeviceId = deviceId;
            CurrentVersion = currentVersion;
            Username = username;
            SendToServer = false;
        }

        public void Validate()
        {
        }
    }
}
