/*
 * Lists the current student's latest target data, as the repository returns it when the adapter is
 * built, with one button per record. Tapping a button asks for confirmation. On yes, the undo is
 * added to the command log under the signed-in user, the record leaves the list, and the teaching
 * service is told to undo that target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>The student's latest recorded target data; tapping one and confirming undoes it.</summary>
    public class UndoDataAdapter : BaseAdapter<TargetDataToUndo>
    {
        Activity activity;
        List<TargetDataToUndo> data;

        public UndoDataAdapter() { }

        public UndoDataAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public UndoDataAdapter(Activity activity)
        {
            this.activity = activity;
            // Loaded only here; afterwards the list changes only through removals in UndoClick.
            data = AppSingleton.Repository.GetLast20TargetData(TeachingService.Instance.Student.StudentCaseId).ToList();
        }

        public override TargetDataToUndo this[int position] => data[position];

        public override int Count => data.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var button = (Button)(convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.view_button, parent, false));
            if (convertView == null)
            {
                // The handler is attached only when a new button is inflated, because a recycled
                // button already has it and would otherwise fire twice.
                button.Click += UndoClick;
            }
            var item = data[position];
            // The row's position, which UndoClick reads to find the record.
            button.Tag = position;
            // Removing the transformation method shows the text as written instead of in the
            // button's default capitals.
            button.TransformationMethod = null;
            // Shows the prompt code name, or the abbreviation when the name is null.
            button.Text = $"{item.DateTimeOfSession.ToLocalTime():g}  {item.ProgramName}: {item.Name}  {item.PromptCodeName ?? item.Abbreviation}";
            return button;
        }

        void UndoClick(object sender, EventArgs e)
        {
            // The record is looked up at tap time, before the dialog opens, so the dialog acts on
            // that record.
            var item = data[(int)((View)sender).Tag];
            new AlertDialog.Builder(activity)
                .SetTitle("Undo")
                .SetMessage($"Undo the data recorded for {item.Name}?")
                .SetPositiveButton("Yes", (s, args) =>
                {
                    var user = TeachingService.Instance.User;
                    // The undo is logged first; the list is then shrunk and redrawn, and only then
                    // is the teaching service told.
                    CommandLogService.Instance.AddToCommandLog(new UndoTargetData(item.TargetId, item.TargetDataId), user.PortalUserId, user.OrganizationId);
                    data.Remove(item);
                    NotifyDataSetChanged();
                    TeachingService.Instance.UndoTarget(item.TargetId);
                })
                .SetNegativeButton("No", (s, args) => { })
                .Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
