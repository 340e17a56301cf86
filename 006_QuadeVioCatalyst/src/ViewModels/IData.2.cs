/*
 * Returns the preference items as an array.
 */
namespace QuadeVio.Catalyst.ViewModels
{
	public interface IData
	{
		PreferenceItemViewModel[] Items();
	}
}
