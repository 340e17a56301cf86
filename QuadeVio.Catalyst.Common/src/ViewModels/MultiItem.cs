/*
 * Holds the whole set of items shown together in one multiple-stimulus prompt.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// For a group of items for the purpose of Multiple Stimulus Assessments
    /// </summary>
    public class MultiItem : IData
    {
        private PreferenceItemViewModel[] InternalItems { get; set; }

        public PreferenceItemViewModel[] Items()
        {
            // Returns the stored array itself, not a copy, so changes made through it alter this
            // item; MultiChoice rotates items this way.
            return InternalItems;
        }

        public MultiItem(IEnumerable<PreferenceItemViewModel> items)
        {
            // ToArray copies the sequence at construction, so later changes to the source are not
            // seen here.
            InternalItems = items.ToArray();
        }
    }
}
