/*
 * Lists one row per assessment session found in the given preference item data, showing that
 * session's time stamp. The constructor groups the data by SessionId into Results. For each
 * session it keeps the last record's time stamp and the first record's measurement. Count and
 * GetView both read that dictionary.
 */
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain.RawData;
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class PreferenceResultListAdapter : BaseAdapter
    {
        private AssessmentsActivity activity;
        private IEnumerable<PreferenceItemData> data;
        public Dictionary<Guid, Tuple<string, int>> Results { get; set; }

        public override int Count => Results.Count;

        public PreferenceResultListAdapter(AssessmentsActivity parent, IEnumerable<PreferenceItemData> preferenceItemData)
        {
            this.data = preferenceItemData;
            this.activity = parent;

            // ToString("g") gives the short date and short time for the current culture. The time
            // stamp comes from the last record in each group, following the input's order.
            this.Results = this.data.GroupBy(g => g.SessionId).Select(x => new { Key = x.Key, TimeStamp = x.Last().TimeStamp.ToString("g"), Measurement = x.First().Measurement }).ToDictionary(k => k.Key, v => Tuple.Create(v.TimeStamp, v.Measurement));
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? this.activity.LayoutInflater.Inflate(Resource.Layout.preference_item_active, parent, false);
            // Rows are taken by position from the dictionary's enumeration order.
            var items = this.Results.ElementAt(position);
            view.FindViewById<TextView>(Resource.Id.timestamp).Text = items.Value.Item1;
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.activity = null;
            }

            base.Dispose(disposing);
        }
    }
}
