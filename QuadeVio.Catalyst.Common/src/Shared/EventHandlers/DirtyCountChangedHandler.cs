/*
 * Reports the current dirty count as an int.
 */
namespace QuadeVio.Catalyst.Shared.EventHandlers
{
	public delegate void DirtyCountChangedHandler(object sender, int currentCount);
}
