/*
 * Binds a list of form responses to history rows that show each response's date and time, or a
 * placeholder for a form not yet answered. GetView converts the stored UTC timestamp into the
 * current student's time zone through the shared TeachingService before formatting it. The adapter
 * reads the list it was given without copying it, so Count and the indexer follow whatever that
 * list holds.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Models.Read;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class FormBuilderListAdapter : BaseAdapter<FormResponseModel>
    {
        readonly IList<FormResponseModel> data;

        Activity context;

        public FormBuilderListAdapter()
        {
        }

        public FormBuilderListAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public FormBuilderListAdapter(Activity context, IList<FormResponseModel> data)
        {
            this.context = context;
            this.data = data;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.form_builder_history_item, parent, false);
            FormResponseModel data = this.data[position];
            TextView dateTextView = view.FindViewById<TextView>(Resource.Id.date_text_view);
            TextView timeTextView = view.FindViewById<TextView>(Resource.Id.time_text_view);
            // A response without ResponseTimeStampUtc keeps this placeholder and an empty time.
            string formDate = "-- New Form --";
            string formTime = string.Empty;

            var student = TeachingService.Instance.Student;
            if (data.ResponseTimeStampUtc.HasValue)
            {
                var localTime = student.ConvertDateTimeToStudentTimezone(data.ResponseTimeStampUtc.Value);
                // MM/dd/yyyy pads month and day to two digits, so the seventh day of March shows
                // as 03/07 followed by the four-digit year; "t" is the current culture's short
                // time pattern.
                formDate = localTime.ToString("MM/dd/yyyy");
                formTime = localTime.ToString("t");
            }

            dateTextView.Text = formDate;
            timeTextView.Text = formTime;
            return view;
        }

        public override int Count
        {
            get { return data.Count; }
        }

        public override FormResponseModel this[int position]
        {
            get { return data[position]; }
        }
    }
}
