/*
 * Links one user to one student by their Guid ids, with no declared key.
 */
using QuadeVio.Catalyst.Domain;
using System;

namespace QuadeVio.Catalyst.Core.Domain
{
    public class UserStudent : Entity<UserStudent>
    {
        public Guid StudentId { get; set; }
        public Guid UserId { get; set; }
    }
}
