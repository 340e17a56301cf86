using System;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    /// <summary>
    /// Class defines time picker dialogue
    /// </summary>
    /// <seealso cref="AndroidX.Fragment.App.DialogFragment" />
    public class TimePickerDialog : AndroidX.Fragment.App.DialogFragment, Android.App.TimePickerDialog.IOnTimeSetListener
    {
        #region Private Variables
        private Android.App.TimePickerDialog timePickerDialog;
        private DateTime selectedTime = DateTime.Now;
        #endregion Private Variables

        /// <summary>
        /// Gets or sets an event for time selection.
        /// </summary>
        /// <value>
        /// The time selected.
        /// </value>
        public EventHandler<TimeSelectedArgs> TimeSelected { get; set; }

        /// <summary>
        /// Prevents a default instance of the <see cref="TimePickerDialog"/> class from being created.
        /// </summary>
        private TimePickerDialog()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="TimePickerDialog"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        public TimePickerDialog(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
        #region Method

        /// <summary>
        /// Called when time is set in picker.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="hourOfDay">The hour of day.</param>
        /// <param name="minute">The minute.</param>
        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            selectedTime = new DateTime(selectedTime.Year, selectedTime.Month, selectedTime.Day, hourOfDay, minute, 0);
            var timeSelectedArgs = new TimeSelectedArgs(selectedTime);
            TimeSelected?.Invoke(this, timeSelectedArgs);
        }

        /// <summary>
        /// Activates a new instance dialog without preset Date and time.
        /// </summary>
        /// <returns>The new instance.</returns>
        public static TimePickerDialog NewInstance()
        {
            return NewInstance(DateTime.MinValue);
        }

        /// <summary>
        /// Activates a new instance dialog with preset Date and time.
        /// </summary>
        /// <param name="initialTime">The initial time.</param>
        /// <returns></returns>
        public static TimePickerDialog NewInstance(DateTime initialTime)
        {
            TimePickerDialog timePickerDialog = new TimePickerDialog();
            if (DateTime.MinValue != initialTime)
            {
                timePickerDialog.selectedTime = initialTime;
            }
            return timePickerDialog;
        }

        /// <summary>
        /// Called when [create dialog].
        /// </summary>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        /// <returns>
        /// Dialog.
        /// </returns>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            timePickerDialog = new Android.App.TimePickerDialog(this.Activity, this,
                                                   selectedTime.Hour, selectedTime.Minute, false);

            return timePickerDialog;
        }

        /// <summary>
        /// Called when [destroy].
        /// </summary>
        public override void OnDestroy()
        {
            timePickerDialog.NullSafeDispose();
            timePickerDialog = null;
            base.OnDestroy();
            Dispose();
        }
        #endregion Methods
    }
}
