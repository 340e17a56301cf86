/*
 * Logs a user's login time, taken from the clock at construction, and always flags the command to
 * be sent.
 */
using System;
namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{

    public class RecordDeviceLogin : BaseCommand, ICommand
    {
        public RecordDeviceLogin(Guid portalUserId)
        {
            this.ShouldSendToServer = true;
            LoginTimeUTC = DateTime.UtcNow;
            // Offset in minutes of local time from UTC, for example 120 at UTC+2 or -300 at UTC-5.
            // It is computed from DateTime.Now, which is a separate clock read from LoginTimeUTC.
            LoginTimeOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
            PortalUserId = portalUserId;
            DeviceId = string.Empty;
        }

        /// <summary>
        /// Runs the one-argument constructor first, then replaces its empty DeviceId with the given
        /// one.
        /// </summary>
        public RecordDeviceLogin(Guid portalUserId, string deviceId) : this(portalUserId){
            DeviceId = deviceId;
        }

        public Guid PortalUserId { get; private set; }
        public DateTime LoginTimeUTC { get; private set; }
        public double LoginTimeOffset { get; private set; }
        public string DeviceId { get; private set; }

        public void Validate()
        {
        }
    }
}
