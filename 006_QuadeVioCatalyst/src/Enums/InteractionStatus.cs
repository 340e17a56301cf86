/*
 * Marks whether an interaction has not begun, has started, or has stopped.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum InteractionStatus
    {

        None,

        Started,

        Stopped
    }
}
