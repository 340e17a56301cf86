/*
 * Feeds a ListView with notes, one row per note, where drafts show a publish button. GetView
 * inflates each row once per position and keeps it in a dictionary, so later calls for that
 * position re-bind the same row and ignore convertView. A click on a row's publish button reads
 * the position stored in the button's Tag. It logs an add-note command for that note, swaps in the
 * repository's copy of the note, and re-binds the row through UpdateItemAtPosition. Dispose
 * unhooks the click handler from every cached row before disposing it.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using Android.Text.Method;
using QuadeVio.Catalyst.Extensions;
using Android.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class NoteAdapter : BaseAdapter<Note>
    {
        /// <summary>
        /// Rows keyed by list position. Each row's button Tag holds the same position, so entries
        /// stay valid only while noteList keeps its order.
        /// </summary>
        private Dictionary<int, View> views = new Dictionary<int, View>();
        private Activity context;
        private Dictionary<int, Button> noteButtons;
        private IList<Note> noteList;
        private ListView notesListView;

        public override Note this[int position]
        {
            get { return noteList[position]; }
        }

        public override int Count
        {
            get { return noteList.Count; }
        }

        public NoteAdapter()
        {
        }

        public NoteAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Only this constructor sets the list, context and ListView. With the other two, Count and
        /// GetView have nothing to read.
        /// </summary>
        public NoteAdapter(Activity context, IList<Note> notes, ListView notesListView)
        {
            this.context = context;
            noteList = notes;
            this.notesListView = notesListView;
            noteButtons = new Dictionary<int, Button>();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;

            // A cached row is returned as is and convertView is never used, so each position
            // always gets back its own row, with its own Tag and handler.
            if (views.ContainsKey(position))
            {
                view = views[position];
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.note_list_item, parent, false);

                // The handler is attached only when the row is first inflated, so re-binding a
                // cached row never adds a second subscription.
                view.FindViewById<Button>(Resource.Id.note_item_publish_button).Click += PublishButtonClick;
                // A focusable button inside a list row would take focus away from the row, so both
                // focus flags are cleared to let row clicks still reach the ListView.
                view.FindViewById<Button>(Resource.Id.note_item_publish_button).Focusable = false;
                // The position is boxed into the Tag so PublishButtonClick can find which note the
                // button belongs to.
                view.FindViewById<Button>(Resource.Id.note_item_publish_button).Tag = position;
                // Clearing the transformation method shows the button text as written, with no
                // all-caps transformation.
                view.FindViewById<Button>(Resource.Id.note_item_publish_button).TransformationMethod = null;
                view.FindViewById<Button>(Resource.Id.note_item_publish_button).FocusableInTouchMode = false;

                views.Add(position, view);
            }

            // Find the referenced objects
            var note = noteList[position];

            // Hidden on every bind, because a cached row may have been bound to a draft earlier;
            // only the draft branch shows it again.
            view.FindViewById<Button>(Resource.Id.note_item_publish_button).Visibility = ViewStates.Gone;

            // Month/day/year with a 12-hour clock and an AM/PM designator.
            var noteTimeStr = note.LocalTime.ToString("MM/dd/yyyy hh:mm tt");

            if (note.IsDraft)
            {
                view.FindViewById<Button>(Resource.Id.note_item_publish_button).Visibility = ViewStates.Visible;

                // Drafts push the title and message down by 40 pixels. The else branch resets the
                // padding to zero so a row that was once a draft does not keep it.
                view.FindViewById<TextView>(Resource.Id.item_titleTextView).SetPadding(0, 40, 0, 0);
                view.FindViewById<TextView>(Resource.Id.item_messageTextView).SetPadding(0, 40, 0, 0);
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.item_titleTextView).SetPadding(0, 0, 0, 0);
                view.FindViewById<TextView>(Resource.Id.item_messageTextView).SetPadding(0, 0, 0, 0);
            }
            

            // Distribute values to the related controls
            view.FindViewById<TextView>(Resource.Id.item_titleTextView).Text = note.Title;
            // Reads "By: <therapist> | Last Modified: <time>". Drafts add a line break and
            // "(DRAFT)" after the time.
            view.FindViewById<TextView>(Resource.Id.item_messageTextView).Text = "By: " + note.TherapistName +" | Last Modified: " + (note.IsDraft ? noteTimeStr + "\r\n(DRAFT)" : noteTimeStr);

            return view;
        }

        /// <summary>
        /// Turns the list position into a child index by subtracting the first visible position:
        /// position 12 with 10 first visible gives child 2. GetView then re-binds the cached row
        /// for that position in place. Its return value is dropped because the cached row is
        /// already attached.
        /// </summary>
        private void UpdateItemAtPosition(int position)
        {
            var visiblePosition = notesListView.FirstVisiblePosition;
            var view = notesListView.GetChildAt(position - visiblePosition);
            notesListView.Adapter.GetView(position, view, notesListView);
        }

        /// <summary>
        /// Builds an AddNote command from the clicked note's fields and logs it under the note's
        /// therapist and the current user's organization. It then replaces the list entry with the
        /// repository's copy of the note and redraws the row, so the publish button's visibility
        /// follows the reloaded IsDraft.
        /// </summary>
        private void PublishButtonClick(object sender, EventArgs e)
        {
            var button = sender as Button;
            var position = (int)button.Tag;
            var note = noteList[position];

            CommandLogService.Instance.AddToCommandLog(new AddNote(note.NoteId, note.StudentCaseId, note.Title, note.Body, note.TherapistId, note.TherapistName, note.TimeStampUtc, note.TimeStampOffset), note.TherapistId, TeachingService.Instance.User.OrganizationId);

            noteList[position] = AppSingleton.Repository.Get<Note>(note.NoteId);

            UpdateItemAtPosition(position);
        }

        /// <summary>
        /// Removes the handler from each cached button before the row is disposed, then clears the
        /// list, ListView and activity references. The cache is set to null, so GetView must not
        /// run after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.views != null)
                {
                    foreach (var view in this.views.Values)
                    {
                        view.FindViewById<Button>(Resource.Id.note_item_publish_button).Click -= PublishButtonClick;

                        view.NullSafeDispose();
                        
                    }

                    this.views = null;
                }

                this.noteList = null;
                this.notesListView = null;
                this.context = null;

            }

            base.Dispose(disposing);
        }

    }

}
