/*
 * Scores a toileting event for the current target. The user may pick a sit duration in an interval
 * dialog, marks void types in a VoidButtonFragment child, and taps one of up to four prompt-code
 * buttons. OnViewCreated loads the data and void child fragments, then LoadButtons chooses the
 * prompt codes and puts a TargetToiletingButtonFragment in each frame. A button tap comes back
 * into SaveToiletingData with that button's index; it checks that a void type is marked and then
 * sends a RecordToiletEvent to the teaching service. promptCodes, duration and voidButtons are the
 * state that setup and saving share.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    using System;
    using System.Linq;
    using Activities;
    using Android.App;
    using Android.OS;
    using Android.Text.Method;
    using Android.Views;
    using Android.Widget;
    using Bootstrap;
    using Dialogs;
    using Domain;
    using EventHandlers;
    using Extensions;
    using Infrastructure.Services;
    using Infrastructure.V1.Bootstrap;
    using Infrastructure.V1.Commands;

    public class TargetToiletingFragment : BaseTargetFragment
    {
        private readonly int incrementBy = 50;
        /// <summary>
        /// Sit duration in seconds from the interval picker; it is null when nothing was picked,
        /// the picker was cancelled or an empty interval came back, and it is passed to the event
        /// as it is.
        /// </summary>
        int? duration;
        IntervalPickerDialog durationDialog;
        PromptCode[] promptCodes;
        Button sitDuration;
        RelativeLayout toiletingAccuracyButtons;
        VoidButtonFragment voidButtons;
        Student student;
        User user;

        public TargetToiletingFragment()
        {
        }

        public TargetToiletingFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(
            handle, transfer)
        {
        }

        public static TargetToiletingFragment NewInstance()
        {
            var fragment = new TargetToiletingFragment();
            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            student = TeachingService.Instance.Student;
            user = TeachingService.Instance.User;
            sitDuration.Text = "Sit Duration";
            var dataFragment = TargetDataFragment.NewInstance(target.LastResponse,
                target.CurrentPromptDelay.ToString(), true, true);
            LoadChildFragment(dataFragment, Resource.Id.dataframe, "dataframe");
            voidButtons = VoidButtonFragment.NewInstance();
            LoadChildFragment(voidButtons,Resource.Id.voidFrame, "voidFrame");
            LoadButtons();
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_target_toileting, container, false);
            Initialize(view);
            sitDuration = view.FindViewById<Button>(Resource.Id.btnSitDuration);
            sitDuration.TransformationMethod = null;
            return view;
        }

        /// <summary>
        /// The handler first unsubscribes from the dialog. A cancelled pick or an empty interval
        /// text resets the button label and clears duration; otherwise it keeps TotalSeconds and
        /// shows the chosen interval text on the button.
        /// </summary>
        void IntervalSelected(object sender, IntervalArgs args)
        {
            if (durationDialog != null)
            {
                durationDialog.IntervalSelected -= IntervalSelected;
            }

            if (!args.CancelIntervalSelection)
            {
                duration = args.TotalSeconds;

                if (string.IsNullOrEmpty(args.SelectedInterval))
                {
                    sitDuration.Text = "Sit Duration";
                    duration = null;
                    return;
                }

                duration = args.TotalSeconds;
                sitDuration.Text = args.SelectedInterval;
                return;
            }

            sitDuration.Text = "Sit Duration";
            duration = null;
        }

        void SitDurationClick(object sender, EventArgs e)
        {
            // Each tap creates a new picker dialog, and the handler is subscribed to it after the
            // dialog is loaded.
            durationDialog = IntervalPickerDialog.NewInstance(0, 0);
            ((TeachingActivity)Activity).LoadFragment(durationDialog, false, 0, true, "date");
            durationDialog.IntervalSelected += IntervalSelected;
        }

        void LoadButtons()
        {
            var prompts = AppSingleton.Repository.GetPromptCodes(student);

            // Prompt codes are chosen in this order: the target's own list (at most four),
            // otherwise the student's own toileting codes if the student uses them, otherwise the
            // general toileting codes that have no student case. Each choice is sorted with
            // independent codes first, because descending order on a bool puts true before false.
            if (this.target.PromptCodeArray != null && this.target.PromptCodeArray.Any())
            {
                promptCodes = prompts.OrderByDescending(x => x.Independent).Where(x => this.target.PromptCodeArray.Contains(x.PromptCodeId)).Take(4).ToArray();
            }
            else if (this.student.UseStudentPromptCodes)
            {
                promptCodes = prompts.OrderByDescending(x => x.Independent).Where(x => x.Toileting && x.StudentCaseId.HasValue).ToArray();
            }
            else
            {
                promptCodes = prompts.OrderByDescending(x => x.Independent) .Where(x => x.Toileting && !x.StudentCaseId.HasValue).ToArray();
            }

            for (var index = 0; index < promptCodes.Length; index++)
            {
                // There are only four button frames; with six codes, buttons are made for indexes
                // 0 to 3, and promptCodes still holds all six.
                if (index > 3)
                {
                    break;
                }

                var label = promptCodes[index].Label;

                // Phones show the abbreviation, and tablets keep the full label.
                if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
                {
                    label = promptCodes[index].Abbreviation;
                }


                var buttonFragment = TargetToiletingButtonFragment.NewInstance(index, label);

                // Frame tags count from one, while button positions count from zero.
                LoadChildFragment(buttonFragment, GetFrame(index),"buttonFrame" + (index + 1));
            }
        }

        /// <summary>
        /// Maps indexes 0 to 3 to the four button frames and returns -1 for any other index;
        /// LoadButtons never asks for another index, because it stops after index 3.
        /// </summary>
        private int GetFrame(int index)
        {
            switch (index)
            {
                case 0:
                    return Resource.Id.ButtonFrame1A;
                case 1:
                    return Resource.Id.ButtonFrame2A;
                case 2:
                    return Resource.Id.ButtonFrame3A;
                case 3:
                    return Resource.Id.ButtonFrame4A;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// index is the position stored in the tapped button fragment, and it matches the order of
        /// promptCodes.
        /// </summary>
        public void SaveToiletingData(int index)
        {
            if (!IsFormValid())
            {
                // When no void type is marked, an error dialog is shown and nothing is recorded;
                // the Ok button only closes the dialog.
                var builder = new AlertDialog.Builder(Activity).SetMessage("Please choose at least one Void Type!").SetTitle("Error")
                    .SetPositiveButton("Ok", (send, arguments) => { return; });
                builder.Create();
                builder.Show();
                return;
            }

            var promptCode = promptCodes[index];
            var sessionMode = TeachingService.Instance.SessionMode;

            // The void flags are read from the child fragment at the moment of the tap, and
            // duration may be null.
            var command = new RecordToiletEvent(target.TargetId, user.PortalUserId, Guid.Empty, promptCode.PromptCodeId, promptCode.Abbreviation, promptCode.Independent, sessionMode, duration, voidButtons.BmOn, voidButtons.BmOff, voidButtons.UriOn, voidButtons.UriOff, voidButtons.NoVoid, student.TimeZoneOffset);
            TeachingService.Instance.ScoreTarget(command, true);
        }

        /// <summary>
        /// The form is valid when at least one of the five void flags is set.
        /// </summary>
        public bool IsFormValid()
        {
            if (!voidButtons.BmOff && !voidButtons.BmOn && !voidButtons.UriOff && !voidButtons.UriOn && !voidButtons.NoVoid)
            {
                return false;
            }
            
            return true;
        }

        public override void OnResume()
        {
            base.OnResume();
            sitDuration.Click += SitDurationClick;

            // OnPause detaches the dialog handler, so it is attached again here in case a dialog
            // stayed open across the pause.
            if (durationDialog != null)
            {
                durationDialog.IntervalSelected += IntervalSelected;
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            if (sitDuration != null)
            {
                sitDuration.Click -= SitDurationClick;
            }

            if (durationDialog != null)
            {
                durationDialog.IntervalSelected -= IntervalSelected;
            }
        }

        public override void OnDestroy()
        {
            // The views and dialog are disposed and cleared before the base teardown and the
            // fragment's own Dispose.
            sitDuration.NullSafeDispose();
            durationDialog.NullSafeDispose();
            toiletingAccuracyButtons.NullSafeDispose();
            toiletingAccuracyButtons = null;
            sitDuration = null;
            durationDialog = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
