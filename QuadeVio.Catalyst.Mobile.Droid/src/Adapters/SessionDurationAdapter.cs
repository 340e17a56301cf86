/*
 * Offers session durations for picking, built once from the interval tuples passed to the
 * constructor, and shows each value as plain text in a list row.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.App;
using Android.Graphics.Drawables;
namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// Adapter for managing session duration selection
    /// </summary>
    public class SessionDurationAdapter : BaseAdapter<int>
    {
        Activity context;

        List<int> quantityList;

        public override int Count => quantityList.Count;

        public override int this[int position] => quantityList[position];

        public SessionDurationAdapter() { }

        public SessionDurationAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer) { }

        public SessionDurationAdapter(Activity context, params Tuple<int, int>[] intervals)
        {
            this.context = context;
            this.quantityList = GetIntervalTimer(intervals);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.quantityList = null;
                this.context = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each tuple is (step, upper bound), and its range continues from the last value the
        /// previous tuple produced. For example, (30, 300) then (60, 600) gives 30, 60, …, 300 and
        /// then 360, 420, 480, 540, 600. A tuple whose first value already lies past its bound adds
        /// nothing and leaves previous unchanged.
        /// </summary>
        List<int> GetIntervalTimer(params Tuple<int, int>[] intervals)
        {
            List<int> result = new List<int>();
            // Carries the last emitted value across tuples, so each later range starts after it
            // rather than at zero.
            int previous = 0;

            foreach (Tuple<int, int> it in intervals)
            {
                for (int i = it.Item1 + previous; i <= it.Item2; i += it.Item1)
                {
                    result.Add(i);
                    previous = i;
                }
            }

            return result;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? this.context.LayoutInflater.Inflate(Resource.Layout.expandable_list_item_1, parent, false);

            // Values are shown unformatted, for example 360, in whatever unit the caller's tuples
            // use.
            int second = this.quantityList[position];

            view.FindViewById<TextView>(Resource.Id.name).Text = second.ToString();

            return view;
        }
    }
}
