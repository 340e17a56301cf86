/*
 * Supplies a dropdown of minute values taken once from IntervalViewModel.MinutesArray, each row
 * showing the number as text. The list is fixed at construction, so Count and the indexer stay the
 * same until Dispose clears it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class MinuteAdapter : BaseAdapter<int>
    {
        Activity context;
        List<int> minutes;

        public MinuteAdapter(Activity context)
        {
            this.context = context;
            minutes = IntervalViewModel.MinutesArray();
        }

        public override int this[int position] => minutes[position];
        public override int Count => minutes.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.dropdown_list_item, parent, false);
            int minute = minutes[position];
            // The label is the plain integer, for example 5 shows as "5", with no unit or padding.
            view.FindViewById<TextView>(Resource.Id.itemLabel).Text = minute.ToString();
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                minutes = null;
                context = null;
            }

            base.Dispose(disposing);
        }
    }
}
