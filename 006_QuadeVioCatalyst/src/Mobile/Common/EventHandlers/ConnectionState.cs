/*
 * Gives connection states in this namespace the same names and numbers as the first three of
 * QuadeVio.Catalyst.Enums.ConnectionState, which all callers use.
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
