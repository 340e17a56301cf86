/*
 * Fills an expandable list of preference results. Each group is a session section, and its
 * children are the results whose Category matches that group. Group 0 is the "Total" category when
 * totals are shown and "Session 1" otherwise, while every later group uses its section's name.
 * Child views come in one of three layouts chosen by the flags, and each child is built once and
 * cached by its group and child position. Rows alternate grey and white through a field shared
 * across calls, and every group expands itself as soon as its header is drawn.
 */
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using QuadeVio.Catalyst.Domain.RawData;
    using QuadeVio.Catalyst.ViewModels;
    using Java.Lang;

    public class PreferenceResultAdapter : BaseExpandableListAdapter
    {
        private Android.App.Activity context;
        private List<DurationResultViewModel> durationResults;
        private List<DurationResultSection> resultSections;
        /// <summary>
        /// Flipped on every child request, so the shade of a newly built row depends on the order
        /// in which the list asks for children; a header row resets it.
        /// </summary>
        private bool isOdd = true;
        private bool isDuration;
        private bool isWeighted;
        private bool showTotals;
        /// <summary>
        /// Holds each child view built so far, keyed by (group, child). Once stored, a view is
        /// handed back as it is and convertView is ignored.
        /// </summary>
        private Dictionary<Tuple<int, int>, LinearLayout> views;

        public PreferenceResultAdapter() { }

        public PreferenceResultAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public PreferenceResultAdapter(Android.App.Activity context, List<DurationResultViewModel> durationResults, List<DurationResultSection> sections, bool isDuration, bool isWeighted, bool showTotals)
        {
            this.context = context;
            this.durationResults = durationResults;
            this.isDuration = isDuration;
            this.isWeighted = isWeighted;
            this.resultSections = sections;
            this.showTotals = showTotals;
            this.views = new Dictionary<Tuple<int, int>, LinearLayout>();
        }

        public override int GroupCount => resultSections.Count;

        /// <summary>
        /// The stable ids are the group and child positions returned by GetGroupId and GetChildId.
        /// </summary>
        public override bool HasStableIds => true;

        /// <summary>
        /// Returns null. Child views are built from durationResults directly, not from this object.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Counts the results in the group's category; a group whose category matches no result
            // has no children.
            var category = CategoryOf(groupPosition);
            return this.durationResults.Where(x => x.Category == category).Count();
        }

        /// <summary>The category whose results the group at this position shows.</summary>
        private string CategoryOf(int groupPosition)
        {
            // Only position 0 is special. Every other position reads its name from resultSections,
            // so that list must hold at least groupPosition + 1 entries.
            if (groupPosition == 0 && this.showTotals)
            {
                return "Total";
            }
            else if (groupPosition == 0 && this.showTotals == false)
            {
                return "Session 1";
            }
            else
            {
                return this.resultSections[groupPosition].Name;
            }
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var category = CategoryOf(groupPosition);
            // Filters the results again on every call and picks the child by its index among that
            // category's results, in list order.
            var result = this.durationResults.Where(x => x.Category == category).ToList()[childPosition];
            this.isOdd = !this.isOdd;

            // Key used to hand back the same view when the list asks for this child again, for
            // example while scrolling.
            var key = new Tuple<int, int>(groupPosition, childPosition);

            var lp = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            LinearLayout item;
            // isWeighted takes precedence over isDuration when both are set; the interval layout
            // is used when neither is.
            if (this.isWeighted)
            {
                if (!this.views.ContainsKey(key))
                {
                    item = (LinearLayout)this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_weighted, null);

                    // The first child of each group carries a header row above its data row.
                    // Setting isOdd to false makes that first data row white (#ffffff), and the
                    // next child flips back to grey.
                    if (childPosition == 0)
                    {
                        var header = this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_weighted_header, null);
                        header.FindViewById<TextView>(Resource.Id.itemName).Text = "Name";
                        header.FindViewById<TextView>(Resource.Id.result).Text = "Points";
                        item.AddView(header, lp);
                        this.isOdd = false;
                    }

                    var current = this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_weighted_row, null);
                    current.FindViewById<TextView>(Resource.Id.itemName).Text = result.Name;
                    current.FindViewById<TextView>(Resource.Id.result).Text = result.SelectedValue.ToString();

                    current.SetBackgroundColor(this.SetColor(this.isOdd));
                    item.AddView(current, lp);
                    // Cached, so the shade chosen now stays with the row however often it is
                    // redrawn.
                    this.views.Add(key, item);
                }
                else
                {
                    item = this.views[key];
                }

                return item;
            }
            else if (this.isDuration)
            {
                if (!this.views.ContainsKey(key))
                {
                    item = (LinearLayout)this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_weighted, null);

                    if (childPosition == 0)
                    {
                        var header = this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_duration_header, null);
                        header.FindViewById<TextView>(Resource.Id.itemName).Text = "Name";
                        header.FindViewById<TextView>(Resource.Id.duration).Text = "Duration Seconds";
                        item.AddView(header, lp);
                        this.isOdd = false;
                    }

                    var current = this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_duration_row, null);
                    current.FindViewById<TextView>(Resource.Id.itemName).Text = result.Name;
                    current.FindViewById<TextView>(Resource.Id.duration).Text = result.DurationInSeconds.ToFormattedTime();

                    current.SetBackgroundColor(this.SetColor(this.isOdd));
                    item.AddView(current, lp);
                    this.views.Add(key, item);
                }
                else
                {
                    item = this.views[key];
                }

                return item;
            }
            else
            {
                if (!this.views.ContainsKey(key))
                {
                    item = (LinearLayout)this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_weighted, null);

                    // The interval header reuses the interval_row layout to label its four
                    // columns; the data row below fills in the selected count, presented count and
                    // selected share.
                    if (childPosition == 0)
                    {
                        var header = this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_interval_row, null);
                        header.FindViewById<TextView>(Resource.Id.itemName).Text = "Name";
                        header.FindViewById<TextView>(Resource.Id.selected).Text = "Selected";
                        header.FindViewById<TextView>(Resource.Id.presented).Text = "Presented";
                        header.FindViewById<TextView>(Resource.Id.percentage).Text = "Selected Percentage";
                        item.AddView(header, lp);
                        this.isOdd = false;
                    }

                    var current = this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_interval, null);
                    current.FindViewById<TextView>(Resource.Id.itemName).Text = result.Name;
                    current.FindViewById<TextView>(Resource.Id.selected).Text = result.SelectedValue.ToString();
                    // Format "p1" shows a fraction as a percentage with one decimal in the current
                    // culture; for example, 0.256 shows as about 25.6 %.
                    current.FindViewById<TextView>(Resource.Id.percentage).Text = result.SelectedPercentage.ToString("p1");
                    current.FindViewById<TextView>(Resource.Id.presented).Text = result.PresentedValue.ToString();

                    current.SetBackgroundColor(this.SetColor(this.isOdd));
                    item.AddView(current, lp);
                    this.views.Add(key, item);
                }
                else
                {
                    item = this.views[key];
                }

                return item;
            }
        }

        /// <summary>
        /// Returns light grey for odd rows and white otherwise. It only returns the color; the
        /// caller applies it.
        /// </summary>
        private Color SetColor(bool isOdd)
        {
            if (isOdd)
            {
                return Color.ParseColor("#eaeaea");
            }
            else
            {
                return Color.ParseColor("#ffffff");
            }
        }

        /// <summary>
        /// Returns null. Group headers are built from resultSections directly.
        /// </summary>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? this.context.LayoutInflater.Inflate(Resource.Layout.preference_item_result_session, parent, false);
            // The cast requires this adapter to be attached to an ExpandableListView.
            var listView = (ExpandableListView)parent;
            // Expands the group each time its header is drawn, which keeps every group open.
            listView.ExpandGroup(groupPosition);
            // The header title is looked up by section Index rather than by list position, so
            // section indexes must match group positions.
            var section = this.resultSections.Where(x => x.Index == groupPosition).FirstOrDefault();
            view.FindViewById<TextView>(Resource.Id.name).Text = section.Name;
            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.context = null;
                // Dropping the cache releases the inflated child views along with the activity.
                this.views = null;
            }

            base.Dispose(disposing);
        }
    }
}
