/*
 * Lists past quantity records for a target. Each row shows the local time as the title, and the
 * quantity and therapist name below. The constructor fetches the user map and the records once,
 * and GetView only formats the record at the given position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Android.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class PastQuantityAdapter : BaseAdapter<TargetQuantityData>
    {
        private Activity context;
        /// <summary>
        /// The repository's list is kept as returned. Count and the indexer read it directly.
        /// </summary>
        private IList<TargetQuantityData> Data { get; set; }

        private Dictionary<Guid, string> PortalUsers { get; set; }

        public PastQuantityAdapter()
        {
        }

        public PastQuantityAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastQuantityAdapter(Activity context, Guid targetId)
        {
            this.context = context;
            // User ids must be unique, or ToDictionary throws.
            PortalUsers = AppSingleton.Repository.GetUsers().ToDictionary(x => x.PortalUserId, x => x.FullName);
            Data = AppSingleton.Repository.GetPastQuantityData(targetId);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses convertView when given, and otherwise inflates the generic two-line item.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);
            var note = Data[position];

            var titleTextView = view.FindViewById<TextView>(Resource.Id.item_titleTextView);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.item_messageTextView);

            
            // Unknown ids fall back to " unknown", with a leading space.
            var userName = PortalUsers.ContainsKey(note.TherapistId) ? PortalUsers[note.TherapistId] : " unknown";

            titleTextView.Text = note.LocalTime.ToString("g");
            // For a quantity of 4, this reads "Quantity: 4 by <name>".
            messageTextView.Text = "Quantity: " + note.Quantity.ToString() + " by " + userName;

            return view;
        }

        public override int Count
        {
            get { return Data.Count; }
        }

        public override TargetQuantityData this[int position]
        {
            get { return Data[position]; }
        }
    }
}
