/*
 * Lists the network connection states carried by ConnectionChangedEventArgs. The three states
 * RemoteAPI reports (server up, no connection, connection without server) follow as 3 to 5.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum ConnectionState
    {

        Connected,

        Disconnected,

        Blocked,

        ServerIsUp = 3,

        NoConnectionAvailable = 4,

        ConnectionButNoServer = 5
    }
}
