/*
 * Shows a running frequency count for the current target, with buttons that add one, remove one or
 * zero out the count. Adding or removing queues a RecordTargetFrequency command, reads the count
 * back from the repository and updates the zero-out button. OnViewCreated fills the display from
 * the target held by the base class and loads a TargetDataFragment child. OnResume and OnPause
 * attach and detach the button handlers and the service's bottom-menu event, which reloads the
 * count.
 */
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using System;
using Context = QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetFrequencyFragment : BaseTargetFragment
    {
        private Button btnDecrease;
        private Button btnIncrease;
        private Button btnZeroOut;
        private TextView currentCount;
        private Student student;
        private QuadeVio.Catalyst.Domain.User user;

        public TargetFrequencyFragment() { }
        public TargetFrequencyFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static TargetFrequencyFragment NewInstance()
        {
            var fragment = new TargetFrequencyFragment {  };
            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            student = TeachingService.Instance.Student;

            user = TeachingService.Instance.User;

            // Sets the zero-out button's visibility from the count before the zeroed-out check
            // below changes its look.
            ZeroOutButtonStates();

            // A target already zeroed out today gets the zeroout drawable and a disabled button;
            // nothing in this fragment enables it again.
            if (target.ZeroedOutToday)
            {
                btnZeroOut.SetBackgroundResource(Resource.Drawable.zeroout);
                btnZeroOut.Enabled = false;
            }

            currentCount.Text = target.FrequencyCount.ToString();

            // The child data panel gets the target's last response and prompt delay as text; both
            // flags are false here, while the interval screen passes true.
            var fragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), false, false);
            LoadChildFragment(fragment, Resource.Id.container_three, "dataframe");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.cz_targetfrequency, container, false);

            Initialize(view);
            btnIncrease = view.FindViewById<Button>(Resource.Id.btn_increase);
            btnDecrease = view.FindViewById<Button>(Resource.Id.btn_decrease);
            btnZeroOut = view.FindViewById<Button>(Resource.Id.btn_zeroout);
            // so that we have lower case letters.
            btnZeroOut.TransformationMethod = null;
            currentCount = view.FindViewById<TextView>(Resource.Id.frequency_count);
            return view;
        }


        private void BtnZeroOutClick(object sender, EventArgs e)
        {
            // Passes null where Score passes true or false, with Guid.Empty in the second id slot.
            // The command goes to TeachingService.ScoreTarget instead of the command log, and this
            // handler does not update the displayed count itself.
            var command = new RecordTargetFrequency(target.TargetId, Guid.Empty, user.PortalUserId, null, student.TimeZoneOffset);
            TeachingService.Instance.ScoreTarget(command, true);
        }

        private void BtnDecreaseClick(object sender, EventArgs e)
        {
            Score(false);
        }

        private void BtnIncreaseClick(object sender, EventArgs e)
        {
            Score(true);
        }

        private void ZeroOutButtonStates()
        {
            // Zero-out is offered only when nothing has been counted: a count of 3 hides the
            // button, and a count of 0 shows it.
            if (target.FrequencyCount > 0)
            {
                btnZeroOut.Visibility = ViewStates.Gone;
            }
            else
            {
                btnZeroOut.Visibility = ViewStates.Visible;
            }
        }

        private void BottomMenuButtonClicked(object sender, EventArgs e)
        {
            RefreshCount();
        }

        private void RefreshCount()
        {
            // Reloads the target through the repository session and copies only its count into the
            // local target object.
            var dbTarget = AppSingleton.Repository.Session.Load<Domain.Target>(target.TargetId);
            target.FrequencyCount = dbTarget.FrequencyCount;
            currentCount.Text = target.FrequencyCount.ToString();
            // For counts of zero and above this is the same rule as ZeroOutButtonStates, written
            // inline.
            btnZeroOut.Visibility = target.FrequencyCount == 0 ? ViewStates.Visible : ViewStates.Gone;
            TeachingService.Instance.UndoTarget(target.TargetId);
        }

        private void Score(bool increment)
        {
            // Increments are always allowed; only a decrement checks the stored count first.
            var canScore = true;

            if (!increment)
            {
                // Checks the stored count, not the displayed one. At a stored count of 0, canScore
                // is false and nothing is queued; at 1 the decrement goes through, so the count
                // can reach 0 but this button cannot take it below.
                var dbTarget = AppSingleton.Repository.Get<Domain.Target>(target.TargetId);
                canScore = dbTarget.FrequencyCount > 0;
            }

            if (canScore)
            {
                var command = new RecordTargetFrequency(target.TargetId, Guid.Empty, user.PortalUserId, increment, student.TimeZoneOffset);
                CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
                // After the command is logged, the count is read back from the repository session
                // instead of being adjusted locally, so the display shows whatever the repository
                // holds.
                var dbTarget = AppSingleton.Repository.Session.Load<Domain.Target>(target.TargetId);
                target.FrequencyCount = dbTarget.FrequencyCount;
                currentCount.Text = target.FrequencyCount.ToString();
                ZeroOutButtonStates();
                // The scrolling menu refresh and UndoTarget run only after the local count and
                // button state are updated.
                TeachingService.Instance.RefreshScrollingMenu();
                TeachingService.Instance.UndoTarget(target.TargetId);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // These handlers, including the service-wide BottomMenuEvent, live only between resume
            // and pause. A subscription left on the singleton service would keep this fragment
            // referenced after it is gone.
            btnZeroOut.Click += BtnZeroOutClick;
            btnIncrease.Click += BtnIncreaseClick;
            btnDecrease.Click += BtnDecreaseClick;
            TeachingService.Instance.BottomMenuEvent += BottomMenuButtonClicked;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (btnZeroOut != null)
            {
                btnZeroOut.Click -= BtnZeroOutClick;
            }
            if (btnIncrease != null)
            {
                btnIncrease.Click -= BtnIncreaseClick;
            }
            if (btnDecrease != null)
            {
                btnDecrease.Click -= BtnDecreaseClick;
            }
            TeachingService.Instance.BottomMenuEvent -= BottomMenuButtonClicked;
        }

        public override void OnDestroy()
        {
            // Views are disposed and nulled before the base teardown and the fragment's own
            // Dispose.
            btnDecrease.NullSafeDispose();
            btnIncrease.NullSafeDispose();
            btnZeroOut.NullSafeDispose();
            currentCount.NullSafeDispose();
            btnDecrease = null;
            btnIncrease = null;
            btnZeroOut = null;
            currentCount = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
