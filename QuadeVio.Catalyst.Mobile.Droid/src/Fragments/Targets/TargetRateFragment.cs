/*
 * Records a response rate for the current target, using a start/stop timer and a count that can be
 * stepped up or down. The fragment only holds the views. A TargetRateStrategy, built with the
 * target and this fragment, owns the timing and counting and receives the button taps. It calls
 * back through the ITargetRateStrategy methods to set the timer text, the count, and which buttons
 * are shown. The teaching service's timer ticks and bottom-menu event drive refreshes, each posted
 * to the UI thread.
 */
using System;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetRateFragment : BaseTargetFragment, QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies.ITargetRateStrategy
    {
        private Button btnDecrease;
        private Button btnIncrease;
        private Button cancelButton;
        private TextView currentCount;
        private Button saveButton;
        private Button startButton;
        private Button stopButton;
        private TargetRateStrategy targetStrategy;
        private TextView timelbl;

        public TargetRateFragment()
        {
        }

        public TargetRateFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The strategy must exist before OnResume, which wires the buttons straight to its
            // handlers.
            targetStrategy = new TargetRateStrategy(target, this);
            var dataFragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), true, true);
            LoadChildFragment(dataFragment, Resource.Id.dataframe, "dataframe");
        }

        public static TargetRateFragment NewInstance()
        {
            var fragment = new TargetRateFragment();

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_targetrate, container, false);
            Initialize(view);
            timelbl = view.FindViewById<TextView>(Resource.Id.timelbl);
            stopButton = view.FindViewById<Button>(Resource.Id.stopButton);
            saveButton = view.FindViewById<Button>(Resource.Id.saveButton);
            cancelButton = view.FindViewById<Button>(Resource.Id.cancelButton);
            startButton = view.FindViewById<Button>(Resource.Id.startButton);
            currentCount = view.FindViewById<TextView>(Resource.Id.currentCount);
            btnIncrease = view.FindViewById<Button>(Resource.Id.btnIncrease);
            btnDecrease = view.FindViewById<Button>(Resource.Id.btnDecrease);

            startButton.TransformationMethod = null;
            stopButton.TransformationMethod = null;
            saveButton.TransformationMethod = null;
            cancelButton.TransformationMethod = null;

            // The starting layout matches CancelledState: only Start is shown.
            startButton.Visibility = ViewStates.Visible;
            stopButton.Visibility = ViewStates.Gone;
            saveButton.Visibility = ViewStates.Gone;
            cancelButton.Visibility = ViewStates.Gone;
            btnIncrease.Visibility = ViewStates.Gone;
            btnDecrease.Visibility = ViewStates.Gone;

            return view;
        }

        /// <summary>
        /// Each colour component is passed to Android Color in the range 0 to 255; for example,
        /// 255, 0, 0 gives red. The null check makes a call that arrives after OnDestroy has
        /// cleared the views do nothing.
        /// </summary>
        public void UpdateTimerLabels(string text, int r, int g, int b)
        {
            if (timelbl != null)
            {
                timelbl.Text = text;
                timelbl.SetTextColor(new Color(r, g, b));
            }
        }

        public void UpdateCountLabel(int i)
        {
            if (currentCount != null)
            {
                currentCount.Text = i.ToString();
            }
        }

        /// <summary>
        /// While running, Stop, Cancel and the increase and decrease buttons are shown, and Start
        /// and Save are hidden. The stopButton check stands for all the views, because OnDestroy
        /// clears them together.
        /// </summary>
        public void StartedState()
        {
            if (stopButton != null)
            {
                stopButton.Visibility = ViewStates.Visible;
                startButton.Visibility = ViewStates.Gone;
                cancelButton.Visibility = ViewStates.Visible;
                saveButton.Visibility = ViewStates.Gone;
                btnIncrease.Visibility = ViewStates.Visible;
                btnDecrease.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Once stopped, only Save and Cancel remain, so the timed count can be kept or dropped.
        /// Start stays hidden until a cancel.
        /// </summary>
        public void StoppedState()
        {
            if (stopButton != null)
            {
                stopButton.Visibility = ViewStates.Gone;
                startButton.Visibility = ViewStates.Gone;
                cancelButton.Visibility = ViewStates.Visible;
                saveButton.Visibility = ViewStates.Visible;
                btnIncrease.Visibility = ViewStates.Gone;
                btnDecrease.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// A cancel returns to the starting layout, with only Start visible.
        /// </summary>
        public void CancelledState()
        {
            if (stopButton != null)
            {
                stopButton.Visibility = ViewStates.Gone;
                startButton.Visibility = ViewStates.Visible;
                cancelButton.Visibility = ViewStates.Gone;
                saveButton.Visibility = ViewStates.Gone;
                btnIncrease.Visibility = ViewStates.Gone;
                btnDecrease.Visibility = ViewStates.Gone;
            }
        }

        public void CancelLocalNotification()
        {
        }

        public void ScheduleLocalNotification()
        {
        }

        private void TimerElapsed(object sender, EventArgs e)
        {
            // Both strategy updates touch views, so they are posted through RunOnUiThread. The
            // time text is queued before the button states.
            Activity.RunOnUiThread(targetStrategy.SetTimeText);
            Activity.RunOnUiThread(targetStrategy.CheckButtonStates);
        }

        void BottomMenuClick(object sender, EventArgs e)
        {
            if (targetStrategy != null)
            {
                // A bottom-menu event makes the strategy reload the count from stored data.
                Activity.RunOnUiThread(targetStrategy.RefreshCountFromDB);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Each handler is a method group on the same strategy instance. The matching -= in
            // OnPause therefore builds an equal delegate and removes it.
            saveButton.Click += targetStrategy.SavePressed;
            cancelButton.Click += targetStrategy.CancelPressed;
            startButton.Click += targetStrategy.StartPressed;
            stopButton.Click += targetStrategy.StopPressed;
            btnIncrease.Click += targetStrategy.IncreasePressed;
            btnDecrease.Click += targetStrategy.DecreasePressed;

            TeachingService.Instance.TimerElapsed += TimerElapsed;
            TeachingService.Instance.BottomMenuEvent += BottomMenuClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            // The service events are detached first, so no tick or bottom-menu event reaches the
            // strategy while the screen is paused.
            TeachingService.Instance.TimerElapsed -= TimerElapsed;
            TeachingService.Instance.BottomMenuEvent -= BottomMenuClick;
            if (saveButton != null)
            {
                saveButton.Click -= targetStrategy.SavePressed;
            }

            if (cancelButton != null)
            {
                cancelButton.Click -= targetStrategy.CancelPressed;
            }

            if (startButton != null)
            {
                startButton.Click -= targetStrategy.StartPressed;
            }

            if (stopButton != null)
            {
                stopButton.Click -= targetStrategy.StopPressed;
            }

            if (btnIncrease != null)
            {
                btnIncrease.Click -= targetStrategy.IncreasePressed;
            }

            if (btnDecrease != null)
            {
                btnDecrease.Click -= targetStrategy.DecreasePressed;
            }
        }

        public override void OnDestroy()
        {
            // Views are disposed and cleared before the base call. Strategy callbacks that check
            // their view for null then become no-ops.
            btnDecrease.NullSafeDispose();
            btnIncrease.NullSafeDispose();
            cancelButton.NullSafeDispose();
            currentCount.NullSafeDispose();
            saveButton.NullSafeDispose();
            startButton.NullSafeDispose();
            stopButton.NullSafeDispose();
            timelbl.NullSafeDispose();
            btnDecrease = null;
            btnIncrease = null;
            cancelButton = null;
            currentCount = null;
            saveButton = null;
            startButton = null;
            stopButton = null;
            timelbl = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
