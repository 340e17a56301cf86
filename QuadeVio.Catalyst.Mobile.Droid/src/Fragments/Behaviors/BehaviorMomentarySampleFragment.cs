/*
 * Shows the momentary time sampling screen for the current student. It lists that student's
 * behaviors whose data type is momentary time sampling and lets the user pick an interval, then
 * start or stop sampling through TeachingService. OnCreateView inflates the layout, caches the
 * buttons and list, and slides the view up. OnViewCreated runs after it, fills the list and sets
 * the button states from whether sampling is already running. Click handlers are attached in
 * OnResume and removed in OnPause, and the interval picker reports back through IntervalSelected,
 * which sets the interval that StartClick later passes to StartMomentary.
 */
using System;
using System.Linq;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using Android.OS;
using Android.Views;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Domain;
using Fragment = AndroidX.Fragment.App.Fragment;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors
{
    public class BehaviorMomentarySampleFragment : Fragment
    {
        Button durationChooser, startButton, stopButton;
        IntervalPickerDialog intervalDialog;
        MomentarySampleAdapter momentarySampleAdapter;
        /// <summary>
        /// Interval in seconds handed to StartMomentary. It comes from the student's setting, from
        /// a session already running, or from the picker.
        /// </summary>
        int momentarySampleInterval;
        /// <summary>
        /// Minute and second parts of the interval as computed in OnViewCreated. They seed every
        /// new picker dialog and are not changed by IntervalSelected.
        /// </summary>
        int minutes;
        int seconds;
        ListView momentarySampleList;
        /// <summary>
        /// Student taken from TeachingService when the view is created. Its LockIntervalSettings
        /// decides whether the interval button is enabled while sampling is stopped.
        /// </summary>
        Student server_student;

        public BehaviorMomentarySampleFragment() { }

        public BehaviorMomentarySampleFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Start offset in pixels for the slide-up animation, scaled by screen density and
        /// truncated to int. For example, a density of 1.5 gives 1050.
        /// </summary>
        public int AnimationHeight => (int)(700 * DeviceSingleton.Instance.DeviceInfo.Density);

        public static BehaviorMomentarySampleFragment NewInstance()
        {
            var fragment = new BehaviorMomentarySampleFragment();
            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            server_student = TeachingService.Instance.Student;
            // Keeps only the behaviors whose DataType equals the momentary time sampling value.
            var momentourSampleList = QuadeVio.Catalyst.Infrastructure.V1.Bootstrap.AppSingleton.Repository.GetBehaviors(server_student.StudentCaseId)
                 .Where(x => x.DataType == (int)SlotSample.MomentaryTimeSampling).ToList();
            momentarySampleAdapter = new MomentarySampleAdapter(Activity, momentourSampleList, momentarySampleList, hideScoring: true);
            // momentarySampleList was found in OnCreateView, which Android runs before
            // OnViewCreated, so it is already assigned here.
            momentarySampleList.Adapter = momentarySampleAdapter;
            // A stored interval of 0 falls back to 300 seconds. Any other value, such as 90, is
            // used as is.
            momentarySampleInterval = server_student.MomentaryTimeSampleIntervalInSeconds == 0 ? 300 : server_student.MomentaryTimeSampleIntervalInSeconds;
            int? mts_running_interval = null;
            var isMomentaryRunning = TeachingService.Instance.IsMomentarRunning(Guid.Empty, out mts_running_interval);
            // A running session's own interval replaces the stored one. If the service reports
            // running but gives no interval, the stored value stays.
            if (isMomentaryRunning && mts_running_interval.HasValue)
            {
                momentarySampleInterval = mts_running_interval.Value;
            }

            // While running, only Stop is shown and the interval cannot be changed. While stopped,
            // Start is shown and the interval button follows the student's lock setting.
            if (isMomentaryRunning)
            {
                startButton.Visibility = ViewStates.Gone;
                durationChooser.Enabled = false;
                stopButton.Visibility = ViewStates.Visible;
            }

            else if (!isMomentaryRunning)
            {
                stopButton.Visibility = ViewStates.Gone;
                startButton.Visibility = ViewStates.Visible;
                durationChooser.Enabled = !server_student.LockIntervalSettings;
            }

            var duration = momentarySampleInterval.ToDuration();
            minutes = (int)duration.Minutes;
            seconds = (int)duration.Seconds;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_behavior_momentary_sample, container, false); 
            durationChooser = rootView.FindViewById<Button>(Resource.Id.btnIntervalChooser);
            startButton = rootView.FindViewById<Button>(Resource.Id.btnMomentaryTimeSampleStart);
            stopButton = rootView.FindViewById<Button>(Resource.Id.btnMomentaryDurationStop);

            // Clearing the transformation method shows button text as written, instead of the
            // theme's default transformation such as all caps.
            durationChooser.TransformationMethod = null;
            startButton.TransformationMethod = null;
            stopButton.TransformationMethod = null;

            momentarySampleList = rootView.FindViewById<ListView>(Resource.Id.lvbehavioursSample);

            // Moves the view from AnimationHeight pixels below its place up to its place over 500
            // ms. FillAfter keeps it at the end position afterwards.
            var slideUp = new Android.Views.Animations.TranslateAnimation(0, 0, AnimationHeight, 0)
            {
                Duration = 500,
                FillAfter = true
            };

            rootView.StartAnimation(slideUp);

            return rootView;
        }

        private void IntervalSelected(object sender, IntervalArgs args)
        {
            // On cancel only the label resets. momentarySampleInterval keeps its previous value,
            // so Start still uses the last accepted interval.
            if (!args.CancelIntervalSelection)
            {
                durationChooser.Text = args.SelectedInterval;
                momentarySampleInterval = args.TotalSeconds;
            }
            else
            {
                durationChooser.Text = "--Choose--";
            }

            // The handler detaches itself after one result, so each dialog reports once.
            // ShowPopoverPicker attaches it again to every new dialog.
            intervalDialog.IntervalSelected -= IntervalSelected;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are added here and removed in OnPause, so each resume adds exactly one.
            // Without the removal, a click after two resumes would run its handler twice.
            stopButton.Click += StopClick;
            startButton.Click += StartClick;
            durationChooser.Click += ShowPopoverPicker;
            
        }

        public override void OnPause()
        {
            base.OnPause();
            // These null checks skip fields that were never assigned or were already cleared in
            // OnDestroy.
            if(startButton != null)
                startButton.Click -= StartClick;
            
            if(stopButton != null)
                stopButton.Click -= StopClick;

            if(durationChooser != null)
                durationChooser.Click -= ShowPopoverPicker;

            if(intervalDialog != null)
                intervalDialog.IntervalSelected -= IntervalSelected;
        }

        void StopClick(object sender, EventArgs e)
        {
            TeachingService.Instance.StopMomentary(Guid.Empty);
            stopButton.Visibility = ViewStates.Gone;
            startButton.Visibility = ViewStates.Visible;
            // The interval button is re-enabled only if the student's interval settings are not
            // locked.
            durationChooser.Enabled = !server_student.LockIntervalSettings;
        }

        void StartClick(object sender, EventArgs e)
        {
            stopButton.Visibility = ViewStates.Visible;
            startButton.Visibility = ViewStates.Gone;
            // Starts sampling with the current interval, which may have come from the picker. The
            // interval button stays disabled until StopClick.
            TeachingService.Instance.StartMomentary(Guid.Empty, momentarySampleInterval);
            durationChooser.Enabled = false;
        }

        void ShowPopoverPicker(object sender, EventArgs e)
        {
            intervalDialog = IntervalPickerDialog.NewInstance(minutes,seconds);
            intervalDialog.SetMinimumTime(Constants.MTS_MINIMUM_INTERVAL_IN_SECONDS);
            // The dialog is shown through the host activity, which must be a TeachingActivity or
            // the cast throws InvalidCastException.
            intervalDialog.IntervalSelected += IntervalSelected;
            ((TeachingActivity)Activity).LoadFragment(intervalDialog, false, 0, true, "dateInterval");
        }

        public override void OnDestroy()
        {
            // Disposes the adapter, dialog and buttons, then clears the fields so that later null
            // checks treat them as gone.
            momentarySampleAdapter.NullSafeDispose();
            intervalDialog.NullSafeDispose();
            durationChooser.NullSafeDispose();
            startButton.NullSafeDispose();
            stopButton.NullSafeDispose();

            intervalDialog = null;
            durationChooser = null;
            startButton = null;
            stopButton = null;
            momentarySampleAdapter = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
