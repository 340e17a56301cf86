using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// The behaviors counted by frequency, each with its count. A tap on a row adds one to the count,
    /// or takes one away when the list is set to decrease (never below zero).
    /// </summary>
    public class BehaviorFrequencyAdapter : BaseAdapter<Behavior>
    {
        protected Activity activity;
        protected ListView listView;
        protected IList<Behavior> behaviors;

        public BehaviorFrequencyAdapter() { }

        public BehaviorFrequencyAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public BehaviorFrequencyAdapter(Activity activity, ListView listView, IList<Behavior> behaviors, bool increment)
        {
            this.activity = activity;
            this.listView = listView;
            this.behaviors = behaviors;
            Increment = increment;
            listView.ItemClick += RowClick;
        }

        public bool Increment { get; set; }

        /// <summary>Whether a tap counts; always for frequency, only while the rate timer runs for rate.</summary>
        protected virtual bool Counting => true;

        public override Behavior this[int position] => behaviors[position];

        public override int Count => behaviors.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);
            var behavior = behaviors[position];
            view.FindViewById<TextView>(Resource.Id.item_titleTextView).Text = behavior.Name;
            view.FindViewById<TextView>(Resource.Id.item_messageTextView).Text = $"{(Increment ? "+" : "-")} {behavior.FrequencyCount}";
            return view;
        }

        void RowClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The fragment makes a new adapter when the increment/decrement choice changes; only the one shown counts.
            if (listView?.Adapter != this || !Counting)
            {
                return;
            }
            var behavior = behaviors[e.Position];
            var user = TeachingService.Instance.User;
            if (Increment)
            {
                behavior.FrequencyCount++;
                CommandLogService.Instance.AddToCommandLog(new RecordBehaviorFrequency(behavior.Id, null, user.PortalUserId), user.PortalUserId, user.OrganizationId);
            }
            else if (behavior.FrequencyCount > 0)
            {
                behavior.FrequencyCount--;
                CommandLogService.Instance.AddToCommandLog(new DecrementBehaviorFrequency(behavior.Id, user.PortalUserId), user.PortalUserId, user.OrganizationId);
            }
            NotifyDataSetChanged();
            TeachingService.Instance.RefreshScrollingMenu();
            Bootstrap.MainApplication.Instance.ResetTimeout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && listView != null)
            {
                listView.ItemClick -= RowClick;
                listView = null;
                activity = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The behaviors measured by rate: counted like frequency, but only while the rate timer runs.</summary>
    public class BehaviorDurationRateAdapter : BehaviorFrequencyAdapter
    {
        public BehaviorDurationRateAdapter() { }

        public BehaviorDurationRateAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public BehaviorDurationRateAdapter(Activity activity, ListView listView, IList<Behavior> behaviors) : base(activity, listView, behaviors, true) { }

        public bool TimerRunning { get; set; }

        // The timer's own state: TimerRunning, which the fragment refreshes once a second, can lag a Start or Stop.
        protected override bool Counting => AppSingleton.Instance.Timers.IsTimerRunning(TeachingService.Instance.Student.StudentCaseId);

        /// <summary>Sets every count back to zero, here and in the store.</summary>
        public void ClearCount()
        {
            var user = TeachingService.Instance.User;
            foreach (var behavior in behaviors)
            {
                behavior.FrequencyCount = 0;
                CommandLogService.Instance.AddToCommandLog(new ClearBehaviorFrequency(behavior.Id), user.PortalUserId, user.OrganizationId);
            }
            NotifyDataSetChanged();
        }
    }
}
