/*
 * Carries a new connection state to ConnectionChangedEventHandler subscribers. The state is set
 * once in the constructor and can't be changed afterwards.
 */
namespace QuadeVio.Catalyst.Shared.EventHandlers
{
    public class ConnectionChangedEventArgs
    {
        public QuadeVio.Catalyst.Enums.ConnectionState ConnectionState { get; private set; }

        public ConnectionChangedEventArgs(QuadeVio.Catalyst.Enums.ConnectionState connectionState)
        {
            ConnectionState = connectionState;
        }
    }

    public delegate void ConnectionChangedEventHandler(object sender, ConnectionChangedEventArgs e);
}
