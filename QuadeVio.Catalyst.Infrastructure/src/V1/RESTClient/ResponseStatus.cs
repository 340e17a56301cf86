/*
 * Outcome of a REST request; None comes first, so it is the enum's default value (0), followed by
 * Completed and Error.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
    public enum ResponseStatus
    {
        None,
        Completed,
        Error
    }
}
