/*
 * List adapter that shows a target's past notes. The (context, targetId) constructor loads the
 * notes and a user-name lookup from the repository once. Android then calls Count, the indexer and
 * GetView for each row.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class AddNoteAdapter : BaseAdapter<TargetNote>
    {
        Activity context = null;

        public AddNoteAdapter()
        {

        }

        public AddNoteAdapter(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Both collections are read once here, so notes added later appear only in a new adapter.
        /// ToDictionary throws if two users share a PortalUserId.
        /// </summary>
        public AddNoteAdapter(Activity context, Guid targetId) : base()
        {
            this.context = context;
            RecentNotes = new ObservableCollection<TargetNote>(AppSingleton.Repository.GetPastTargetNotes(targetId).ToList());
            PortalUsers = AppSingleton.Repository.GetUsers().ToDictionary(x => x.PortalUserId, x => x.FullName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                context = null;
            }

            base.Dispose(disposing);
        }

        public override int Count => RecentNotes.Count;

        public ObservableCollection<TargetNote> RecentNotes { get; private set; }

        public Dictionary<Guid, string> PortalUsers { get; private set; }

        public override TargetNote this[int position]
        {
            get { return RecentNotes[position]; }
        }

        /// <summary>
        /// Row ids are positions, so an id follows the position rather than the note if RecentNotes
        /// changes order.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled row views are reused. Only the time text is set, using the culture's short
            // date and time pattern "g".
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.note_item, parent, false);
            var notes = RecentNotes[position];

            view.FindViewById<TextView>(Resource.Id.CreateTimeTextView).Text = notes.LocalTime.ToString("g");

            return view;
        }
    }
}
