/*
 * Lets the user pick a minutes-and-seconds interval from two lists and reports it through
 * IntervalSelected. OnCreateView reads the starting values from Arguments. OnViewCreated attaches
 * the adapters and selects those positions, and OnResume wires the list and button handlers and
 * calls Time to show the current value. Each list tap updates minutes or seconds, refreshes the
 * label and re-checks the minimum from SetMinimumTime; if the total is too short, Set is disabled
 * and the label turns red. Both Set and Cancel raise IntervalSelected and then dismiss, differing
 * only in the canceled flag.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    using System;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Widget;
    using Android.OS;
    using QuadeVio.Catalyst.Mobile.Droid.Adapters;
    using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
    using QuadeVio.Catalyst.Extensions;
    using JavaObject = Java.Lang.Object;
    using Android.Runtime;
    using Android.Views;
    using AndroidX.Fragment.App;
    using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

    public class IntervalPickerDialog : DialogFragment
    {
        private AlertDialog.Builder builder;
        private Button cancel;
        /// <summary>
        /// Sent with each IntervalSelected event so handlers can tell Cancel from Set.
        /// </summary>
        private bool canceled;
        private int minutes;
        private MinuteAdapter minutesAdapter;
        private ListView minutesList;
        private int seconds;
        private SecondAdapter secondsAdapter;
        private ListView secondsList;
        private TextView selectedText;
        private Button set;
        /// <summary>
        /// Display text such as "2 Min, 15 Sec", built by Time and passed on in IntervalArgs.
        /// </summary>
        private string time;
        /// <summary>
        /// Lower bound in seconds for enabling Set; it stays 0 unless SetMinimumTime is called.
        /// </summary>
        private int minimumSeconds;

        public EventHandler<IntervalArgs> IntervalSelected { get; set; }

        /// <summary>
        /// For example, 2 minutes and 15 seconds give 2 * 60 + 15 = 135.
        /// </summary>
        private int TotalSeconds => this.minutes * 60 + this.seconds;

        public IntervalPickerDialog()
        {
        }

        public IntervalPickerDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static IntervalPickerDialog NewInstance(int minutes = 0, int seconds = 0)
        {
            var dialog = new IntervalPickerDialog { Arguments = new Bundle() };
            // Stored in Arguments and read back in OnCreateView, so the starting values come from
            // the bundle rather than being passed straight to the fields.
            dialog.Arguments.PutInt("minutes_key", minutes);
            dialog.Arguments.PutInt("seconds_key", seconds);
            return dialog;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.secondsAdapter = new SecondAdapter(this.Activity);
            this.minutesAdapter = new MinuteAdapter(this.Activity);
            this.secondsList.Adapter = this.secondsAdapter;
            this.minutesList.Adapter = this.minutesAdapter;
            // Selection is applied again here because the adapters are attached only now; the
            // stored value is used directly as the list position.
            this.secondsList.SetSelection(this.seconds);
            this.minutesList.SetSelection(this.minutes);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.minutes = this.Arguments.GetInt("minutes_key");
            this.seconds = this.Arguments.GetInt("seconds_key");
            var view = LayoutInflater.From(this.Activity).Inflate(Resource.Layout.Dialog_Fragment_IntervalTimePicker, null);
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            this.selectedText = view.FindViewById<TextView>(Resource.Id.tvw_selected_time);
            this.secondsList = view.FindViewById<ListView>(Resource.Id.lst_seconds);
            this.secondsList.SetSelection(this.seconds);
            this.minutesList = view.FindViewById<ListView>(Resource.Id.lst_minutes);
            this.minutesList.SetSelection(this.minutes);
            this.set = view.FindViewById<Button>(Resource.Id.btn_set_time);
            this.cancel = view.FindViewById<Button>(Resource.Id.btn_cancel);
            this.set.TransformationMethod = null;
            this.cancel.TransformationMethod = null;
            // Sets the initial Set button state before any tap; Time reruns this check in
            // OnResume.
            this.ValidateCanSet();

            return view;
        }

        private void CancelClick(object sender, EventArgs e)
        {
            // Cancel still raises IntervalSelected with the current time and total, marked as
            // canceled, so handlers must check that flag.
            this.canceled = true;
            this.UpdateTime();
            this.Dismiss();
        }

        private void SetClick(object sender, EventArgs e)
        {
            this.canceled = false;
            this.UpdateTime();
            this.Dismiss();
        }

        private void UpdateTime()
        {
            // Uses time as last built by Time, which OnResume calls right after wiring the
            // buttons.
            var args = new IntervalArgs(this.time, this.TotalSeconds, this.canceled);
            this.IntervalSelected?.Invoke(this, args);
        }

        public override void OnPause()
        {
            base.OnPause();
            this.RemoveHandlers();
        }

        public override void OnResume()
        {
            base.OnResume();
            this.AddHandlers();
            this.Time();
        }

        private void RemoveHandlers()
        {
            if (this.secondsList != null)
            {
                this.secondsList.ItemClick -= this.SecondsClick;
            }

            if (this.minutesList != null)
            {
                this.minutesList.ItemClick -= this.MinutesClick;
            }

            if (this.set != null)
            {
                this.set.Click -= this.SetClick;
            }

            if (this.cancel != null)
            {
                this.cancel.Click -= this.CancelClick;
            }
        }

        private void AddHandlers()
        {
            this.minutesList.ItemClick += this.MinutesClick;
            this.secondsList.ItemClick += this.SecondsClick;
            this.set.Click += this.SetClick;
            this.cancel.Click += this.CancelClick;
        }

        public override void OnDestroy()
        {
            // Detaches the handlers again before the views are released; removing a handler that
            // is not subscribed has no effect.
            this.RemoveHandlers();
            this.secondsAdapter.NullSafeDispose();
            this.minutesAdapter.NullSafeDispose();
            this.minutesList.NullSafeDispose();
            this.secondsList.NullSafeDispose();
            this.selectedText.NullSafeDispose();
            this.cancel.NullSafeDispose();
            this.set.NullSafeDispose();
            this.minutesList = null;
            this.secondsList = null;
            this.selectedText = null;
            this.cancel = null;
            this.set = null;
            this.minutesAdapter = null;
            this.secondsAdapter = null;

            base.OnDestroy();
            this.Dispose();
        }

        private void MinutesClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter maps the tapped position to its value, which replaces the stored
            // minutes.
            this.minutes = this.minutesAdapter[e.Position];
            this.Time();
        }

        private void SecondsClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            this.seconds = this.secondsAdapter[e.Position];
            this.Time();
        }

        private void Time()
        {
            this.time = $"{this.minutes} Min, {this.seconds} Sec";
            this.selectedText.Text = this.time;
            this.ValidateCanSet();
            // Set is enabled only when the total meets the minimum. For example, with a minimum of
            // 30, 0 Min 20 Sec gives 20 < 30, so Set is disabled and the label turns red.
            if (this.set.Enabled)
            {
                this.selectedText.SetBackgroundColor(Color.Transparent);
            }
            else
            {
                this.selectedText.SetBackgroundColor(Color.Red);
            }
        }

        private void ValidateCanSet()
        {
            this.set.Enabled = this.TotalSeconds >= this.minimumSeconds;
            this.set.SetBackgroundColor(this.set.Enabled ? Color.LightGray : Color.WhiteSmoke);
            this.set.SetTextColor(this.set.Enabled ? Color.Black : Color.Gray);
        }

        /// <summary>
        /// Takes effect at the next ValidateCanSet, which runs from OnCreateView and on every Time
        /// call; calling it before showing the dialog lets the first check use it.
        /// </summary>
        public void SetMinimumTime(int minimumSeconds)
        {
            this.minimumSeconds = minimumSeconds;
        }
    }
}
