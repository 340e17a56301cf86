/*
 * Holds the left and right item of one paired-choice prompt, the entry type PairedChoice queues.
 */
namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// For a logical pairing of items for paired-choice assessments
    /// </summary>
    public class PairedItem : IData
    {
        public PreferenceItemViewModel LeftItem { get; private set; }

        public PreferenceItemViewModel RightItem { get; private set; }

        public PreferenceItemViewModel[] Items()
        {
            // Always two entries, left first, in a new array on each call.
            return new PreferenceItemViewModel[] { LeftItem, RightItem };
        }

        public PairedItem(PreferenceItemViewModel left, PreferenceItemViewModel right)
        {
            LeftItem = left;
            RightItem = right;
        }

        /// <summary>
        /// Throws NullReferenceException when LeftItem is null, as RightName does for RightItem.
        /// </summary>
        public string LeftName => LeftItem.Name;

        public string RightName => RightItem.Name;
    }
}
