/*
 * Lists the targets of one interval schedule, showing each name and a checked or unchecked marker
 * for whether the behavior was selected in the schedule's partial interval session. The marker
 * comes from the static PartialInterval registry keyed by IntervalScheduleId, so each bind shows
 * the session's current state and the adapter itself keeps no selection.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    using System;
    using System.Collections.Generic;

    public class IntervalScheduleAdapter : BaseAdapter<Target>
    {
        readonly IList<Target> targets;
        readonly IntervalSchedule intervalSchedule;
        Activity activity;

        public override int Count => targets.Count;
        public override Target this[int position] => targets[position];

        public IntervalScheduleAdapter()
        {
        }

        public IntervalScheduleAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public IntervalScheduleAdapter(Activity context, IntervalSchedule intervalSchedule, IList<Target> targets)
        {
            this.activity = context;
            this.intervalSchedule = intervalSchedule;
            this.targets = targets;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row may carry a marker hidden by an earlier bind, which is why each
            // branch below sets Visibility explicitly.
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.partial_interval_item, parent, false);

            Target target = targets[position];
            view.FindViewById<TextView>(Resource.Id.behaviorNameLabel).Text = target.Name;

            ImageView intervalButton = view.FindViewById<ImageView>(Resource.Id.momentaryOccuredButton);
            // With no running session for this schedule the marker is hidden and the method
            // returns before asking for a session.
            if (!PartialInterval.IsRunning(intervalSchedule.IntervalScheduleId))
            {
                intervalButton.Visibility = ViewStates.Gone;
                return view;
            }

            bool behaviorOccurred = PartialInterval.GetSession(intervalSchedule.IntervalScheduleId).Selected(target.TargetId);

            int mImageId = behaviorOccurred ? Resource.Drawable.button_checked : Resource.Drawable.button_unchecked;
            // The marker is visible only when both the registry and the session itself report
            // running; a session that exists but has stopped leaves it hidden.
            if (PartialInterval.GetSession(intervalSchedule.IntervalScheduleId).IsRunning)
            {
                intervalButton.Visibility = ViewStates.Visible;
                intervalButton.SetImageResource(mImageId);
            }
            else
            {
                intervalButton.Visibility = ViewStates.Gone;
                intervalButton.SetImageResource(mImageId);
            }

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
