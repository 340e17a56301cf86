/*
 * Describes one selectable session entry. Count is a write-only delegate that is evaluated lazily:
 * ComputedCount calls it on first read and caches the value.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.Animations;
using System;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public class SessionItem
    {
        private int? count;
        public string Name { get; set; }
        public Func<int> Count { private get; set; }
        public Action<SessionItem> Selected { get; set; }
        public int GroupNumber { get; set; }
        public int Image { get; set; }
        public object Data { get; set; }

        public int ComputedCount
        {
            get
            {
                // Runs Count only once, so later changes to Count or to what it counts are not
                // reflected. Count must be set before the first read, or invoking null throws.
                if (!count.HasValue)
                {
                    count = Count();
                }
                return count.Value;
            }
        }
    }
}
