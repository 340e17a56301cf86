/*
 * Feeds an Android expandable list with the session's interval schedules and targets. Group 0
 * lists the view model's interval schedules. Each later group lists the targets whose program name
 * matches one header, found by filtering the whole target list again on every call. A row shows a
 * check when it is the running interval schedule or the teaching service's current target. Each
 * child view is remembered under its (group, child) pair, so a caller can turn a target id into a
 * position with GetTargetPosition and then fetch that row with GetView to redraw it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// The session's list: group 0 holds the interval schedules, then one group per program with its targets.
    /// Positions are (group, child) pairs; the row shown for each is kept so one row can be redrawn.
    /// </summary>
    public class TargetListAdapter : BaseExpandableListAdapter
    {
        Activity activity;
        /// <summary>
        /// Filled by GetChildView each time a row is drawn; a position never drawn, or cleared by
        /// Dispose, has no entry.
        /// </summary>
        readonly Dictionary<Tuple<int, int>, View> rows = new Dictionary<Tuple<int, int>, View>();

        public TargetListAdapter() { }

        public TargetListAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public TargetListAdapter(Activity activity, TargetListViewModel targetListModel)
        {
            this.activity = activity;
            TargetListModel = targetListModel;
        }

        public TargetListViewModel TargetListModel { get; private set; }

        /// <summary>
        /// One more than the header count because group 0 holds the interval schedules; two headers
        /// give three groups.
        /// </summary>
        public override int GroupCount => TargetListModel.Headers.Count + 1;

        public override bool HasStableIds => false;

        /// <summary>
        /// The header index is the group minus one, since group 0 has no header; group 2 matches
        /// Headers[1]. Group 0 must not be passed here, or the index is -1.
        /// </summary>
        IList<Target> TargetsOf(int groupPosition) =>
            TargetListModel.TargetList.Where(x => x.ProgramName == TargetListModel.Headers[groupPosition - 1]).ToList();

        public override int GetChildrenCount(int groupPosition) =>
            groupPosition == 0 ? TargetListModel.IntervalSchedules.Count : TargetsOf(groupPosition).Count;

        /// <summary>The target at a position, as the teaching service takes it to display.</summary>
        public Target[] GetTarget(Tuple<int, int> position) => position.Item1 == 0 ? null : new[] { TargetsOf(position.Item1)[position.Item2] };

        /// <summary>
        /// Searches the program groups from 1 upward, rebuilding each group's list, and returns the
        /// first match, or null when no group holds the id. Group 0 is never searched, so an
        /// interval schedule id is never found.
        /// </summary>
        public Tuple<int, int> GetTargetPosition(Guid targetId)
        {
            for (var group = 1; group < GroupCount; group++)
            {
                var child = TargetsOf(group).ToList().FindIndex(x => x.TargetId == targetId);
                if (child >= 0)
                {
                    return Tuple.Create(group, child);
                }
            }
            return null;
        }

        /// <summary>
        /// True when the child index is the last of its group; a group with three children gives
        /// true only for index 2.
        /// </summary>
        public bool GetLastChild(Tuple<int, int> position) => position.Item2 == GetChildrenCount(position.Item1) - 1;

        /// <summary>
        /// Null when that position has not been drawn since the adapter was created.
        /// </summary>
        public View GetView(Tuple<int, int> position) => rows.TryGetValue(position, out var view) ? view : null;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.groupheader, parent, false);
            view.FindViewById<TextView>(Resource.Id.Text).Text = groupPosition == 0 ? "Interval Schedules" : TargetListModel.Headers[groupPosition - 1];
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.targetListItem, parent, false);
            bool current;
            if (groupPosition == 0)
            {
                var schedule = TargetListModel.IntervalSchedules[childPosition];
                view.FindViewById<TextView>(Resource.Id.name).Text = schedule.Name;
                // A schedule row counts as current when the partial interval for its schedule id
                // is running.
                current = PartialInterval.IsRunning(schedule.IntervalScheduleId);
            }
            else
            {
                var target = TargetsOf(groupPosition)[childPosition];
                view.FindViewById<TextView>(Resource.Id.name).Text = target.Name;
                // With no current target the null-conditional yields null, which matches no target
                // id, so no row is marked.
                current = target.TargetId == TeachingService.Instance.CurrentTarget?.TargetId;
            }
            var marker = view.FindViewById<ImageView>(Resource.Id.toggleImageView);
            // The check image is set on every bind and only its visibility changes, so a recycled
            // row never keeps an earlier state.
            marker.SetImageResource(Resource.Drawable.greencheckmark);
            marker.Visibility = current ? ViewStates.Visible : ViewStates.Invisible;
            // Replaces any view stored earlier for this position.
            rows[Tuple.Create(groupPosition, childPosition)] = view;
            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition) => groupPosition == 0 ? "Interval Schedules" : TargetListModel.Headers[groupPosition - 1];

        /// <summary>
        /// Returns null, so callers read targets through GetTarget instead.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        /// <summary>
        /// Clears the stored rows and drops the activity so neither is held after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                rows.Clear();
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
