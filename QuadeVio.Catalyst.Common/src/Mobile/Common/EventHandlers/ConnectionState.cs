/*
 * Gives connection states in this namespace the same names and numbers as
 * QuadeVio.Catalyst.Enums.ConnectionState.
 */
namespace QuadeVio.Catalyst.Mobile.Common.EventHandlers
{
    public enum ConnectionState
    {
        Connected = 0,
        Disconnected = 1,
        Blocked = 2
    }
}
