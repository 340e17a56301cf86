/*
 * Lists behaviors for partial interval recording and reads the current session from
 * TeachingService each time a row is drawn. Rows therefore change only when the list is redrawn,
 * for example after NotifyDataSetChanged.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>The behaviors of a partial interval session; while it runs each row shows whether the behavior occurred in this interval.</summary>
    public class BehaviorPartialIntervalAdapter : BaseAdapter<Behavior>
    {
        Activity activity;
        readonly IList<Behavior> behaviors;

        public BehaviorPartialIntervalAdapter() { }

        public BehaviorPartialIntervalAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public BehaviorPartialIntervalAdapter(Activity activity, IList<Behavior> behaviors)
        {
            this.activity = activity;
            this.behaviors = behaviors;
        }

        public override Behavior this[int position] => behaviors[position];

        public override int Count => behaviors.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled rows are reused as they are, and every field below is set again, so no
            // state carries over from another behavior.
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.partial_interval_item, parent, false);
            var behavior = behaviors[position];
            view.FindViewById<TextView>(Resource.Id.behaviorNameLabel).Text = behavior.Name;
            var occurred = view.FindViewById<ImageView>(Resource.Id.momentaryOccuredButton);
            // With no session, or one that is not running, the indicator is gone and takes no
            // space. With a running session, it shows checked when the session has this behavior
            // selected.
            var session = TeachingService.Instance.CurrentPIRSession;
            occurred.Visibility = session != null && session.IsRunning ? ViewStates.Visible : ViewStates.Gone;
            occurred.SetImageResource(session != null && session.Selected(behavior.Id) ? Resource.Drawable.button_checked : Resource.Drawable.button_unchecked);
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
