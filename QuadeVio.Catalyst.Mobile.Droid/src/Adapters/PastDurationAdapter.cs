/*
 * Lists past duration records for a target. Each row shows the local time, then the duration split
 * into minutes and seconds and the therapist's name. The constructor loads all users into an
 * id-to-name map and copies the records into a list once. GetView formats one record per call from
 * those two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Android.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class PastDurationAdapter : BaseAdapter<TargetDurationData>
    {
        private Activity context;
        private List<TargetDurationData> Data { get; set; }

        /// <summary>
        /// Maps user id to full name. ToDictionary throws if two users share an id.
        /// </summary>
        private Dictionary<Guid, string> PortalUsers { get; set; }

        public PastDurationAdapter()
        {
        }

        public PastDurationAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastDurationAdapter(Activity context, Guid targetId)
        {
            this.context = context;
            PortalUsers = AppSingleton.Repository.GetUsers().ToDictionary(x => x.PortalUserId, x => x.FullName);
            Data = AppSingleton.Repository.GetPastDurationData(targetId).ToList();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses convertView when the ListView passes one back.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);
            var note = Data[position];

            var titleTextView = view.FindViewById<TextView>(Resource.Id.item_titleTextView);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.item_messageTextView);

            
            // Ids not found in the user map show the literal " unknown", which starts with a
            // space.
            var userName = PortalUsers.ContainsKey(note.TherapistId) ? PortalUsers[note.TherapistId] : " unknown";
            // Dividing by 60d forces floating-point division before Floor. For 125 seconds,
            // minutes is 2 and seconds is 125 % 60 = 5.
            var minutes = Math.Floor(note.DurationInSeconds / 60d);
            var seconds = note.DurationInSeconds % 60d;
            // The "s" suffix is added only for values above 1. So 125 seconds reads "2 mins, 5
            // secs", while 60 seconds reads "1 min, 0 sec".
            var durationStr = string.Format("{0} min{1}, {2} sec{3}", minutes, minutes > 1 ? "s" : "", seconds, seconds > 1 ? "s" : "");

            titleTextView.Text = note.LocalTime.ToString("g");
            messageTextView.Text = durationStr + " by " + userName;

            return view;
        }

        public override int Count
        {
            get { return Data.Count; }
        }

        public override TargetDurationData this[int position]
        {
            get { return Data[position]; }
        }
    }
}
