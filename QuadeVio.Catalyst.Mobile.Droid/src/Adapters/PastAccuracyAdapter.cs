/*
 * Lists past accuracy records for a target, one row per record, showing the local time as the
 * title and the prompt code and therapist name below it. The constructor loads the records, the
 * student's prompt codes and all users once, building two lookup dictionaries. GetView only reads
 * from these dictionaries and falls back when an id is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

using Android.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class PastAccuracyAdapter : BaseAdapter<TargetData>
    {
        private readonly IList<TargetData> data;
        private Activity context;

        /// <summary>
        /// Maps each user id to a full name. It is filled once in the constructor.
        /// </summary>
        private Dictionary<Guid, string> PortalUsers { get; set; }

        /// <summary>
        /// Maps each of the student's prompt code ids to its label.
        /// </summary>
        private Dictionary<Guid, string> PromptCodes { get; set; }

        public PastAccuracyAdapter()
        {
        }

        public PastAccuracyAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PastAccuracyAdapter(Activity context, Guid targetId, Student student)
        {
            this.context = context;
            data = AppSingleton.Repository.GetPastAccuracyData(targetId);
            // ToDictionary throws on a duplicate key, so the prompt codes must have unique ids.
            // The same holds for user ids on the next line.
            PromptCodes = AppSingleton.Repository.GetPromptCodes(student).ToDictionary(x => x.PromptCodeId, x => x.Label);
            PortalUsers = AppSingleton.Repository.GetUsers().ToDictionary(x => x.PortalUserId, x => x.FullName);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses the recycled row when one is given, and otherwise inflates the generic
            // two-line item.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);
            var note = data[position];

            var titleTextView = view.FindViewById<TextView>(Resource.Id.item_titleTextView);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.item_messageTextView);

            // If the record's prompt code is not among the student's codes, the abbreviation
            // stored on the record is shown instead.
            var promptCode = PromptCodes.ContainsKey(note.PromptCodeId) ? PromptCodes[note.PromptCodeId] : note.PromptCodeAbbrev;
            var userName = PortalUsers.ContainsKey(note.TherapistId) ? PortalUsers[note.TherapistId] : " unknown";

            // "g" is the culture's short date plus short time.
            titleTextView.Text =  note.LocalTime.ToString("g");                
            messageTextView.Text = promptCode + " by " + userName;

            return view;
        }

        public override int Count
        {
            get { return data.Count; }
        }

        public override TargetData this[int position]
        {
            get { return data[position]; }
        }

    }
}
