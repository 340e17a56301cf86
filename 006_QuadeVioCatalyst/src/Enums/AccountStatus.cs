/*
 * Lists the states an account can be in, from trial to cancellation. The stored value is the
 * organization's AccountStatus int; SUSPENDED is the caller's spelling of Suspended, while VALID
 * and NOT_SET have no known counterpart and take new values after Cancelled.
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

        VALID = 5,

        NOT_SET = 6
    }
}
