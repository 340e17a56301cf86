/*
 * Builds the presentation for multiple-stimulus assessments, where the whole set is shown at once.
 * queue holds a single MultiItem that is replaced on every Next. With replacement, the same items
 * come back rotated one place to the right; without replacement, the chosen item is dropped and
 * the rest are rotated. isNew keeps the first presentation in input order, and Populate sets it
 * again so that Reset restarts from the full set. Items are matched to the selection by reference,
 * so selected must be an instance from the current presentation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// A stimulus class to create the queue for multiple stimulus assessments
    /// </summary>
    public class MultiChoice : ChoiceStrategy
    {
        /// <summary>
        /// Assigned only after Populate has already run inside the base constructor; only Next
        /// reads it.
        /// </summary>
        private readonly bool withReplacement;
        /// <summary>
        /// Count of the full input, cached in Populate so that QueueLength stays fixed while the
        /// presented set shrinks.
        /// </summary>
        private int stimulusCount;

        /// <summary>
        /// Once prompting has started, return the item at index zero, 
        /// else return null
        /// </summary>
        public override IData Current
        {
            get
            {
                if (index == -1)
                {
                    return null;
                }
                // Always the single entry at position 0; index only counts how many presentations
                // have been made.
                return queue[0];
            }
        }

        /// <summary>
        /// Gets the number of items not yet selected
        /// </summary>
        public override int Remaining => ((MultiItem)queue[0]).Items().Length;

        /// <summary>
        /// Returns the number of stimuli in the initial set
        /// </summary>
        public override int QueueLength => stimulusCount;

        /// <summary>
        /// Used to keep track of whether we're using an item sequence or not
        /// </summary>
        private bool isNew = true;

        public MultiChoice(IEnumerable<PreferenceItemViewModel> input, bool withReplacement) : base(input)
        {
            this.withReplacement = withReplacement;
        }

        protected override void Populate()
        {
            // One MultiItem holding every input item, copied into its own array.
            queue = new MultiItem[] { new MultiItem(Input) };
            // Needed for Reset, because the field initialiser only covers construction.
            isNew = true;
            stimulusCount = ((MultiItem)queue[0]).Items().Length;
        }

        /// <summary>
        /// Return the next in queue (presumably after the selection of the first item)
        /// </summary>
        /// <param name="selected">selected items in queue</param>
        /// <returns></returns>
        public override IData Next(PreferenceItemViewModel selected)
        {
            // After the first presentation, a null selection returns null without advancing, so
            // the set on screen stays in queue[0]; only the very first call may pass null.
            if (selected == null && index > -1)
            {
                return null;
            }
            index++;
            // Items() hands back the stored array, so Swap rotates the previous presentation's
            // array in place and a MultiItem returned by an earlier Next changes with it; the new
            // MultiItem then takes its own copy.
            PreferenceItemViewModel[] items = withReplacement ? Swap(((MultiItem)queue[0]).Items()) : ShrinkAndSwap(((MultiItem)queue[0]).Items(), selected);
            queue[0] = new MultiItem(items);
            return queue[0];
        }

        public override bool HasNext(PreferenceItemViewModel selected)
        {
            // && binds tighter than ||, so this is true before the first prompt whatever selected
            // is, and afterwards only with a selection while index < count - 1. With 4 inputs,
            // Next runs at index 0 to 3, giving four presentations; without replacement they hold
            // 4, 3, 2 and 1 items.
            return index < Input.Count() - 1 && selected != null || index == -1;
        }

        /// <summary>
        /// Swaps an item at a time for the next item in list
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private PreferenceItemViewModel[] Swap(PreferenceItemViewModel[] input)
        {
            int len = input.Count();
            // An empty array throws; a single item passes the check and comes back unchanged.
            if (len < 1)
            {
                throw new ArgumentOutOfRangeException("Length must be longer than 1");
            }

            // The first presentation skips the rotation, so the input order is shown as given.
            if (!isNew)
            {
                // The first item is saved here because the loop overwrites position 0 before
                // putting it back.
                PreferenceItemViewModel last = input.ElementAt(0);
                // Rotates right by one: [A, B, C, D] becomes [D, A, B, C], with the last item
                // moved to the front and the saved first item written to position 1.
                for (int i = 0; i < len; i++)
                {
                    if (i == 0)
                    {
                        input[0] = input[len - 1];
                    }
                    else if (i < len - 1)
                    {
                        input[len - i] = input[len - (i + 1)];
                    }
                    else
                    {
                        input[1] = last;
                    }
                }
            }
            isNew = false;

            return input;
        }

        /// <summary>
        /// In Multiple Stimulus Without Replacement (aka, the items
        /// selected are removed from subsequent choices, this method 
        /// removes the selected items from the array
        /// </summary>
        /// <param name="input"></param>
        /// <param name="selected"></param>
        /// <returns></returns>
        private PreferenceItemViewModel[] ShrinkAndSwap(PreferenceItemViewModel[] input, PreferenceItemViewModel selected)
        {
            int len = input.Length;
            // The first call keeps every item; later calls leave one slot fewer, for the removed
            // selection.
            int init = isNew ? 0 : 1;
            PreferenceItemViewModel[] res = new PreferenceItemViewModel[len - init];

            if (isNew)
            {
                // First presentation: a plain copy in input order.
                input.CopyTo(res, 0);
                isNew = false;
            }
            else
            {

                // Unselected items fill positions from 1 onward in order, and the last one left
                // goes to position 0, so [A, B, C, D] with B selected gives [D, A, C].
                int shiftIndex = 1;
                for (int i = 0; i < len; i++)
                {
                    // Reference comparison, not value equality: a separate instance with the same
                    // data counts as unselected.
                    if (!ReferenceEquals(selected, input[i]))
                    {
                        if (shiftIndex < len - 1)
                        {
                            res[shiftIndex] = input[i];
                            shiftIndex++;
                        }
                        else if (shiftIndex >= len - 1)
                        {
                            res[0] = input[i];
                        }
                    }
                }
            }
            return res;
        }
    }
}
