/*
 * Holds one selectable list entry: a key of any type, its display text and a Selected flag that
 * defaults to false.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// Container for select list items
    /// </summary>
    public class SelectListItem<tKey>
	{
		public SelectListItem(tKey key, string display, bool selected = false)
		{
			this.Key = key;
			this.Selected = selected;
			this.Display = display;
		}

		public tKey Key { get; set; }

		public bool Selected { get; set; }

		public string Display { get; set; }
	}
}
