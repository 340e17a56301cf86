/*
 * Wraps one item as a single-stimulus prompt, the entry type SingleChoice queues.
 */
namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// For a single item
    /// </summary>
    public class SingleItem : IData
    {
        public PreferenceItemViewModel Item { get; private set; }

        public SingleItem(PreferenceItemViewModel item)
        {
            Item = item;
        }

        public PreferenceItemViewModel[] Items()
        {
            // A new one-element array each call, so a caller can change it without affecting Item.
            return new PreferenceItemViewModel[] { Item };
        }
    }
}
