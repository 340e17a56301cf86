/*
 * Marks whether an interaction has not begun, has started, or has stopped. The states used by
 * the preference assessment screens follow as 3 to 7.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum InteractionStatus
    {

        None,

        Started,

        Stopped,

        NotStarted = 3,

        Engaging = 4,

        Disengaging = 5,

        Completed = 6,

        Received = 7
    }
}
