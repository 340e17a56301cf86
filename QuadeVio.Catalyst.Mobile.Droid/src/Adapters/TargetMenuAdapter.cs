/*
 * Supplies the list rows for a target's side menu, with up to three entries: notes, past data and
 * program instructions. The constructor builds all three for the target's kind and keeps only
 * those whose HideOption is false, in that fixed order. GetView shows each option's DisplayName in
 * a recycled or newly inflated row, and positions double as item ids.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class TargetMenuAdapter : BaseAdapter<TargetMenuOption>
    {
        Activity activity;
        /// <summary>
        /// Filled only by the target constructor; the other constructors leave it unset.
        /// </summary>
        List<TargetMenuOption> MenuOptions { get; set; }

        public TargetMenuAdapter() { }

        public TargetMenuAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public TargetMenuAdapter(Activity context, Target target)
        {
            activity = context;

            MenuOptions = new List<TargetMenuOption>();

            // Task targets get the label "Past Trips"; every other kind gets "Past Data".
            var pastDataLabel = target.TargetKind != (int)TargetKind.Task ? "Past Data" : "Past Trips";
            var notesMenuOption = new TargetMenuOption("Notes", MenuOption.Notes, (TargetKind)target.TargetKind);
            var pastDataOption = new TargetMenuOption(pastDataLabel, MenuOption.PastData, (TargetKind)target.TargetKind);
            var programInstructions = new TargetMenuOption("Program Instructions", MenuOption.ProgramInstructions, (TargetKind)target.TargetKind);

            // Whether an option is hidden is decided by the option for the given target kind, so
            // the list can hold fewer than three entries.
            if (!notesMenuOption.HideOption) {
                MenuOptions.Add(notesMenuOption);
            }
            if (!pastDataOption.HideOption) {
                MenuOptions.Add(pastDataOption);
            }
            if (!programInstructions.HideOption) {
                MenuOptions.Add(programInstructions);
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as is and only its label text is overwritten.
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.cell_viewprograms, parent, false);
            var menuOption = MenuOptions[position];
            var label = view.FindViewById<TextView>(Resource.Id.cell_programname);
            label.Text = menuOption.DisplayName;

            return view;
        }

        public override int Count {
            get { return MenuOptions.Count; }
        }

        public override TargetMenuOption this[int position] {
            get { return MenuOptions[position]; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                // Dropping the activity reference lets the adapter outlive the activity without
                // holding it.
                activity = null;
            }

            base.Dispose(disposing);
        }

        public override long GetItemId(int position) { return position; }
    }
}
