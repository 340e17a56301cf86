/*
 * Shows targets grouped by program name, each child row summarizing the trials recorded for that
 * target on a chosen date. The constructor collects the program names once, distinct and sorted,
 * and group positions index that list. Each group's targets are found by filtering the target list
 * again on every call. UpdateDate replaces the date and redraws, so every row asks the repository
 * for a fresh summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>The active targets by program, each with the trials recorded for it on the chosen day.</summary>
    public class TrialSheetExpandableAdapter : BaseExpandableListAdapter
    {
        Activity activity;
        List<Target> targets;
        List<string> programs;
        /// <summary>
        /// Holds the current local time until UpdateDate is called.
        /// </summary>
        DateTime date = DateTime.Now;

        public TrialSheetExpandableAdapter() { }

        public TrialSheetExpandableAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public TrialSheetExpandableAdapter(Activity activity, List<Target> targets)
        {
            this.activity = activity;
            this.targets = targets;
            // Distinct and sorted, so group order does not depend on target order; targets in
            // programs "B", "A", "B" give the groups A, B.
            programs = targets.Select(x => x.ProgramName).Distinct().OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Keeps the order the targets have in the supplied list.
        /// </summary>
        List<Target> TargetsOf(int groupPosition) => targets.Where(x => x.ProgramName == programs[groupPosition]).ToList();

        public Target GetTarget(Tuple<int, int> position) => TargetsOf(position.Item1)[position.Item2];

        public void UpdateDate(DateTime date)
        {
            this.date = date;
            // Redraws the list so each row fetches its summary for the new date.
            NotifyDataSetChanged();
        }

        public override int GroupCount => programs.Count;

        public override bool HasStableIds => false;

        public override int GetChildrenCount(int groupPosition) => TargetsOf(groupPosition).Count;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.groupheader, parent, false);
            view.FindViewById<TextView>(Resource.Id.Text).Text = programs[groupPosition];
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);
            var target = TargetsOf(groupPosition)[childPosition];
            // Queried on every bind, so scrolling repeats the repository call.
            var summary = AppSingleton.Repository.GetDataSummaryForTarget(target, date);
            view.FindViewById<TextView>(Resource.Id.item_titleTextView).Text = target.Name;
            view.FindViewById<TextView>(Resource.Id.item_messageTextView).Text =
                summary.TrialCount == 0 ? "No trials" : $"{summary.Trials}  {summary.Percentage} ({summary.TrialCount})";
            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition) => programs[groupPosition];

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the activity is dropped; the target and program lists stay.
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
