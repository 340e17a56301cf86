/*
 * Shows a group of targets as rows, each with a name, definition, frequency count and one button
 * that records a frequency change for that target. A tap reads the button's Tag to find the row,
 * logs a RecordTargetFrequency command, loads the target from the repository session to pick up
 * its count, refreshes the shared scrolling menu and redraws only that row. Increment decides both
 * the button image and whether taps add or subtract. The views that received a click handler are
 * kept in cells so Dispose can detach it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.Services;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class GroupedFrequencyAdapter : BaseAdapter<Target>
    {
        Activity context;
        /// <summary>
        /// Views keyed by the position they were first inflated for; only freshly inflated views
        /// are added, which are exactly the ones given a Click handler.
        /// </summary>
        Dictionary<int, View> cells = new Dictionary<int, View>();
        private ListView frequencyListView;

        /// <summary>
        /// True records increments; false records decrements, which are refused when the stored
        /// count is already zero.
        /// </summary>
        public bool Increment { get; set; }
        public override int Count => SubTargets.Count;
        public override Target this[int position] => SubTargets[position];
        Student student;
        User user;

        public GroupedFrequencyAdapter(Activity context, Student student, User user, IList<Target> targets, ListView frequencyListView)
        {
            SubTargets = targets;
            this.student = student;
            this.user = user;
            this.context = context;
            this.frequencyListView = frequencyListView;
            Increment = true;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public IList<Target> SubTargets { get; set; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            Target subTarget = SubTargets[position];

            // The Click handler is attached only on inflation, so a recycled view keeps the one
            // handler it already has and never gets a second.
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.grouped_frequency_item, parent, false);
                view.FindViewById<Button>(Resource.Id.incrementFrequencyButton).Click += IncrementBehavior;

                if (!cells.ContainsKey(position))
                {
                    cells.Add(position, view);
                }
            }

            // Tag is reset on every bind because a recycled button may have served another
            // position; IncrementBehavior reads it back to find the row.
            view.FindViewById<Button>(Resource.Id.incrementFrequencyButton).Tag = position;

            int incrementImageId = Increment ? Resource.Drawable.button_plus_selected : Resource.Drawable.button_unchecked;
            view.FindViewById<Button>(Resource.Id.incrementFrequencyButton).SetBackgroundResource(incrementImageId);
            view.FindViewById<TextView>(Resource.Id.behaviorLabel).Text = subTarget.Name;
            view.FindViewById<TextView>(Resource.Id.behaviorDefinitonLabel).Text = subTarget.SD;
            view.FindViewById<TextView>(Resource.Id.frequencyCountLabel).Text = subTarget.FrequencyCount.ToString();

            return view;
        }

        /// <summary>
        /// ListView children are indexed from the first visible row, so with row 2 at the top,
        /// position 5 is child 3; GetView then rebinds that child in place.
        /// </summary>
        void UpdateItemAtPosition(int position)
        {
            int visiblePosition = frequencyListView.FirstVisiblePosition;
            View view = frequencyListView.GetChildAt(position - visiblePosition);
            frequencyListView.Adapter.GetView(position, view, frequencyListView);
        }

        void IncrementBehavior(object sender, EventArgs e)
        {
            Button sendingButton = sender as Button;
            int position = (int)sendingButton.Tag;

            Target subTarget = SubTargets[position];
            Target selectedTarget = GetTarget(subTarget.TargetId);

            // Only a decrement can be refused, and it checks the persisted count rather than the
            // row's copy.
            bool decrementAllowed = true;
            if (!Increment)
            {
                decrementAllowed = selectedTarget.FrequencyCount > 0;
            }

            if (decrementAllowed)
            {
                ICommand command = new RecordTargetFrequency(subTarget.TargetId, null, user.PortalUserId, Increment, student.TimeZoneOffset);
                CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
                
                // Loaded again after logging the command so the row copies the count held in the
                // session rather than adjusting its own.
                selectedTarget = GetTarget(subTarget.TargetId);
                subTarget.FrequencyCount = selectedTarget.FrequencyCount;
                
                // update scrolling menu
                TeachingService.Instance.RefreshScrollingMenu();
                
                UpdateItemAtPosition(position);
            }
        }

        Target GetTarget(Guid targetId)
        {
            return AppSingleton.Repository.Session.Load<Target>(targetId);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (cells != null)
                {
                    foreach (View view in cells.Values)
                    {
                        Button frequencyButton = view.FindViewById<Button>(Resource.Id.incrementFrequencyButton);
                        frequencyButton.Click -= IncrementBehavior;
                    }
                }

                cells = null;
                context = null;
                frequencyListView = null;
            }

            base.Dispose(disposing);
        }
    }
}
