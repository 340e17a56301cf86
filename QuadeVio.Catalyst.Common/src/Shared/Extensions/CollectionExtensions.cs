/*
 * Adds a sequence to an ObservableCollection one item at a time, so each item raises its own
 * change notification. The whole sequence is read into a list before the first item is added.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Shared.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            items.ToList().ForEach(collection.Add);
        }
    }
}
