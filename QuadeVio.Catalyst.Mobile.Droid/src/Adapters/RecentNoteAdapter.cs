/*
 * Shows a target's past notes in a list, with one row per note, displaying only the date of each
 * note's local time. The notes are read from the repository once in the constructor and held in an
 * ObservableCollection. The count, the indexer and the row views all read that collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Widget;
using Android.Views;
using Android.App;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// Adapter for managing recent notes
    /// </summary>
    public class RecentNoteAdapter : BaseAdapter<TargetAnecdoteData>
    {
        readonly ObservableCollection<TargetAnecdoteData> notes;
        Activity activity;

        /// <summary>
        /// The number of recent notes
        /// </summary>
        public override int Count => notes.Count;

        /// <summary>
        /// Gets the note at the specified position
        /// </summary>
        public override TargetAnecdoteData this[int position] => notes[position];

        public RecentNoteAdapter() { }

        public RecentNoteAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public RecentNoteAdapter(Activity context, Guid targetId)
        {
            activity = context;
            // Copied at construction, so notes added to the repository later appear only in a new
            // adapter.
            notes = new ObservableCollection<TargetAnecdoteData>(AppSingleton.Repository.GetPastAnecdotalData(targetId).ToList());
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.past_note_item, parent, false);
            TargetAnecdoteData note = notes[position];
            // ToShortDateString drops the time, so two notes from the same day show the same
            // label.
            view.FindViewById<TextView>(Resource.Id.timelabel).Text = note.LocalTime.ToShortDateString();
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the activity reference so it is not held once the adapter is disposed.
                activity = null;
            }

            base.Dispose(disposing);
        }
    }
}
