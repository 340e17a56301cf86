/*
 * Shows the fragment's behaviors as the rows of one group that is always expanded. Each row shows
 * the behavior's name, its definition and the current session tally, with record and undo buttons.
 * Each child position gets its own inflated view, which is cached and wired once to the fragment's
 * RecordBehavior and UndoRecordBehavior handlers; the button tags hold the row position, so the
 * shared handlers can tell rows apart. The arguments of each row's first draw are kept, so
 * UpdateRow can redraw that row in place, and DataRecording switches the record buttons of all
 * rows together. Dispose unhooks the handlers from every cached view before releasing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.FA;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class AssessmentBehaviorAdapter : BaseExpandableListAdapter
    {
        private List<Behavior> behaviors;
        private FaHomeFragment faHomeFragment;
        private Activity context;
        public EventHandler OnRecordButtonPressed;
        public EventHandler OnUndoButtonPressed;

        public override int GroupCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Cache of inflated cells keyed by (group, child) position. convertView is never reused,
        /// so each position keeps one view whose buttons were subscribed once, and later redraws
        /// rewrite that same view.
        /// </summary>
        private readonly Dictionary<Tuple<int, int>, View> Views = new Dictionary<Tuple<int, int>, View>();
        /// <summary>
        /// Holds the arguments of the first GetChildView call for each child position. The key is
        /// the child position alone, because the only group is 0, and later draws of the same
        /// position keep the first entry.
        /// </summary>
        private readonly Dictionary<int, BehaviorRow> BehaviorRows = new Dictionary<int, BehaviorRow>();

        public override bool HasStableIds
        {
            get
            {
                // Ids are the positions themselves (see GetGroupId and GetChildId), and this
                // adapter never changes the behaviors list.
                return true;
            }
        }

        /// <summary>
        /// Applied to each record button's Enabled state on every draw; the undo buttons are not
        /// affected.
        /// </summary>
        public bool recordingEnabled = true;

        public AssessmentBehaviorAdapter() { }

        public AssessmentBehaviorAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }


        public AssessmentBehaviorAdapter(Activity context, List<Behavior> behaviors, FaHomeFragment faHomeFragment) : base()
        {
            this.context = context;
            this.behaviors = behaviors;
            this.faHomeFragment = faHomeFragment;
        }

        /// <summary>
        /// Stores the flag and asks the list to redraw, so visible rows pick up the new record
        /// button state through GetChildView.
        /// </summary>
        public void DataRecording(bool enable)
        {
            this.recordingEnabled = enable;
            NotifyDataSetChanged();
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            throw new NotImplementedException();
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return behaviors.Count();
        }

        /// <summary>
        /// Redraws one row by replaying the arguments recorded at its first draw. The returned view
        /// can be discarded because GetChildView rewrites the cached view object in place,
        /// including its tally text. The index must be a child position that has already been
        /// drawn, or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public void UpdateRow(ExpandableListView list, int index)
        {
            var row = this.BehaviorRows[index];
            list.ExpandableListAdapter.GetChildView(row.GroupPosition, row.ChildPosition, row.IsLastChild, row.ConvertView, row.Parent);

        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {

            View v;

            var key = new Tuple<int, int>(groupPosition, childPosition);


            var row = new BehaviorRow(groupPosition, childPosition, isLastChild, convertView, parent);
            if (!BehaviorRows.ContainsKey(childPosition))
            {
                BehaviorRows.Add(childPosition, row);
            }

            // The first draw of a position inflates a cell and subscribes the fragment's handlers;
            // later draws reuse that cell, so each button keeps a single subscription.
            if (!this.Views.ContainsKey(key))
            {
                v = this.context.LayoutInflater.Inflate(Resource.Layout.behavior_cell, parent, false);
                v.FindViewById<Button>(Resource.Id.record_button).Click += faHomeFragment.RecordBehavior;
                v.FindViewById<Button>(Resource.Id.undo_record_button).Click += faHomeFragment.UndoRecordBehavior;
                this.Views.Add(key, v);
            }
            else
            {
                v = this.Views[key];
            }

            var behavior = this.behaviors[childPosition];

            v.FindViewById<TextView>(Resource.Id.behavior_name).Text = behavior.Name;
            v.FindViewById<TextView>(Resource.Id.behavior_definition).Text = behavior.Definition;

            // The tally comes from the fragment's current session, so
            // CurrentSession.BehaviorCounts needs an entry for the Id of every behavior shown.
            v.FindViewById<TextView>(Resource.Id.discrete_tally).Text = faHomeFragment.CurrentSession.BehaviorCounts[behavior.Id].ToString();

            v.FindViewById<Button>(Resource.Id.record_button).Enabled = recordingEnabled;
            // One handler pair serves every row, so the tag records which behavior position the
            // pressed button belongs to.
            v.FindViewById<Button>(Resource.Id.record_button).Tag = childPosition;
            v.FindViewById<Button>(Resource.Id.undo_record_button).Tag = childPosition;


            return v;
        }

        /// <summary>
        /// Walks every cached cell, unsubscribing the fragment's handlers before disposing the
        /// buttons and the cell, then drops the fragment and activity references.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var kvp in this.Views)
                {
                    var cell = kvp.Value;
                    var discreteButton = cell.FindViewById<Button>(Resource.Id.record_button);
                    var undoButton = cell.FindViewById<Button>(Resource.Id.undo_record_button);

                    if (discreteButton != null)
                    {
                        discreteButton.Click -= this.faHomeFragment.RecordBehavior;
                    }
                    if (undoButton != null)
                    {
                        undoButton.Click -= this.faHomeFragment.UndoRecordBehavior;
                    }

                    discreteButton.NullSafeDispose();
                    undoButton.NullSafeDispose();
                    cell.NullSafeDispose();

                    discreteButton = null;
                    undoButton = null;
                    cell = null;

                }

                this.faHomeFragment = null;
                this.context = null;
            }

            base.Dispose(disposing);
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            throw new NotImplementedException();
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // The single group always shows the same header, so a recycled convertView can be used
            // as it is.
            var view = convertView ?? this.context.LayoutInflater.Inflate(Resource.Layout.list_cell_group, parent, false);
            view.FindViewById<TextView>(Resource.Id.behavior_name).Text = "Behaviors";

            var listView = (ExpandableListView)parent;
            // Expanding on every draw keeps the only group open, so the behavior rows are always
            // visible.
            listView.ExpandGroup(groupPosition);

            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }




    }

    /// <summary>
    /// Snapshot of one GetChildView call's arguments, which UpdateRow replays to redraw that row.
    /// </summary>
    public class BehaviorRow
    {
        public BehaviorRow(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            GroupPosition = groupPosition;
            ChildPosition = childPosition;
            IsLastChild = isLastChild;
            ConvertView = convertView;
            Parent = parent;

        }
        public int GroupPosition { get; private set; }
        public int ChildPosition { get; private set; }
        public bool IsLastChild { get; private set; }
        public View ConvertView { get; private set; }
        public ViewGroup Parent { get; private set; }

    }
}
