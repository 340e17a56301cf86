/*
 * Lists the steps recorded for one task-analysis trial of a target, sorted by display order. Each
 * row shows the step name as the title and whether the step was correct, with its abbreviation,
 * below. The constructor filters the target's records down to the given trial once. GetView
 * formats one step per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Android.App;
using Java.Lang;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class PastTaStepAdapter : BaseAdapter
    {
        private Activity context;
        private Guid targetId;
        private Guid? trialId;

        public List<V_TAStepData> PastTargetData { get; set; }

        public override int Count => PastTargetData.Count;

        public PastTaStepAdapter()
        {
        }

        public PastTaStepAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastTaStepAdapter(Activity context, Guid? trialId, Guid targetId)
        {
            this.context = context;
            this.trialId = trialId;
            this.targetId = targetId;
            // Comparing the nullable ids with == means a null trialId selects exactly the records
            // whose TrialId is also null. OrderBy then sorts those records by DisplayOrder.
            PastTargetData = AppSingleton.Repository.GetPastTAData(targetId).Where(x => x.TrialId == trialId).OrderBy(x => x.DisplayOrder).ToList();
        }

        /// <summary>
        /// Returns the position, not the record. Callers index PastTargetData themselves.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// The list and the activity are cleared only when disposing is true. The ids are value
        /// fields and are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.PastTargetData = null;
                this.context = null;
            }

            base.Dispose(disposing);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses convertView when given, and otherwise inflates the generic two-line item.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);

            var titleTextView = view.FindViewById<TextView>(Resource.Id.item_titleTextView);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.item_messageTextView);
            var data = PastTargetData[position];

            // A correct step abbreviated "X" reads "Correct (X)". Any false value reads "Incorrect
            // (X)".
            messageTextView.Text = (data.Correct ? "Correct" : "Incorrect") + " (" + data.Abbreviation + ")";
            titleTextView.Text = data.Name;
            
            return view;
        }
    }
}
