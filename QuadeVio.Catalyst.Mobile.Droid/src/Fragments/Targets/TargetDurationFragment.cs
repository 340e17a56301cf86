/*
 * Runs the timing screen for a duration target by pairing itself with a TargetDurationStrategy:
 * the strategy receives the button clicks and the teaching service's timer ticks, and calls back
 * through ITargetDurationStrategy to switch which buttons show and to update the time label.
 * OnCreateView binds the views, OnViewCreated then builds and initializes the strategy, and
 * OnResume wires the clicks to it, so the strategy must exist before the fragment resumes. A
 * TargetDataFragment embedded in the dataframe container also shows today's recorded total,
 * because its parent is this fragment.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetDurationFragment : BaseTargetFragment, ITargetDurationStrategy
    {
        /// <summary>
        /// Built in OnViewCreated from the inherited target with this fragment as its UI callback;
        /// every click and timer handler forwards to it.
        /// </summary>
        TargetDurationStrategy targetStrategy;

        //Views
        Button btnZeroOut;
        Button cancelButton;
        Button saveButton;
        Button startButton;
        Button stopButton;
        TextView timeLabel;

        public TargetDurationFragment()
        {
        }

        // Needed for Xamarin.Android to correctly activate the C# object from its corresponding Java instance.
        public TargetDurationFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Initialize runs only after the views are bound, since the strategy may call the
            // state and label methods at once.
            targetStrategy = new TargetDurationStrategy(target, this);
            targetStrategy.Initialize();

            // Default flags are used, so both the prompt delay and the previous trial are shown.
            var fragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString());

            LoadChildFragment(fragment, Resource.Id.dataframe, "dataframe");
        }

        public static TargetDurationFragment NewInstance()
        {
            TargetDurationFragment fragment = new TargetDurationFragment();

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_coursedurationdata, container, false);
            Initialize(view);
            startButton = view.FindViewById<Button>(Resource.Id.Start_Button);
            stopButton = view.FindViewById<Button>(Resource.Id.Stop_Button);
            cancelButton = view.FindViewById<Button>(Resource.Id.Cancel_Button);
            btnZeroOut = view.FindViewById<Button>(Resource.Id.btnZeroOut);
            saveButton = view.FindViewById<Button>(Resource.Id.Save_Button);
            timeLabel = view.FindViewById<TextView>(Resource.Id.Time_Label);

            // Set btn text
            startButton.TransformationMethod = null;
            stopButton.TransformationMethod = null;
            cancelButton.TransformationMethod = null;
            btnZeroOut.TransformationMethod = null;
            saveButton.TransformationMethod = null;

            // The starting layout matches CancelledState: only Start is visible.
            startButton.Visibility = ViewStates.Visible;
            stopButton.Visibility = ViewStates.Gone;
            saveButton.Visibility = ViewStates.Gone;
            cancelButton.Visibility = ViewStates.Gone;

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscriptions made here are removed in OnPause. A method group on the same strategy
            // instance yields an equal delegate each time, so the -= calls there detach exactly
            // these handlers.
            TeachingService.Instance.TimerElapsed += TimerElapsed;
            startButton.Click += targetStrategy.StartPressed;
            saveButton.Click += targetStrategy.SavePressed;
            stopButton.Click += targetStrategy.StoppedPressed;
            cancelButton.Click += targetStrategy.CancelPressed;
            btnZeroOut.Click += targetStrategy.ZeroOutPressed;
        }

        public override void OnPause()
        {
            base.OnPause();
            // The timer is unhooked first so no tick reaches a paused view.
            TeachingService.Instance.TimerElapsed -= TimerElapsed;

            if (startButton != null)
            {
                startButton.Click -= targetStrategy.StartPressed;
            }

            if (saveButton != null)
            {
                saveButton.Click -= targetStrategy.SavePressed;
            }

            if (stopButton != null)
            {
                stopButton.Click -= targetStrategy.StoppedPressed;
            }

            if (cancelButton != null)
            {
                cancelButton.Click -= targetStrategy.CancelPressed;
            }

            if (btnZeroOut != null)
            {
                btnZeroOut.Click -= targetStrategy.ZeroOutPressed;
            }
        }

        public void ZeroedOutState()
        {
            // Switches to the off background and disables the button so it cannot be pressed again
            // in this state.
            btnZeroOut.SetBackgroundResource(Resource.Drawable.zero_btn_backgound_off);
            btnZeroOut.Enabled = false;
        }

        public void CancelledState()
        {
            stopButton.Visibility = ViewStates.Gone;
            startButton.Visibility = ViewStates.Visible;
            cancelButton.Visibility = ViewStates.Gone;
            saveButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// After Start, Stop and Cancel show; StoppedState then swaps Stop for Save, and
        /// CancelledState goes back to Start alone.
        /// </summary>
        public void StartedState()
        {
            stopButton.Visibility = ViewStates.Visible;
            startButton.Visibility = ViewStates.Gone;
            cancelButton.Visibility = ViewStates.Visible;
            saveButton.Visibility = ViewStates.Gone;
        }

        public void StoppedState()
        {
            stopButton.Visibility = ViewStates.Gone;
            startButton.Visibility = ViewStates.Gone;
            cancelButton.Visibility = ViewStates.Visible;
            saveButton.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// r, g and b are 0 to 255 channel values; the null check makes calls after OnDestroy has
        /// cleared the label return without effect.
        /// </summary>
        public void UpdateLabels(string text, int r, int g, int b)
        {
            if (timeLabel == null)
            {
                return;
            }

            timeLabel.Text = text;
            timeLabel.SetTextColor(new Android.Graphics.Color(r, g, b));
        }

        public void ScheduleLocalNotification()
        {
            if (target.DurationInSeconds <= 0)
            {
                return;
            }
        }

        public void CancelLocalNotification()
        {
        }

        void TimerElapsed(object sender, EventArgs e)
        {
            // The label update is posted to the activity's UI thread because Android views may
            // only be changed from that thread.
            Activity.RunOnUiThread(() => targetStrategy.SetTimeText());
        }

        public override void OnDestroy()
        {
            // Views are disposed and cleared before base.OnDestroy, and the fragment's own peer is
            // disposed last.
            timeLabel.NullSafeDispose();
            startButton.NullSafeDispose();
            stopButton.NullSafeDispose();
            cancelButton.NullSafeDispose();
            btnZeroOut.NullSafeDispose();
            saveButton.NullSafeDispose();
            stopButton = null;
            cancelButton = null;
            btnZeroOut = null;
            saveButton = null;
            startButton = null;
            timeLabel = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
