/*
 * Lists past rate records for a target. Each row shows the local time, the response count and the
 * duration in seconds, and the therapist's name. The constructor loads the user map and the
 * fluency records once. GetView only reads them by position.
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
    public class PastRateAdapter : BaseAdapter<TargetFluencyData>
    {
        private Activity context;
        /// <summary>
        /// The repository's list is held as returned, and it is indexed by list position.
        /// </summary>
        private IList<TargetFluencyData> Data { get; set; }

        private Dictionary<Guid, string> PortalUsers { get; set; }

        public PastRateAdapter()
        {
        }

        public PastRateAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastRateAdapter(Activity context, Guid targetId)
        {
            this.context = context;
            // ToDictionary throws if two users share an id.
            PortalUsers = AppSingleton.Repository.GetUsers().ToDictionary(x => x.PortalUserId, x => x.FullName);
            Data = AppSingleton.Repository.GetPastFluencyData(targetId);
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

            // Missing ids fall back to " unknown", with a leading space.
            var userName = PortalUsers.ContainsKey(note.TherapistId) ? PortalUsers[note.TherapistId] : " unknown";
            
            titleTextView.Text = note.LocalTime.ToString("g");
            // No plural handling: 1 response over 30 seconds reads "1 responses in 30 seconds by
            // <name>".
            messageTextView.Text = note.Count.ToString() + " responses in " + note.DurationInSeconds.ToString() + " seconds by " + userName;

            return view;
        }

        public override int Count
        {
            get { return Data.Count; }
        }

        public override TargetFluencyData this[int position]
        {
            get { return Data[position]; }
        }
    }
}
