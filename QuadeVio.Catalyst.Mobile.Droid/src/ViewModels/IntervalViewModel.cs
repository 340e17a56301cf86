/*
 * Gives the minute and second choices of the interval picker, each as a new list of the 60 values
 * 0 through 59.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Mobile.Droid.ViewModels
{
    /// <summary>The choices of the interval picker.</summary>
    public static class IntervalViewModel
    {
        public static List<int> MinutesArray() => Enumerable.Range(0, 60).ToList();

        public static List<int> SecondsArray() => Enumerable.Range(0, 60).ToList();
    }
}
