/*
 * Records a user event for an organization and device; the full constructor sets a new event id
 * and the current UTC time.
 */
using System;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RegisterUserEvent : BaseCommand, ICommand
    {
        public Guid EventId { get; set; }
        public Guid? PortalUserId { get; set; }
        public Guid OrganizationId { get; set; }
        public string DeviceUUID { get; set; }
        public DateTime EventTimeUtc { get; set; }
        public UserEventType EventType { get; set; }

        /// <summary>
        /// Leaves EventId and OrganizationId empty and DeviceUUID null, so Validate throws unless
        /// the setters fill them first.
        /// </summary>
        public RegisterUserEvent() { }

        public RegisterUserEvent(Guid orgId, string deviceUUID, UserEventType eventType, Guid? portalUserId)
        {
            EventId = Guid.NewGuid();
            PortalUserId = portalUserId;
            OrganizationId = orgId;
            DeviceUUID = deviceUUID;
            EventTimeUtc = DateTime.UtcNow;
            EventType = eventType;
        }

        /// <summary>
        /// PortalUserId is nullable and not checked, so events without a user pass.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(EventId);
            ValidateGuid(OrganizationId);
            ValidateString(DeviceUUID);
        }
    }
}
