/*
 * Lists past echoic records for a target. Each row shows the local time, then whichever ratings
 * are present and the therapist's name. The constructor loads the user map and the records once.
 * GetView builds the rating text from the nullable fields in a fixed order: V, A, T, S, R.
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
    public class PastEchoicAdapter : BaseAdapter<TargetEchoicData>
    {
        private Activity context;
        /// <summary>
        /// Holds the repository's list as returned, with no copy made.
        /// </summary>
        private IList<TargetEchoicData> Data { get; set; }

        private Dictionary<Guid, string> PortalUsers { get; set; }

        public PastEchoicAdapter()
        {
        }

        public PastEchoicAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastEchoicAdapter(Activity context, Guid targetId)
        {
            this.context = context;
            // ToDictionary throws if two users share an id.
            PortalUsers = AppSingleton.Repository.GetUsers().ToDictionary(x => x.PortalUserId, x => x.FullName);
            Data = AppSingleton.Repository.GetPastEchoicData(targetId);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);
            var note = Data[position];

            var titleTextView = view.FindViewById<TextView>(Resource.Id.item_titleTextView);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.item_messageTextView);

            // Each rating that has a value is appended as "<letter>:<value>, ". Missing ratings
            // are skipped entirely rather than shown as blank.
            var echoicData = string.Empty;

            if (note.Volume.HasValue)
            {
                echoicData += string.Format("V:{0}, ", note.Volume.Value);
            }

            if (note.Articulation.HasValue)
            {
                echoicData += string.Format("A:{0}, ", note.Articulation.Value);
            }

            if (note.Intonation.HasValue)
            {
                echoicData += string.Format("T:{0}, ", note.Intonation.Value);
            }

            if (note.Speed.HasValue)
            {
                echoicData += string.Format("S:{0}, ", note.Speed.Value);
            }

            if (note.Rhythm.HasValue)
            {
                echoicData += string.Format("R:{0}, ", note.Rhythm.Value);
            }

            // Trims the trailing ", ". For example, Volume 3 and Speed 2 give "V:3, S:2, ", which
            // becomes "V:3, S:2". Any appended part is at least five characters long, so an empty
            // string is never cut. With no ratings at all, the message starts with " by ".
            if (echoicData.Length > 2)
            {
                echoicData = echoicData.Substring(0, echoicData.Length - 2);
            }

            // A missing user id falls back to the literal " unknown", which keeps its leading
            // space.
            var userName = PortalUsers.ContainsKey(note.TherapistId) ? PortalUsers[note.TherapistId] : " unknown";

            // "g" uses the culture's short date and short time.
            titleTextView.Text = note.LocalTime.ToString("g");
            messageTextView.Text = echoicData + " by " + userName;

            return view;
        }

        public override int Count
        {
            get { return Data.Count; }
        }

        public override TargetEchoicData this[int position]
        {
            get { return Data[position]; }
        }
    }
}
