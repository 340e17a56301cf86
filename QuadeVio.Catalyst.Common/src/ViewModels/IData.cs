/*
 * The common shape of what a choice strategy presents: Items returns the stimuli for one prompt,
 * whether that is one item, a pair or a whole set.
 * Returns the preference items as an array.
 */
namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// For all stimulus variants. Allows the system to pass any
    /// stimulus into a (GenericItemViewModel vs a PairedItemViewModel, etc.)
    /// and display appropriately instead of being hard-coded for MS and 
    /// TA separately when it prompts.
    /// </summary>
    public interface IData
    {
        /// <summary>
        /// SingleItem and PairedItem build a new array on each call, while MultiItem returns its
        /// stored array.
        /// </summary>
        PreferenceItemViewModel[] Items();
    }
}
