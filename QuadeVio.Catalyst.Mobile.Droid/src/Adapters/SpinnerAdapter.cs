/*
 * Feeds a spinner dialog its string choices. It holds the caller's list rather than a copy, so the
 * list and this adapter always show the same items.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>The choices of a spinner dialog, one text row each.</summary>
    public class SpinnerAdapter : BaseAdapter<string>
    {
        Activity activity;
        /// <summary>
        /// Changes the caller makes to this list appear the next time the list view redraws.
        /// </summary>
        readonly IList<string> items;

        public SpinnerAdapter() { }

        public SpinnerAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public SpinnerAdapter(Activity activity, IList<string> items)
        {
            this.activity = activity;
            this.items = items;
        }

        public override string this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled rows are reused, and only their label text is set again.
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.dropdown_list_item, parent, false);
            view.FindViewById<TextView>(Resource.Id.itemLabel).Text = items[position];
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
