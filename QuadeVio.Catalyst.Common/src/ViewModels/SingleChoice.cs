/*
 * Builds the single-item sequence: one SingleItem per input item, in input order, which the base
 * class Next walks one at a time.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// A stimulus class to create the queue for single-item assessments
    /// </summary>
    public class SingleChoice : ChoiceStrategy
    {
        public SingleChoice(IEnumerable<PreferenceItemViewModel> input) : base(input)
        {

        }

        protected override void Populate()
        {
            // ToArray runs the Select at once, so each Populate, Reset included, wraps the current
            // contents of Input afresh.
            queue = Input.Select(x => new SingleItem(x)).ToArray();
        }
    }
}
