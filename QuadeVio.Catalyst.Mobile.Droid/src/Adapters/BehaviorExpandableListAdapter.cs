/*
 * Builds an expandable list of the current student case's event choices from the repository,
 * leaving out archived entries, and keeps the selections on those objects in BehaviorModel. Items
 * maps group positions 0 to 3 to the four lists. Position 4 is the notes group, whose single child
 * is one EditText kept for the adapter's lifetime. UpdateState flips an item's Selected,
 * GetChildView draws the checkbox from it, and GetNotes returns the notes text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// The choices of a behavior event (ABC): behaviors, antecedents, consequences and locations, each
    /// ticked on or off by a tap, then a group holding the notes.
    /// </summary>
    public class BehaviorExpandableListAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// The order here fixes the group positions used by Items, GetChildrenCount and
        /// GetChildView, so position 4 is always the notes group.
        /// </summary>
        static readonly string[] Titles = { "Behaviors", "Antecedents", "Consequences", "Locations", "Notes" };
        Activity activity;
        EditText notes;

        public BehaviorExpandableListAdapter() { }

        public BehaviorExpandableListAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public BehaviorExpandableListAdapter(Activity activity, ExpandableListView listView)
        {
            this.activity = activity;
            var studentCaseId = TeachingService.Instance.Student.StudentCaseId;
            var repository = AppSingleton.Repository;
            BehaviorModel = new EventChoices
            {
                Behaviors = repository.GetBehaviors(studentCaseId).Where(x => !x.Archived).ToList(),
                Antecedents = repository.GetAntecedents(studentCaseId).Where(x => !x.Archived).ToList(),
                Consequences = repository.GetConsequences(studentCaseId).Where(x => !x.Archived).ToList(),
                Locations = repository.GetLocations(studentCaseId).Where(x => !x.Archived).ToList()
            };
            // The notes view is inflated once and returned for the notes child every time, so text
            // typed into it is not lost when the list recycles rows.
            notes = (EditText)activity.LayoutInflater.Inflate(Resource.Layout.view_edittext, null);
            notes.Id = Resource.Id.notes;
            // All groups start expanded, so every choice and the notes show without a tap.
            for (var group = 0; group < Titles.Length; group++)
            {
                listView.ExpandGroup(group);
            }
        }

        public EventChoices BehaviorModel { get; }

        /// <summary>
        /// Builds a new list from BehaviorModel on every call. Positions past 3, including the
        /// notes group, give an empty list.
        /// </summary>
        IList<IBehaviorEventItem> Items(int groupPosition)
        {
            switch (groupPosition)
            {
                case 0: return BehaviorModel.Behaviors.Cast<IBehaviorEventItem>().ToList();
                case 1: return BehaviorModel.Antecedents.Cast<IBehaviorEventItem>().ToList();
                case 2: return BehaviorModel.Consequences.Cast<IBehaviorEventItem>().ToList();
                case 3: return BehaviorModel.Locations.Cast<IBehaviorEventItem>().ToList();
                default: return new List<IBehaviorEventItem>();
            }
        }

        public string GetNotes() => notes.Text;

        public void UpdateState(int groupPosition, int childPosition)
        {
            // Only valid for groups 0 to 3, with a child position inside that group's list.
            var item = Items(groupPosition)[childPosition];
            item.Selected = !item.Selected;
        }

        public override int GroupCount => Titles.Length;

        public override bool HasStableIds => false;

        /// <summary>
        /// The notes group has exactly one child, the EditText; every other group has one child per
        /// choice.
        /// </summary>
        public override int GetChildrenCount(int groupPosition) => groupPosition == 4 ? 1 : Items(groupPosition).Count;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.groupheader, parent, false);
            view.FindViewById<TextView>(Resource.Id.Text).Text = Titles[groupPosition];
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (groupPosition == 4)
            {
                // convertView is ignored, so the same EditText instance is always shown.
                return notes;
            }
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.checkbox_view, parent, false);
            var item = Items(groupPosition)[childPosition];
            view.FindViewById<TextView>(Resource.Id.label).Text = item.Name;
            view.FindViewById<ImageView>(Resource.Id.checkbox).SetImageResource(item.Selected ? Resource.Drawable.checkbox_checked : Resource.Drawable.checkbox_unchecked);
            // The tag carries the drawn selection state along with the row view.
            view.Tag = item.Selected;
            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition) => Titles[groupPosition];

        /// <summary>
        /// Children are not exposed as objects; the choices live in BehaviorModel.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                activity = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>What can be chosen for the event, with the choices made so far (Selected).</summary>
        public class EventChoices
        {
            public IList<Behavior> Behaviors { get; set; }
            public IList<Antecedent> Antecedents { get; set; }
            public IList<Consequence> Consequences { get; set; }
            public IList<Location> Locations { get; set; }
        }
    }
}
