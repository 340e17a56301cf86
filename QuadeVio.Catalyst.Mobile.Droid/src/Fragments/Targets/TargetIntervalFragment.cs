/*
 * Drives the partial-interval screen for the current target. It shows the interval number, the
 * time left, the total duration and whether the current interval is for recording or observing.
 * OnViewCreated loads the target's interval schedule, if it has one, and fills in placeholder
 * text. After that, each TeachingService timer tick calls RefreshDisplay, which reads the session
 * from PartialInterval on the UI thread. The check button toggles this target's behavior for the
 * current interval, and the timer and click handlers are attached only between OnResume and
 * OnPause.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using System;
using Context = QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetIntervalFragment : BaseTargetFragment
    {
        private Domain.User user;
        private Student student;
        private IntervalSchedule intervalSchedule;
        private Button checkButton;
        private View intervalDescription;
        private TextView intervalNum;
        private View intervalRecording;
        private TextView record;
        private TextView remaining;
        private TextView sessionDuration;
        private TextView status;
        private TextView intervalError;
        /// <summary>
        /// Set once in OnViewCreated; when false, intervalSchedule stays null and RefreshDisplay
        /// only shows the error text.
        /// </summary>
        private bool HasIntervalSchedule;
        /// <summary>
        /// Last selection state drawn on the check button; RefreshDisplay compares the session's
        /// value against it so the drawable changes only when the two differ.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Cleared in OnPause so that a refresh already posted to the UI thread does nothing once
        /// the fragment is paused.
        /// </summary>
        private bool fragmentInView = true;

        public TargetIntervalFragment() { }
        public TargetIntervalFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static TargetIntervalFragment NewInstance()
        {
            var fragment = new TargetIntervalFragment {  };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.cz_targetinterval, container, false);

            Initialize(view);

            intervalNum = view.FindViewById<TextView>(Resource.Id.interval_number);
            remaining = view.FindViewById<TextView>(Resource.Id.remainingtime);
            sessionDuration = view.FindViewById<TextView>(Resource.Id.targetduration);
            record = view.FindViewById<TextView>(Resource.Id.record);
            intervalDescription = view.FindViewById(Resource.Id.intervalDescription);
            intervalRecording = view.FindViewById(Resource.Id.intervalrecording);
            status = view.FindViewById<TextView>(Resource.Id.status);
            intervalError = view.FindViewById<TextView>(Resource.Id.interval_error);
            checkButton = view.FindViewById<Button>(Resource.Id.btnCheck);

            // All recording views start hidden, and RefreshDisplay decides on each tick which of
            // them to show.
            status.Visibility = ViewStates.Gone;
            intervalDescription.Visibility = ViewStates.Gone;
            intervalRecording.Visibility = ViewStates.Gone;
            checkButton.Visibility = ViewStates.Gone;
            
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            student = TeachingService.Instance.Student;
            user = TeachingService.Instance.User;

            // Unlike the frequency screens, this passes true for both flags to the data panel.
            var fragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), true, true);
            LoadChildFragment(fragment, Resource.Id.container_three, "dataframe");

            if (!target.IntervalScheduleId.HasValue)
            {
                HasIntervalSchedule = false;
            }
            else
            {
                HasIntervalSchedule = true;
                intervalSchedule =
                    AppSingleton.Repository.Get<IntervalSchedule>(target.IntervalScheduleId.Value);
            }

            // Placeholder values stay on screen until the first timer tick replaces them; the
            // error text stays hidden until then too.
            intervalNum.Text = "00";
            remaining.Text = "00:00";
            sessionDuration.Text = "00:00";
            intervalError.Visibility = ViewStates.Gone;
        }

        private void RefreshDisplay()
        {
            // Without an activity there is no UI thread to post to, so the refresh is skipped.
            if (Activity == null)
            {
                return;
            }

            // All view changes run inside RunOnUiThread, since Android views may only be touched
            // on that thread.
            Activity.RunOnUiThread(() =>
            {
                if (!fragmentInView)
                {
                    return;
                }

                if (!HasIntervalSchedule)
                {
                    // Without a schedule, the check button and recording views stay hidden from
                    // OnCreateView, because this branch changes only the error text.
                    intervalError.Visibility = ViewStates.Visible;
                    intervalError.Text =
                        "This target does not have an Interval Schedule.\nPlease go to the Student Portal and add an Interval Schedule.";
                }
                else if (!PartialInterval.IsRunning(intervalSchedule.IntervalScheduleId))
                {
                    // A schedule that exists but is not running shows only the status view.
                    status.Visibility = ViewStates.Visible;
                    intervalDescription.Visibility = ViewStates.Gone;
                    intervalRecording.Visibility = ViewStates.Gone;
                    checkButton.Visibility = ViewStates.Gone;
                    intervalError.Visibility = ViewStates.Gone;
                }
                else
                {
                    status.Visibility = ViewStates.Gone;
                    intervalDescription.Visibility = ViewStates.Visible;
                    intervalRecording.Visibility = ViewStates.Visible;
                    checkButton.Visibility = ViewStates.Visible;

                    // The current interval is read once per tick and used for all the values
                    // below.
                    var currentInterval = PartialInterval.GetSession(intervalSchedule.IntervalScheduleId).CurrentInterval;

                    // A null StopAfter means no limit. With StopAfter 10, interval 11 calls Stop,
                    // which posts a second refresh; the rest of this block still shows interval
                    // 11's values.
                    if (intervalSchedule.StopAfter != null && currentInterval.IntervalNumber > intervalSchedule.StopAfter)
                    {
                        Stop();
                    }

                    // Pads to two digits: 7 shows as 07, while 12 and 123 are unchanged.
                    intervalNum.Text = currentInterval.IntervalNumber.ToString().PadLeft(2, '0');
                    remaining.Text = currentInterval.RecordSecondsLeft.ToFormattedTime();
                    if (currentInterval.Recording)
                    {
                        record.Text = "Record";
                    }
                    else
                    {
                        record.Text = "Observe";
                    }
                    sessionDuration.Text = currentInterval.TotalDuration.ToFormattedTime();

                    // This local shadows the field. The session's value is compared with the
                    // cached field, which changes only here and in CheckButtonClick.
                    var selected = PartialInterval.GetSession(intervalSchedule.IntervalScheduleId).Selected(target.TargetId);

                    // Comparing first avoids resetting the button background on every tick.
                    if (selected != this.selected)
                    {
                        this.selected = selected;
                        ChangeButtonState();
                    }
                }
            });
        }

        private void TimerElapsed(object sender, EventArgs e)
        {
            RefreshDisplay();
        }

        void ChangeButtonState()
        {
            // Green check when selected, empty check otherwise.
            var check = selected ? Resource.Drawable.greencheckmark : Resource.Drawable.nocheck;
            checkButton.SetBackgroundResource(check);
        }

        void CheckButtonClick(object sender, EventArgs e)
        {
            // Flips the cached state and drawable at once, then toggles the session; if the
            // session changes as well, the next tick finds the two equal and leaves the button
            // alone.
            selected = !selected;
            ChangeButtonState();
            // The button is only shown in the running-schedule branch, so intervalSchedule is
            // already loaded when this click can happen.
            PartialInterval.ToggleBehaviorForInterval(intervalSchedule.IntervalScheduleId, target.TargetId, user.PortalUserId);
        }

        private void Stop()
        {
            // Stops the session through PartialInterval, then refreshes so the screen is redrawn
            // after the stop.
            PartialInterval.Stop(intervalSchedule);
            RefreshDisplay();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Set before subscribing so the first tick after resuming is drawn.
            fragmentInView = true;
            TeachingService.Instance.TimerElapsed += TimerElapsed;
            checkButton.Click += CheckButtonClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            fragmentInView = false;
            TeachingService.Instance.TimerElapsed -= TimerElapsed;

            if (checkButton != null)
            {
                checkButton.Click -= CheckButtonClick;
            }
        }

        public override void OnDestroy()
        {
            // Views are disposed and their references cleared before the base teardown and the
            // fragment's own Dispose.
            intervalNum.NullSafeDispose();
            remaining.NullSafeDispose();
            sessionDuration.NullSafeDispose();
            checkButton.NullSafeDispose();
            status.NullSafeDispose();
            record.NullSafeDispose();
            intervalDescription.NullSafeDispose();
            intervalRecording.NullSafeDispose();
            intervalNum = null;
            remaining = null;
            status = null;
            record = null;
            sessionDuration = null;
            checkButton = null;
            intervalDescription = null;
            intervalRecording = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
