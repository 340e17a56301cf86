/*
 * Reports as a bool whether network activity is under way.
 */
namespace QuadeVio.Catalyst.Shared.EventHandlers
{
	public delegate void NetworkActivityHandler(object sender, bool active);
}
