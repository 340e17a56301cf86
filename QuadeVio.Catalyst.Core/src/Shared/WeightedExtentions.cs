/*
 * Extension methods for random and sequential selection from collections.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Shared
{
    public static class WeightedExtentions
    {
        /// <summary>
        /// Picks the weighted.
        /// </summary>
        /// <typeparam name="TItem">The type of the T item.</typeparam>
        /// <param name="a_source">The a_source.</param>
        /// <returns></returns>
        public static TItem PickWeighted<TItem>(this IEnumerable<TItem> a_source) where TItem : IWeighted
        {
            // Weighted pick: each item's chance is its weight divided by the total weight. Empty
            // input or a total of zero or less returns default.
            var totalWeight = 0.0;
            var r = new Random();

            if (!a_source.Any())
            {
                return default(TItem);
            }

            totalWeight = a_source.Sum(i => i.Weight);
            if (totalWeight <= 0)
            {
                return default(TItem);
            }
            // If a pass picks nothing, the loop draws again rather than returning.
            do
            {
                // Draws a value in [0, total) and subtracts weights until one exceeds the
                // remainder. With weights 1 and 3, the total is 4 and a draw of 2.5 passes the
                // first item, leaving 1.5, which is below 3, so the second item is chosen.
                var num = r.NextDouble() * totalWeight;

                foreach (var item in a_source)
                {
                    if (num < item.Weight)
                    {
                        return item;
                    }

                    num -= item.Weight;
                }
            }
            while (true);
        }

        /// <summary>
        /// Picks the random.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        public static T PickRandom<T>(this IEnumerable<T> list)
                                                          where T : class
        {
            // Uniform pick that returns null for a null or empty sequence, otherwise the element
            // at a random index below the count.
            var random = new Random();
            if (list == null)
            {
                return null;
            }

            if (list.Count() == 0)
            {
                return null;
            }
            else
            {
                return list.ElementAt(random.Next(list.Count()));
            }
        }

        /// <summary>
        /// Picks the next.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list.</param>
        /// <param name="currentItem">The current item.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">list</exception>
        public static Target PickNext<T>(this IList<Target> list, Target currentItem)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // A null current item restarts at the first element.
            if (currentItem == null)
            {
                return list.ElementAt(0);
            }

            // Matches by TargetId rather than by reference. An unmatched id gives index -1, so the
            // next index is 0.
            var currentItemIndex = list.IndexOf(list.Where(x => x.TargetId == currentItem.TargetId).FirstOrDefault());
            var nextIndex = currentItemIndex + 1;

            // Wraps past the end: with 3 items and current at index 2, nextIndex 3 becomes 0.
            if (nextIndex >= list.Count || nextIndex == -1)
            {
                nextIndex = 0;
            }

            return list.ElementAt(nextIndex);
        }
    }
}
