using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    /// <summary>
    /// A user that has signed in on this device.
    /// </summary>
    public class UserRegistration : RealmObject
    {
        [PrimaryKey]
        public string UserId { get; set; }

        public string OrganizationId { get; set; }

        public string DeviceId { get; set; }

        public int CurrentVersion { get; set; }

        public string Username { get; set; }
    }
}
