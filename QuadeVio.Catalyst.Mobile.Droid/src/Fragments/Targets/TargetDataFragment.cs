/*
 * Shows a small panel of facts about the teaching service's current target: the prompt delay, the
 * previous trial (labelled as the last trip for trip targets) and, only when the parent fragment
 * is a TargetDurationFragment, the duration recorded today. NewInstance packs the values into the
 * Arguments bundle and the private properties read them back, so they survive Android re-creating
 * the fragment. OnCreateView binds the text views before OnViewCreated fills them, and the menu
 * click handler is attached in OnResume and removed in OnPause so it is never hooked twice.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetDataFragment : BaseFragment
    {
        Button hamburgerBtn;
        TextView previousTrial;
        TextView promptDelay;
        TextView totalDuration;

        /// <summary>
        /// showPrompt and showTrial default to true; passing false hides the matching line in
        /// OnViewCreated rather than leaving it blank.
        /// </summary>
        public static TargetDataFragment NewInstance(string previousTrial, string promptDelay, bool showPrompt = true,
            bool showTrial = true)
        {
            var fragment = new TargetDataFragment
            {
                Arguments = new Bundle()
            };
            fragment.Arguments.PutString("previousTrial", previousTrial);
            fragment.Arguments.PutString("promptDelay", promptDelay);
            fragment.Arguments.PutBoolean("showPrompt", showPrompt);
            fragment.Arguments.PutBoolean("showTrial", showTrial);
            return fragment;
        }

        string PromptDelay => Arguments.GetString("promptDelay");
        string PreviousTrial => Arguments.GetString("previousTrial");
        bool ShowPrompt => Arguments.GetBoolean("showPrompt");
        bool ShowTrial => Arguments.GetBoolean("showTrial");

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Target target = TeachingService.Instance.CurrentTarget;

            promptDelay.Text = $"Prompt Delay: {PromptDelay}";
            string label = $"Previous Trial: ";
            // Trip targets keep the same value but describe it as the time of the last trip.
            if (target.TargetKind == TargetKinds.Trips)
            {
                label = $"Last trip at: ";
            }
            previousTrial.Text = $"{label}{PreviousTrial}";
            if (!ShowTrial)
            {
                previousTrial.Visibility = ViewStates.Gone;
            }

            if (!ShowPrompt)
            {
                promptDelay.Visibility = ViewStates.Gone;
            }

            // Hidden by default so the total appears only under a duration target.
            totalDuration.Visibility = ViewStates.Gone;

            if (ParentFragment is TargetDurationFragment)
            {
                totalDuration.Visibility = ViewStates.Visible;
                // get all earlier duration for target
                var timeRecords = AppSingleton.Repository.GetPastDurationData(target.TargetId);

                // DateTime.Today is local midnight, and converting it to UTC makes "today" start
                // at the device's local midnight when compared with UTC timestamps.
                var todayTimeRecords = timeRecords.Where(x => x.TimeStampUtc >= DateTime.Today.ToUniversalTime());
                var sum = todayTimeRecords.Sum(x => x.DurationInSeconds);
                // For example, records of 90 and 3600 seconds sum to 3690 and show as 01:01:30;
                // the hh format leaves out whole days, so 25 hours shows as 01:00:00.
                var value = new TimeSpan(0, 0, sum);
                totalDuration.Text = $"Total for Today: {value.ToString("hh\\:mm\\:ss")}";
            }

            // Each time this panel is shown, the current target's menu option is set to
            // EndToBaselineLearning.
            TeachingService.Instance.TargetMenu = MenuOption.EndToBaselineLearning;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_target_data, container, false);
            previousTrial = view.FindViewById<TextView>(Resource.Id.prev_resp_label);
            promptDelay = view.FindViewById<TextView>(Resource.Id.prompt_value_label);
            previousTrial = view.FindViewById<TextView>(Resource.Id.prev_resp_label);
            totalDuration = view.FindViewById<TextView>(Resource.Id.tvTotalDuration);
            hamburgerBtn = view.FindViewById<Button>(Resource.Id.btnMenu);
            hamburgerBtn.SetBackgroundResource(Resource.Drawable.ic_menu);

            return view;
        }

        void HamburgerClick(object sender, EventArgs e)
        {
            // The cast requires this fragment to be hosted by a TeachingActivity, which shows the
            // dialog under the "targetMenu" tag.
            var dialog = TargetMenuDialog.NewInstance();
            ((TeachingActivity) Activity).LoadFragment(dialog, false, 0, true, "targetMenu");
        }

        public override void OnPause()
        {
            base.OnPause();
            if (hamburgerBtn != null)
            {
                hamburgerBtn.Click -= HamburgerClick;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            hamburgerBtn.Click += HamburgerClick;
        }

        public override void OnDestroy()
        {
            // Java-backed views are disposed and cleared before the base class finishes and this
            // fragment's own peer is disposed.
            hamburgerBtn.NullSafeDispose();
            previousTrial.NullSafeDispose();
            promptDelay.NullSafeDispose();
            totalDuration.NullSafeDispose();
            totalDuration = null;
            hamburgerBtn = null;
            previousTrial = null;
            promptDelay = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
