/*
 * Shows a target's past toilet trips in an Android list, with one row per trip, built from a list
 * read from the repository once when the adapter is created. Each row has two lines. The first is
 * the local time, plus the duration in minutes and seconds when one is recorded. The second names
 * the initiation and the flags set on the trip.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;
using System.Linq;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>
    /// Adapter for managing Past toilet trips
    /// </summary>
    public class PastToiletTripsAdapter : BaseAdapter<ToiletData>
    {
        private readonly IList<ToiletData> pastTargetData;
        private Activity context;

        public override int Count => pastTargetData.Count;

        public override ToiletData this[int position] => pastTargetData[position];

        public PastToiletTripsAdapter() { }

        public PastToiletTripsAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        { }

        public PastToiletTripsAdapter(Activity context, Guid targetId)
        {
            this.context = context;
            // The trips are copied into a list here and never reloaded, so later changes in the
            // repository show only in a new adapter.
            pastTargetData = AppSingleton.Repository.GetPastToiletTrips(targetId).ToList();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                context = null;
            }

            base.Dispose(disposing);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.past_toilet_trip, parent, false);
            ToiletData trip = pastTargetData[position];

            // Duration is in seconds. For example, 135 gives Floor(2.25) = 2 minutes and 135 % 60
            // = 15 seconds. A missing duration counts as 0 here, but the duration is then left off
            // the time line.
            double minutes = Math.Floor((double)(trip.Duration ?? 0) / 60);
            double seconds = (double)(trip.Duration ?? 0) % 60;

            string abbreviationText = trip.Abbreviation + " Initiation. ";
            if (trip.BmOn) { abbreviationText += "BMOn, "; }
            if (trip.BmOff) { abbreviationText += "BMOff, "; }
            if (trip.UriOn) { abbreviationText += "UAOn, "; }
            if (trip.UriOff) { abbreviationText += "UAOff, "; }
            if (trip.NoVoid) { abbreviationText += "No Void, "; }
            // Drops the last two characters, which is the trailing ", " after the last flag. With
            // no flags set it drops the ". " after Initiation instead, so an abbreviation A gives
            // just "A Initiation".
            abbreviationText = abbreviationText.Substring(0, abbreviationText.Length - 2);

            string timeText = trip.LocalTime.ToShortTimeString();
            if (trip.Duration.HasValue) { timeText += " - " + string.Format("{0} Min, {1} Sec", minutes, seconds); }

            TextView timelabel = view.FindViewById<TextView>(Resource.Id.timelabel);
            TextView abbreviationlabel = view.FindViewById<TextView>(Resource.Id.abbreviationlabel);

            timelabel.Text = timeText;
            abbreviationlabel.Text = abbreviationText;

            return view;
        }
    }
}
