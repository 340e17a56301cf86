/*
 * Supplies the second values used when starting a target, taken from
 * IntervalViewModel.SecondsArray at construction. Each value is shown as a two-digit number in a
 * dialog row.
 */
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Graphics.Drawables;
namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// Adapter for managing seconds selection during target initiation
    /// </summary>
    public class SecondAdapter : BaseAdapter<int>
    {
        Activity context;
        List<int> seconds;

        public SecondAdapter() { }

        public SecondAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) 
            : base(handle, transfer) { }

        public SecondAdapter(Activity context)
        {
            this.context = context;
            this.seconds = IntervalViewModel.SecondsArray();
        }

        /// <summary>
        /// Position maps straight onto the seconds list, so the value shown in a row and the value
        /// read by the indexer match.
        /// </summary>
        public override int this[int position] => seconds[position];

        public override int Count => this.seconds.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? this.context.LayoutInflater.Inflate(Resource.Layout.simple_dialog_item, parent, false);

            int second = this.seconds[position];
            TextView textview = view.FindViewById<TextView>(Resource.Id.name);
            // PadLeft adds a leading zero to single digits, so 5 shows as 05 while 30 stays 30.
            textview.Text = second.ToString().PadLeft(2, '0');

            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears both references on dispose; the adapter cannot draw rows after this.
                this.seconds = null;
                this.context = null;
            }

            base.Dispose(disposing);
        }
    }
}
