/*
 * Shows a list of keyed items, each with an on/off state, for the user to pick from, with an
 * optional case-insensitive search filter. When EnableSearch is true and SearchText is not empty,
 * Count, the indexer, SelectAll and GetView all work on the items whose Display contains the
 * search text, in list order. Otherwise they use the whole list. In multi-select mode each row
 * shows a checked or unchecked box taken from the item's Selected flag.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Content;
using System.Linq;
using Android.Graphics.Drawables;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// Provides a way to select more than one item from a selectable list.
    /// </summary>
    public class SelectListAdapter : BaseAdapter<SelectListItem<Guid>>
    {
        Activity activity;

        public SelectListAdapter() { }

        public SelectListAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer) { }

        public SelectListAdapter(Context context, IList<SelectListItem<Guid>> selectedList, bool isMultiSelect)
        {
            // The context must be an Activity, because its LayoutInflater builds the rows.
            this.activity = (Activity)context;
            ListSelections = selectedList;
            IsMultiSelect = isMultiSelect;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public IList<SelectListItem<Guid>> ListSelections { get; private set; }

        public bool IsMultiSelect { get; private set; }

		public string SearchText { get; set; }

		public bool EnableSearch {get; set;}
        public override int Count
        {
            get
            {
                if (EnableSearch && !string.IsNullOrEmpty(SearchText))
                {
                    // Matching lower-cases both sides, so a search for "ab" matches both "Abc" and
                    // "CAB".
                    return ListSelections.Count(x => x.Display.ToLower().Contains(SearchText.ToLower()));
                }
                return ListSelections.Count; ;
            }
        }

        public void UpdateListSelections(IList<SelectListItem<Guid>> listSelections)
        {
            // Replaces the list without calling NotifyDataSetChanged, so the caller must refresh
            // the view.
            ListSelections = listSelections;
        }

        public override SelectListItem<Guid> this[int position]
        {
            get
            {
                //This is a safety check type of thing
                if (EnableSearch && !string.IsNullOrEmpty(SearchText))
                {
                    var filtered = ListSelections.Where(x => x.Display.ToLower().Contains(SearchText.ToLower())).ToList();
                    if (position < filtered.Count)
                    {
                        return filtered[position];
                    }
                }
                else if (position < ListSelections.Count)
                {
                    return ListSelections[position];
                }
                // A position outside the current list, filtered or full, yields a placeholder item
                // instead of throwing. The placeholder has Guid.Empty, an empty display and
                // Selected set to false.
                return new SelectListItem<Guid>(Guid.Empty, string.Empty, false);
            }
        }

        /// <summary>
        /// While a search is active only the matching items change, so selecting all during
        /// filtering leaves the hidden items as they were. The view is refreshed afterwards.
        /// </summary>
        public void SelectAll (bool all)
        {
            if (EnableSearch && !string.IsNullOrEmpty(SearchText))
            {
                foreach (SelectListItem<Guid> it in ListSelections.Where(x => x.Display.ToLower().Contains(SearchText.ToLower()))) 
                {
                    it.Selected = all;
                }
            }
            else
            {
                foreach (SelectListItem<Guid> it in ListSelections) {
                    it.Selected = all;
                }
            }
            this.NotifyDataSetChanged ();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? this.activity.LayoutInflater.Inflate(Resource.Layout.targetListItem, parent, false);
            // Starts from the full list; when filtering, it takes the same position among the
            // matches instead.
            SelectListItem<Guid> selectedItem = ListSelections.ElementAt(position);

            if (EnableSearch && !string.IsNullOrEmpty(SearchText))
            {
                selectedItem = ListSelections.Where(x => x.Display.ToLower().Contains(SearchText.ToLower())).ElementAt(position);
            }

            view.FindViewById<TextView>(Resource.Id.name).Text = selectedItem.Display;

            if (this.IsMultiSelect)
            {
                ImageView imageView = view.FindViewById<ImageView>(Resource.Id.toggleImageView);
				imageView.SetBackgroundResource(selectedItem.Selected ? Resource.Drawable.checkbox_checked : Resource.Drawable.checkbox_unchecked);
            }
            else
            {
	            var button = view.FindViewById<ImageView> (Resource.Id.toggleImageView);
	            // Single-select rows clear the toggle image's background so that no checkbox
	            // shows.
	            button.Background = null;
            }

            return view;
        }
    }
}
