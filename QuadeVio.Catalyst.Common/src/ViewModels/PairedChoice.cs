/*
 * Builds the paired-choice sequence from every ordered pair of distinct input items, so each item
 * meets every other item once on the left and once on the right. The pairs are shuffled once, at
 * construction. Walking the queue and resetting it come from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// A stimulus class to create the queue for paired-choice assessments
    /// </summary>
    public class PairedChoice : ChoiceStrategy
    {
        /// <summary>
        /// Seeded from the millisecond part of the current UTC time; the field initialiser runs
        /// before the base constructor calls Populate.
        /// </summary>
        private readonly Random random = new Random(DateTime.UtcNow.Millisecond);

        public PairedChoice(IEnumerable<PreferenceItemViewModel> input) : base(input)
        {
            // Shuffle is called only here; Reset rebuilds the queue through Populate alone, so
            // afterwards the pairs come in generation order.
            Shuffle();
        }

        protected override void Populate()
        {
            int inputCount = Input.Count();
            // n items give n × (n − 1) pairs, so 3 items give 6: (A,B), (A,C), (B,A), (B,C),
            // (C,A), (C,B). With fewer than two items, no pair fills the single slot and it stays
            // null.
            int queueLength = inputCount > 1 ? (inputCount * (inputCount - 1)) : 1;
            queue = new PairedItem[queueLength];
            int j = 0;
            for (int i = 0; i < inputCount; i++)
            {
                PreferenceItemViewModel left = Input.ElementAt(i);
                for (int x = 0; x < inputCount; x++)
                {
                    if (i != x)
                    {
                        queue[j] = new PairedItem(left, Input.ElementAt(x));
                        j++;
                    }
                }
            }
        }

        private void Shuffle()
        {
            Random rng = random;
            int n = queue.Length;
            // Fisher–Yates shuffle: each pass swaps a random entry from the still-unshuffled front
            // into the last unshuffled slot, then shrinks that front by one.
            while (n > 1)
            {
                int k = rng.Next(n);
                --n;
                IData value = queue[k];
                queue[k] = queue[n];
                queue[n] = value;
            }
        }
    }
}
