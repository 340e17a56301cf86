/*
 * Lists the states an account can be in, from trial to cancellation.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum AccountStatus
    {
        InTrial,

        Active,

        Suspended,

        Expired,

        Cancelled
    }
}
