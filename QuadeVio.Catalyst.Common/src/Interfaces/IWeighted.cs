/*
 * Gives an item a read-only numeric weight.
 */
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Interfaces
{
	public interface IWeighted
	{
		double Weight { get; }
	}
}
