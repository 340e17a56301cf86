/*
 * Lists past task-analysis trials for a target, one row per distinct trial rather than per step
 * record. The constructor loads every step record for the target and derives the list of distinct
 * trial ids. Each row is titled with the local time of the first record found for its trial.
 * GetView never sets the message view, so it keeps whatever the layout or the recycled row holds.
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
using Java.Lang;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class PastTaAdapter : BaseAdapter
    {
        private Activity context;
        /// <summary>
        /// Kept for the adapter's lifetime. Dispose does not clear it.
        /// </summary>
        private readonly Target target;

        public PastTaAdapter()
        {
        }

        public PastTaAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastTaAdapter(Activity context, Target target)
        {
            this.context = context;
            this.target = target;
            PastTargetData = AppSingleton.Repository.GetPastTAData(target.TargetId).ToList();
            // One entry per distinct TrialId. A null trial id is a distinct value too, so records
            // with no trial form their own row.
            Trials = PastTargetData.Select(x => x.TrialId).Distinct().ToList();
        }

        /// <summary>
        /// Every step record for the target, across all trials.
        /// </summary>
        public List<V_TAStepData> PastTargetData { get; set; }

        public List<Guid?> Trials { get; set; }

        /// <summary>
        /// Returns the position itself, not a record. A caller maps the position through Trials to
        /// find which trial was picked.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Trials = null;
                this.PastTargetData = null;
                this.context = null;
            }

            base.Dispose(disposing);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);

            var trial = Trials[position];
            // First cannot fail here, because every entry in Trials came from this same list. The
            // record chosen depends on the repository's ordering.
            var data = PastTargetData.First(x => x.TrialId == trial);
            var localTime = data.LocalTime.ToString("g");
            
            var titleTextView = view.FindViewById<TextView>(Resource.Id.item_titleTextView);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.item_messageTextView);

            titleTextView.Text = localTime;

            return view;
        }

        /// <summary>
        /// The row count is the number of distinct trials, not the number of step records.
        /// </summary>
        public override int Count
        {
            get { return Trials.Count; }
        }
    }
}
