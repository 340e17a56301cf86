/*
 * Records a counted quantity for the current target. The user picks a number in a numeric picker
 * dialog, and a Save button appears only once a number is chosen. Saving sends a RecordQuantity
 * command to the teaching service for scoring. The target comes from the base class, while the
 * student and user are read from the teaching service when the view is created. A child data
 * fragment shows the target's last response and current prompt delay. The chosen value is held in
 * Quantity between the picker callback and the save.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetQuantityFragment : BaseTargetFragment
    {
        private Button chooseBtn;
        private TextView currentPromptDelay;
        private TextView previousResponse;
        private NumericSelectorDialog quantityPicker;
        private Button saveButton;
        private Student student;
        private User user;

        public TargetQuantityFragment()
        {
        }

        public TargetQuantityFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public static TargetQuantityFragment NewInstance()
        {
            var fragment = new TargetQuantityFragment();

            return fragment;
        }

        /// <summary>
        /// Holds the last confirmed pick. Save is only visible after a confirmed pick, so this is
        /// the value that gets recorded.
        /// </summary>
        public int Quantity { get; set; }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            student = TeachingService.Instance.Student;
            user = TeachingService.Instance.User;
            var dataFragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), true, true);
            LoadChildFragment(dataFragment, Resource.Id.dataframe, "dataframe");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_targetquantity, container, false);
            Initialize(view);
            saveButton = view.FindViewById<Button>(Resource.Id.saveButton);
            chooseBtn = view.FindViewById<Button>(Resource.Id.chooseBtn);
            // A null TransformationMethod shows the button text as written, instead of the theme's
            // all-caps.
            chooseBtn.TransformationMethod = null;
            saveButton.TransformationMethod = null;
            // Save stays hidden until QuantitySelected confirms a value.
            saveButton.Visibility = ViewStates.Gone;
            return view;
        }

        void ShowPicker(object sender, EventArgs e)
        {
            // A new dialog is created on every tap. Its range runs from 0 up to the target's
            // MaxThreshold, or up to 1000 when MaxThreshold has no value.
            quantityPicker = NumericSelectorDialog.NewInstance(0, target.MaxThreshold.GetValueOrDefault(1000), 1);
            quantityPicker.Selected += QuantitySelected;
            var teachingActivity = Activity as TeachingActivity;
            teachingActivity.LoadFragment(quantityPicker, false, 0, true, "quantityPicker");
        }

        void QuantitySelected(object sender, PickerArgs args)
        {
            chooseBtn.Text = args.SelectedItem;

            // An empty selection puts the "Choose" prompt back on the button.
            if (string.IsNullOrEmpty(chooseBtn.Text))
                chooseBtn.Text = "Choose";

            if (args.IsSelected)
            {
                saveButton.Visibility = ViewStates.Visible;

                // SelectedItem carries the picked number as text, and it is parsed back into
                // Quantity here.
                this.Quantity = int.Parse(args.SelectedItem);
            }
            else
            {
                saveButton.Visibility = ViewStates.Gone;
            }
            if (quantityPicker != null)
            {
                // The handler is removed after the first answer, so each dialog reports only once.
                // The next tap creates and subscribes a fresh dialog.
                quantityPicker.Selected -= QuantitySelected;
            }
        }

        void SaveButtonClick(object sender, EventArgs e)
        {
            SessionKind sessionKind = TeachingService.Instance.SessionMode;

            // The command combines the target id, the user's portal user id, the chosen quantity,
            // the current session mode and the student's time zone offset.
            var command = new RecordQuantity(target.TargetId, user.PortalUserId, Guid.Empty, Quantity, sessionKind, student.TimeZoneOffset);

            TeachingService.Instance.ScoreTarget(command, true);
        }

        public override void OnResume()
        {
            base.OnResume();
            chooseBtn.Click += ShowPicker;
            saveButton.Click += SaveButtonClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (chooseBtn != null)
            {
                chooseBtn.Click -= ShowPicker;
            }

            if (saveButton != null)
            {
                saveButton.Click -= SaveButtonClick;
            }

            // The picker can still be open when the screen pauses. Detaching here keeps it from
            // calling into a paused fragment.
            if (quantityPicker != null)
            {
                quantityPicker.Selected -= QuantitySelected;
            }
        }

        public override void OnDestroy()
        {
            quantityPicker.NullSafeDispose();
            saveButton.NullSafeDispose();
            chooseBtn.NullSafeDispose();
            quantityPicker = null;
            saveButton = null;
            chooseBtn = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
