/*
 * Records when a registered user last logged in, keyed by UserId.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class RegisteredUser : Entity<RegisteredUser>
    {
        [PrimaryKey]
        public Guid UserId { get; set; }
        public DateTime? LastLoginDate { get; set; }
    }
}
