/*
 * Runs a partial-interval recording screen for the current student. It lists that student's
 * behaviors whose data type is partial interval, lets the user start, stop, cancel or save a
 * session, and lets them toggle behaviors while an interval runs. The session lives in the shared
 * TeachingService.Instance.CurrentPIRSession, and each action replaces it with whatever the
 * matching PartialInterval call returns, then swaps the visible buttons and redraws. Views are
 * found in OnCreateView and data is bound in OnViewCreated. Handlers, including the service's
 * TimerElapsed event, are attached in OnResume and detached in OnPause, so timer-driven redraws
 * happen only while the fragment is resumed.
 */
using System.Linq;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors
{
    using System;
    using System.Collections.Generic;
    using Adapters;
    using Android.OS;
    using Android.Runtime;
    using Android.Text.Method;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;
    using Bootstrap;
    using Core;
    using Dialogs;
    using Domain;
    using Extensions;
    using Infrastructure.Services;
    using Infrastructure.V1.Bootstrap;

    public class BehaviorPartialIntervalFragment : BaseFragment
    {
        private const string PageNameAnalytics = "BehaviorPartialIntervalFragment";

        private ListView behaviorListView;

        private BehaviorPartialIntervalAdapter behaviorPartialAdapter;

        private IList<Behavior> behaviors;

        private Button cancelButton;

        private TextView intervalNum;

        private View partialIntervalView;

        private TextView recordObserveLabel;

        private TextView remaining;

        private Button saveButton;

        private TextView sessionDuration;

        /// <summary>
        /// Counts TimerElapsed events between redraws; FireEverySecond resets it to 0 on each
        /// redraw.
        /// </summary>
        private int skipCount;

        private Button startButton;

        private Button stopButton;

        private Student student;

        private User user;

        /// <summary>
        /// Set in OnPause and cleared in OnResume; RefreshDisplay returns early while it is true,
        /// so a paused fragment stops redrawing.
        /// </summary>
        private bool timerStopped;

        public BehaviorPartialIntervalFragment()
        {
        }

        public BehaviorPartialIntervalFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static BehaviorPartialIntervalFragment NewInstance()
        {
            var frag = new BehaviorPartialIntervalFragment();
            return frag;
        }

        /// <summary>
        /// Start offset in pixels for the slide-in animation; for example, a density of 2.0 gives
        /// 700 * 2.0 = 1400 px, and the cast drops any fraction.
        /// </summary>
        public int AnimationHeight => (int) (700 * DeviceSingleton.Instance.DeviceInfo.Density);

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.student = TeachingService.Instance.Student;
            // Only behaviors whose DataType equals SlotSample.PartialInterval are shown. The same
            // list is handed to the adapter and later passed to PartialInterval.Save.
            this.behaviors = AppSingleton.Repository.GetBehaviors(this.student.StudentCaseId)
                .Where(x => x.DataType == (int)SlotSample.PartialInterval)
                .ToList();
            this.user = TeachingService.Instance.User;

            this.behaviorPartialAdapter =
                new BehaviorPartialIntervalAdapter(this.Activity, this.behaviors);

            // behaviorListView must already be set here, so OnCreateView has to run before this
            // method.
            this.behaviorListView.Adapter = this.behaviorPartialAdapter;

            // Restores the button layout from the stored session state, so a session that is
            // already running or stopped shows the right controls when the screen is reopened.
            this.ShowHideButtons();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_behavior_partial_interval, container, false);
            // The fragment itself is registered as the touch listener for the root view.
            view.SetOnTouchListener(this);
            this.stopButton = view.FindViewById<Button>(Resource.Id.StopPartialIntervalButton);
            this.saveButton = view.FindViewById<Button>(Resource.Id.SavePartialIntervalButton);
            this.cancelButton = view.FindViewById<Button>(Resource.Id.CancelPartialIntervalButton);
            this.startButton = view.FindViewById<Button>(Resource.Id.StartPartialIntervalButton);
            // Clearing the transformation method makes each button show its label exactly as set,
            // without the default text transformation.
            this.startButton.TransformationMethod = null;
            this.saveButton.TransformationMethod = null;
            this.cancelButton.TransformationMethod = null;
            this.stopButton.TransformationMethod = null;

            this.behaviorListView = view.FindViewById<ListView>(Resource.Id.PartialIntervalBehaviorListView);

            this.intervalNum = view.FindViewById<TextView>(Resource.Id.IntervalNumber);
            this.remaining = view.FindViewById<TextView>(Resource.Id.Remaining);
            this.sessionDuration = view.FindViewById<TextView>(Resource.Id.SessionDuration);
            this.recordObserveLabel = view.FindViewById<TextView>(Resource.Id.RecordObserveLabel);

            // Moves the view from AnimationHeight pixels below its place up to its resting
            // position over 500 ms. FillAfter keeps it at the end position once the animation
            // finishes.
            var animation = new TranslateAnimation(0, 0, this.AnimationHeight, 0)
            {
                Duration = 500,
                FillAfter = true
            };
            view.StartAnimation(animation);

            return view;
        }

        private void StopClick(object sender, EventArgs e)
        {
            this.analyticsService.TrackAction(PageNameAnalytics, "StopClick");

            // The returned session replaces the shared one, and the buttons change to Cancel and
            // Save so the stopped session can be discarded or kept.
            TeachingService.Instance.CurrentPIRSession =
                PartialInterval.Stop(this.student);
            this.Activity.RunOnUiThread(this.ShowCancelSaveButton);
            this.RefreshDisplay();
        }

        private void StartClick(object sender, EventArgs e)
        {
            this.analyticsService.TrackAction(PageNameAnalytics, "StartClick");

            // Starting moves the screen to the running layout of Cancel and Stop. From here,
            // ListClick accepts taps.
            TeachingService.Instance.CurrentPIRSession =
                PartialInterval.Start(this.student);
            this.Activity.RunOnUiThread(this.ShowCancelStopButton);
            this.RefreshDisplay();
        }

        private void CancelClick(object sender, EventArgs e)
        {
            this.analyticsService.TrackAction(PageNameAnalytics, "CancelClick");

            // Asks for confirmation first. Only the positive button calls PartialInterval.Cancel
            // and resets the screen to Start, while "Continue" leaves the session untouched.
            var confirmCancelDialog = new Android.App.AlertDialog.Builder(this.Activity);
            confirmCancelDialog.SetTitle("Are you sure?");
            confirmCancelDialog.SetMessage("Canceling will delete all data from this Partial Interval Session");
            confirmCancelDialog.SetPositiveButton("Cancel & Delete", (positivesender, args) =>
            {
                TeachingService.Instance.CurrentPIRSession =
                    PartialInterval.Cancel(this.student);
                this.Activity.RunOnUiThread(this.ShowStartButton);
                this.RefreshDisplay();
            });
            confirmCancelDialog.SetNegativeButton("Continue", (positivesender, args) => { });

            confirmCancelDialog.Create();
            confirmCancelDialog.Show();
        }

        private void SaveClick(object sender, EventArgs e)
        {
            this.analyticsService.TrackAction(PageNameAnalytics, "SaveClick");

            var loading = new ActionLoading(this.Activity);
            // The save, the button switch and the refresh all run inside the action given to
            // ActionLoading, shown with the loading message. ShowStartButton is posted to the UI
            // thread, so that update does not rely on the thread the action runs on.
            loading.RunActionAndShow(() =>
            {
                TeachingService.Instance.CurrentPIRSession =
                    PartialInterval.Save(this.student, this.user.PortalUserId, this.behaviors.ToList());
                this.Activity.RunOnUiThread(this.ShowStartButton);
                this.RefreshDisplay();
            }, "Saving Data\r\nPlease Wait...");
        }

        private void ShowHideButtons()
        {
            // The running state is checked before the stopped state. If neither is reported for
            // this case id, only Start is shown.
            if (PartialInterval.IsRunning(this.student.StudentCaseId))
            {
                this.ShowCancelStopButton();
            }
            else if (PartialInterval.IsStopped(this.student.StudentCaseId))
            {
                this.ShowCancelSaveButton();
            }
            else
            {
                this.ShowStartButton();
            }
        }

        private void RefreshDisplay()
        {
            // Does nothing once the fragment is detached (Activity is null) or paused.
            if (this.Activity == null)
            {
                return;
            }
            else if (this.timerStopped)
            {
                return;
            }

            this.CheckButtonsExists();

            this.Activity?.RunOnUiThread(() =>
            {
                // Checked again inside the posted callback, because OnDestroy may clear these
                // fields before the callback runs.
                if (this.intervalNum == null || this.remaining == null || this.sessionDuration == null)
                {
                    return;
                }

                // With no session, the counters reset to zero and the list is still redrawn so
                // behavior rows reflect the cleared state.
                if (TeachingService.Instance.CurrentPIRSession == null)
                {
                    this.intervalNum.Text = "00";
                    this.remaining.Text = "00:00";
                    this.sessionDuration.Text = "00:00";
                    if (this.behaviorPartialAdapter != null)
                    {
                        this.behaviorPartialAdapter.NotifyDataSetChanged();
                    }

                    return;
                }

                var currentInterval = TeachingService.Instance.CurrentPIRSession.CurrentInterval;

                // Pads the interval number to at least two digits: 3 becomes "03", 12 stays "12",
                // and 123 stays "123".
                this.intervalNum.Text = currentInterval.IntervalNumber.ToString().PadLeft(2, '0');

                // The interval's Recording flag decides both the label and which countdown is
                // shown, record seconds or observe seconds.
                if (currentInterval.Recording)
                {
                    this.recordObserveLabel.Text = "Record";
                    this.remaining.Text = currentInterval.RecordSecondsLeft.ToFormattedTime();
                }
                else
                {
                    this.recordObserveLabel.Text = "Observe";
                    this.remaining.Text = currentInterval.ObserveSecondsLeft.ToFormattedTime();
                }

                this.sessionDuration.Text = currentInterval.TotalDuration.ToFormattedTime();

                if (this.behaviorPartialAdapter != null)
                {
                    this.behaviorPartialAdapter.NotifyDataSetChanged();
                }
            });
        }

        public override void OnResume()
        {
            base.OnResume();

            // Re-enables RefreshDisplay. The subscriptions below are the counterparts of the ones
            // removed in OnPause, so each resume and pause pair adds and removes exactly one of
            // each.
            this.timerStopped = false;

            this.stopButton.Click += this.StopClick;
            this.startButton.Click += this.StartClick;
            this.cancelButton.Click += this.CancelClick;
            this.saveButton.Click += this.SaveClick;
            TeachingService.Instance.TimerElapsed += this.FireEverySecond;
            this.behaviorListView.ItemClick += this.ListClick;
        }

        public override void OnPause()
        {
            base.OnPause();

            this.timerStopped = true;

            TeachingService.Instance.TimerElapsed -= this.FireEverySecond;

            if (this.startButton != null)
            {
                this.startButton.Click -= this.StartClick;
            }

            if (this.stopButton != null)
            {
                this.stopButton.Click -= this.StopClick;
            }

            if (this.cancelButton != null)
            {
                this.cancelButton.Click -= this.CancelClick;
            }

            if (this.saveButton != null)
            {
                this.saveButton.Click -= this.SaveClick;
            }

            if (this.behaviorListView != null)
            {
                this.behaviorListView.ItemClick -= this.ListClick;
            }
        }

        private void ListClick(object sender, AdapterView.ItemClickEventArgs eventArgs)
        {
            // Taps are ignored unless a session exists and is running.
            if (TeachingService.Instance.CurrentPIRSession == null || !TeachingService.Instance.CurrentPIRSession.IsRunning)
            {
                return;
            }

            if (TeachingService.Instance.CurrentPIRSession.IsRunning)
            {
                // The behavior is looked up by the tapped row position through the adapter's
                // indexer.
                var behavior = this.behaviorPartialAdapter[eventArgs.Position];

                TeachingService.Instance.CurrentPIRSession = PartialInterval.ToggleBehaviorForInterval(
                    this.student.StudentCaseId,
                    behavior.Id,
                    this.user.PortalUserId);

                // Re-binds the tapped row into its existing view so the toggle shows at once,
                // instead of waiting for the next timer refresh.
                this.behaviorPartialAdapter.GetView(eventArgs.Position, eventArgs.View, this.behaviorListView);
            }
        }

        private void FireEverySecond(object sender, EventArgs eventArgs)
        {
            // Redraws only on every tenth event. Starting from 0, events one to nine raise the
            // count to 9 and return, and the tenth finds 9, resets it to 0 and calls
            // RefreshDisplay.
            if (this.skipCount < 9)
            {
                this.skipCount++;
                return;
            }

            if (this.skipCount >= 9)
            {
                this.skipCount = 0;
            }

            this.RefreshDisplay();
        }

        private bool CheckButtonsExists()
        {
            // Returns true when at least one of the four buttons is non-null.
            return this.startButton != null
                   || this.cancelButton != null
                   || this.stopButton != null
                   || this.saveButton != null;
        }

        /// <summary>
        /// Running layout: Cancel and Stop are visible, while Start and Save are gone.
        /// </summary>
        private void ShowCancelStopButton()
        {
            if (this.CheckButtonsExists())
            {
                this.startButton.Visibility = ViewStates.Gone;
                this.cancelButton.Visibility = ViewStates.Visible;
                this.stopButton.Visibility = ViewStates.Visible;
                this.saveButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Stopped layout: Cancel and Save are visible, while Start and Stop are gone.
        /// </summary>
        private void ShowCancelSaveButton()
        {
            if (this.CheckButtonsExists())
            {
                this.startButton.Visibility = ViewStates.Gone;
                this.cancelButton.Visibility = ViewStates.Visible;
                this.stopButton.Visibility = ViewStates.Gone;
                this.saveButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Idle layout: only Start is visible.
        /// </summary>
        private void ShowStartButton()
        {
            if (this.CheckButtonsExists())
            {
                this.startButton.Visibility = ViewStates.Visible;
                this.cancelButton.Visibility = ViewStates.Gone;
                this.stopButton.Visibility = ViewStates.Gone;
                this.saveButton.Visibility = ViewStates.Gone;
            }
        }

        public override void OnDestroy()
        {
            // Releases the adapter and view wrappers through NullSafeDispose, then clears the
            // fields. After that, a refresh still queued on the UI thread finds null views and
            // returns without drawing.
            this.behaviorPartialAdapter.NullSafeDispose();
            this.startButton.NullSafeDispose();
            this.cancelButton.NullSafeDispose();
            this.saveButton.NullSafeDispose();
            this.stopButton.NullSafeDispose();
            this.behaviorListView.NullSafeDispose();
            this.intervalNum.NullSafeDispose();
            this.recordObserveLabel.NullSafeDispose();
            this.remaining.NullSafeDispose();
            this.sessionDuration.NullSafeDispose();
            this.partialIntervalView.NullSafeDispose();

            this.behaviorPartialAdapter = null;
            this.startButton = null;
            this.behaviorListView = null;
            this.cancelButton = null;
            this.saveButton = null;
            this.startButton = null;
            this.stopButton = null;
            this.intervalNum = null;
            this.recordObserveLabel = null;
            this.remaining = null;
            this.sessionDuration = null;
            this.partialIntervalView = null;

            // The base class is notified first, and then this fragment's own Dispose runs.
            base.OnDestroy();
            this.Dispose();
        }
    }
}
