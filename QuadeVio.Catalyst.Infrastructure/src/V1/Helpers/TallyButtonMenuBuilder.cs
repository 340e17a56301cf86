/*
 * Merges targets and behaviors into one sequence ordered by their FrequencySortOrder and passes
 * each item, in that order, to the handler for its type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.Helpers
{
    public class TallyButtonMenuBuilder
    {
        /// <summary>
        /// This method takes a list of targets and behaviors and builds a menu based on their sort order.
        /// </summary>
        public static void BuildMenu(IEnumerable<Target> targets, IEnumerable<Behavior> behaviors, Action<Target> targetHandler, Action<Behavior> behaviorHandler)
        {
            // Union drops items that compare equal. OrderBy is stable, so items with the same sort
            // order keep their merged order: targets first, then behaviors.
            foreach (object o in targets.Cast<object>().Union(behaviors.Cast<object>()).OrderBy(x =>
                {
                    // A missing FrequencySortOrder stays int.MaxValue, so such items go after
                    // every item that has one.
                    var so = int.MaxValue;
                    if (x.GetType() == typeof(Behavior))
                    {
                        if (((Behavior)x).FrequencySortOrder != null)
                            so = (int)((Behavior)x).FrequencySortOrder;
                    }
                    else if (x.GetType() == typeof(Target))
                    {
                        if (((Target)x).FrequencySortOrder != null)
                            so = ((Target)x).FrequencySortOrder.Value;
                    }
                    return so;
                }))
            {
                // The check needs the exact type, so an instance of a subclass of Target or
                // Behavior reaches the ArgumentException.
                if (typeof(Target) == o.GetType())
                    targetHandler((Target)o);
                else if (o.GetType() == typeof(Behavior))
                    behaviorHandler((Behavior)o);
                else
                    throw new ArgumentException($"Unknown object type: {o.GetType()}");
            }
        }
    }
}
