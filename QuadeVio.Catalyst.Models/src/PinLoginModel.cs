/*
 * Holds the result of a PIN sign-in: whether it is valid, a logout flag, the user's and
 * organization's ids, the names, and whether the account is suspended, locked or deactivated.
 */
using System;

namespace QuadeVio.Catalyst.Models
{
    public class PinLoginModel
    {
        public bool IsValid { get; set; }
        public bool Logout { get; set; }
        public Guid UserId { get; set; }
        public Guid OrganizationId { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public bool IsAccountSuspended { get; set; }
        public bool IsAccountLocked { get; set; }
        public bool IsAccountDeactivated { get; set; }
    }
}
