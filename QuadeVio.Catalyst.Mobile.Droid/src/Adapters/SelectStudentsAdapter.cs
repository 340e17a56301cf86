/*
 * Shows the students of a sync view model as a checklist, with per-student sync progress and an
 * optional name search. Setting SearchText lower-cases it and refreshes the list. Count, the
 * indexer and GetView then use only the students whose name contains that text, in list order.
 * Each row shows a checkbox taken from Selected and a progress bar, visible only while a selected
 * student is not complete. It also shows either the last sync date or a status message.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class SelectStudentsAdapter : BaseAdapter<SyncRowViewModel>
    {
        Activity activity;
        private string searchText;

		public IList<SyncRowViewModel> StudentRows { get; private set; }

		public string SearchText 
		{ 
			get => searchText;
			set 
			{
				// Lower-casing here lets Count compare against searchText directly.
				// GetSearchedRows lowers it again, which changes nothing.
				this.searchText = value.ToLower();
				this.NotifyDataSetChanged();
			}
		}

		public override int Count
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SearchText))
				{
					return this.StudentRows.Where(x => x.StudentName.ToLower().Contains(this.searchText)).Count();
				}
				return this.StudentRows.Count;
			}
		}

		public override SyncRowViewModel this[int position] {
			get 
			{
				return this.GetSearchedRows()[position];
			}
		}

		public SelectStudentsAdapter(Context context, StudentSyncViewModel model)
        {
            activity = (Activity)context;
            StudentRows = model.Students;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

		/// <summary>
		/// Returns the full list itself when no search is set and a new filtered list otherwise.
		/// The filtered list is rebuilt on every indexer and GetView call.
		/// </summary>
		public IList<SyncRowViewModel> GetSearchedRows()
		{
			IList<SyncRowViewModel> rows = this.StudentRows;
			if (!string.IsNullOrEmpty (this.SearchText)) {
				string searchtext = this.SearchText.ToLower();
				rows = this.StudentRows.Where(x => x.StudentName.ToLower().Contains(searchtext)).ToList();
			}
			return rows;
		}

        private int GetChecks (bool rowSelected) 
        {
            if(!rowSelected) 
            {
                return Resource.Drawable.checkbox_unchecked;
            }
            return Resource.Drawable.checkbox_checked;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.student_list_item, parent, false);
			SyncRowViewModel student = this.GetSearchedRows().ElementAt(position);

            view.FindViewById<TextView>(Resource.Id.name).Text = student.StudentName;
			ImageView image = view.FindViewById<ImageView>(Resource.Id.toggleImageView);
			image.SetBackgroundResource(this.GetChecks(student.Selected));

            ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            // A student who is not selected, or is already complete, hides the bar and frees its
            // space, since Gone is used rather than Invisible.
            progressBar.Visibility = student.Selected && !student.IsComplete ? ViewStates.Visible : ViewStates.Gone;
            progressBar.Progress = student.Progress;

            if (student.IsComplete)
            {
                view.FindViewById<TextView>(Resource.Id.message).Text = student.LastSyncDate;
            }
            else 
            {
                view.FindViewById<TextView>(Resource.Id.message).Text = student.Message;
            }

            return view;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
