/*
 * Offers a list of whole numbers for picking a quantity, running from a minimum to a maximum in
 * steps of the multiplier. The list is built once in the constructor, and each row shows one
 * number as text.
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
    /// Adapter for managing quantity selection
    /// </summary>
    public class QuantityAdapter : BaseAdapter<int>
    {
        readonly int maxValue;
        readonly int minValue;
        readonly int multiplier;
        Activity context;

        List<int> quantityList;

        public override int Count => quantityList.Count;

        public override int this[int position] => quantityList[position];

        public QuantityAdapter () {}

        public QuantityAdapter (IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public QuantityAdapter(Activity context, int minValue, int maxValue, int multiplier = 1)
        {
            this.context = context;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.multiplier = multiplier;
            this.quantityList = new List<int>();
            // Must run after the bounds and multiplier are set, because LoadList reads them.
            this.LoadList();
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

        void LoadList()
        {
            // The maximum is included only when a step lands on it. For example, min 0, max 10 and
            // multiplier 5 give 0, 5, 10, while multiplier 4 gives 0, 4, 8. A maximum below the
            // minimum leaves the list empty.
            for (int i = this.minValue; i <= this.maxValue; i = i + this.multiplier)
            {
                this.quantityList.Add(i);
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses convertView when the list offers one and inflates a new row otherwise.
            View view = convertView ?? this.context.LayoutInflater.Inflate(Resource.Layout.expandable_list_item_1, parent, false);

            int quantity = this.quantityList[position];
           
            view.FindViewById<TextView>(Resource.Id.name).Text = quantity.ToString();

            return view;
        }
    }
}
