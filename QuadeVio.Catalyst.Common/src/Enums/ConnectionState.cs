/*
 * Lists the network connection states carried by ConnectionChangedEventArgs.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum ConnectionState
    {

        Connected,

        Disconnected,

        Blocked
    }
}
