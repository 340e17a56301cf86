/*
 * Wraps the platform date picker in a DialogFragment and raises DateSelected with the picked date.
 * NewInstance seeds the starting date. OnCreateDialog builds the platform dialog from that date
 * with this class as listener, and OnDateSet stores the result and fires the event.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    using System;
    using Android.OS;
    using Android.Runtime;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
    using QuadeVio.Catalyst.Extensions;
    using JavaObject = Java.Lang.Object;
    public class DatePickerDialog : DialogFragment, Android.App.DatePickerDialog.IOnDateSetListener
    {
        public EventHandler<DateSelectedArgs> DateSelected { get; set; }

        public DateTime SelectedDate => this.selectedDate;

        /// <summary>
        /// Defaults to the time the instance is created when NewInstance is given no date.
        /// </summary>
        private DateTime selectedDate = DateTime.Now;
        private Android.App.DatePickerDialog datePickerDialog;

        private DatePickerDialog()
        {

        }

        public DatePickerDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Platform months run 0 to 11 while DateTime months run 1 to 12, so 0 (January)
            // becomes month 1; OnCreateDialog applies the reverse step.
            this.selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            var args = new DateSelectedArgs(this.selectedDate);

            this.DateSelected?.Invoke(this, args);
        }

        public static DatePickerDialog NewInstance()
        {
            return DatePickerDialog.NewInstance(DateTime.MinValue);
        }

        public static DatePickerDialog NewInstance(DateTime initialDate)
        {
            var dialog = new DatePickerDialog();

            // DateTime.MinValue marks "no date given", so the parameterless overload keeps the
            // DateTime.Now default.
            if (DateTime.MinValue != initialDate)
            {
                dialog.selectedDate = initialDate;
            }

            return dialog;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {

            this.datePickerDialog = new Android.App.DatePickerDialog(this.Activity, this, this.selectedDate.Year, this.selectedDate.Month - 1, this.selectedDate.Day);
            return this.datePickerDialog;
        }

        public override void OnDestroy()
        {
            this.datePickerDialog.NullSafeDispose();
            this.datePickerDialog = null;

            base.OnDestroy();
            this.Dispose();
        }
    }
}
