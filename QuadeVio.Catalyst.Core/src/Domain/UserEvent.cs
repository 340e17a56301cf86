namespace QuadeVio.Catalyst.Domain
{
    using QuadeVio.Catalyst.Enums;
    using SQLite;
    using System;

    /// <summary>
    /// Each time a login is recognized locally it's going to be recorded into this table
    /// so that if they aren't logged in, we can just login without needing internet for a bit
    /// </summary>
    public class UserEvent : Entity<UserEvent>
    {
        public UserEvent()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UserEvent"/> class.
        /// </summary>
        /// <param name="organizationId"></param>
        /// <param name="deviceUUID"></param>
        /// <param name="eventType"></param>
        /// <param name="portalUserId"></param>
        /// <param name="eventTimeUtc">The coordinated universal time.</param>
        public UserEvent(Guid organizationId, string deviceUUID, UserEventType eventType, Guid? portalUserId, DateTime? eventTimeUtc = null)
        {
            UserEventsId = Guid.NewGuid();
            EventTimeUtc = eventTimeUtc ?? DateTime.UtcNow;
            EventType = (int)eventType;
            PortalUserId = portalUserId;
            OrganizationId = organizationId;
            DeviceUUID = deviceUUID;
        }

        [PrimaryKeyAttribute]
        public Guid UserEventsId { get; set; }

        public Guid? PortalUserId { get; set; }
        public Guid OrganizationId { get; set; }
        public string DeviceUUID { get; set; }
        public DateTime EventTimeUtc { get; set; }
        public int EventType { get; set; }
    }
}
