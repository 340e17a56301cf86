using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    /// <summary>
    /// Each time a user logs in, write it down. After we get to a high enough
    /// number we allow only offline login
    /// </summary>
    public class UserRegistration : Entity<UserRegistration>
    {
        [PrimaryKeyAttribute]
        public Guid UserId { get; set; }
        public Guid OrganizationId { get; set; }
        public string DeviceId { get; set; }
        public int CurrentVersion { get; set; }
        public string Username { get; set; }
    }
}
