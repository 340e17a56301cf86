/*
 * Lists the states an account can be in, from trial to cancellation. The stored value is the
 * organization's AccountStatus int; SUSPENDED and VALID are the caller's spellings of Suspended
 * and Active, while NOT_SET has no known counterpart and takes a new value after Cancelled.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum AccountStatus
    {
        InTrial,

        Active,

        Suspended,

        Expired,

        Cancelled,

        // AuthService spells Suspended in capitals.
        SUSPENDED = Suspended,

        // AuthService's name for an Active account.
        VALID = Active,

        NOT_SET = 6
    }
}
