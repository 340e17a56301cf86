/*
 * Shows the sessions of a functional analysis as an expandable list with one group per session and
 * no children. UpdateSessions sorts the sessions by Sequence each time it runs. Each row looks up
 * its condition name in the conditions list and draws a checked box when DateCompleted has a
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Mobile.Droid.Activities;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>The sessions of a functional analysis in their order, each with its condition, checked off once completed.</summary>
    public class SessionProgressAdapter : BaseExpandableListAdapter
    {
        AssessmentsActivity activity;
        IList<FuntionalAnalysisOrderedSession> sessions;
        readonly IList<Condition> conditions;

        public SessionProgressAdapter() { }

        public SessionProgressAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public SessionProgressAdapter(AssessmentsActivity activity, IEnumerable<FuntionalAnalysisOrderedSession> sessions, IList<Condition> conditions)
        {
            this.activity = activity;
            this.conditions = conditions;
            UpdateSessions(sessions);
        }

        public void UpdateSessions(IEnumerable<FuntionalAnalysisOrderedSession> sessions)
        {
            // Copies the sessions into a sorted list and redraws. Example: sessions with Sequence
            // 3, 1, 2 are shown in the order 1, 2, 3.
            this.sessions = sessions.OrderBy(x => x.Sequence).ToList();
            NotifyDataSetChanged();
        }

        public override int GroupCount => sessions.Count;

        public override bool HasStableIds => false;

        /// <summary>
        /// With no children, groups never expand into rows and GetChildView is never asked for a
        /// view.
        /// </summary>
        public override int GetChildrenCount(int groupPosition) => 0;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.checkbox_view, parent, false);
            var session = sessions[groupPosition];
            var condition = conditions.FirstOrDefault(x => x.ConditionId == session.ConditionId);
            // The label numbers rows by position, not by Sequence, so Sequence values 10, 20, 30
            // still read Session 1, 2, 3. A ConditionId that is missing from conditions leaves the
            // name blank, as in "Session 2: ".
            view.FindViewById<TextView>(Resource.Id.label).Text = $"Session {groupPosition + 1}: {condition?.Name}";
            view.FindViewById<ImageView>(Resource.Id.checkbox)
                .SetImageResource(session.DateCompleted.HasValue ? Resource.Drawable.checkbox_checked : Resource.Drawable.checkbox_unchecked);
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) => null;

        public override Java.Lang.Object GetGroup(int groupPosition) => null;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => false;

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
