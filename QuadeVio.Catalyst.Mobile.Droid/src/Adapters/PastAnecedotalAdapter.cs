/*
 * Lists past anecdotal records for a target as rows that show only each record's local time. The
 * constructor copies the repository's records into PastTargetData. Count, the indexer and GetView
 * all read from that list, so it must be set before the ListView queries the adapter. Dispose
 * drops the list, the target and the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Android.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class PastAnecedotalAdapter : BaseAdapter<TargetAnecdoteData>
    {
        private Activity context;
        private Target target;

        /// <summary>
        /// A public setter, so a caller can swap the list. Setting it does not by itself notify the
        /// ListView.
        /// </summary>
        public IList<TargetAnecdoteData> PastTargetData { get; set; }

        public override int Count => PastTargetData.Count;

        public override TargetAnecdoteData this[int position] => PastTargetData[position];

        public PastAnecedotalAdapter()
        {
        }

        public PastAnecedotalAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastAnecedotalAdapter(Activity context, Target target)
        {
            this.target = target;
            this.context = context;
            // ToList copies the query into an indexable list that Count and GetView can read by
            // position.
            PastTargetData = AppSingleton.Repository.GetPastAnecdotalData(target.TargetId).ToList();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// The fields are cleared only when disposing is true. After this, Count and the indexer
        /// have no list to read.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.target = null;
                this.PastTargetData = null;
                this.context = null;
            }

            base.Dispose(disposing);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycles convertView when given, and otherwise inflates the anecdotal item layout.
            // Only its title view is filled.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.anecdotal_list_item, parent, false);
            var anecData = PastTargetData[position];

            // "g" gives the culture's short date and short time.
            var localTime = anecData.LocalTime.ToString("g");
            view.FindViewById<TextView>(Resource.Id.anecdotal_item_titleTextView).Text = localTime;

            return view;
        }
    }
}
