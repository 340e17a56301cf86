/*
 * Shows a preference assessment's settings from an assigned ViewModel and lets the user change the
 * number of sessions, the maximum interval and the session duration through picker dialogs when
 * the ViewModel allows overrides. Starting hands the same ViewModel to
 * PreferenceAssessmentFragment. ViewModel must be set before the view is created, because
 * OnViewCreated reads it to fill the labels. Button handlers are attached in OnResume and detached
 * in OnPause, and each picker handler detaches itself after its dialog reports. The host activity
 * is cast to AssessmentsActivity and is used for every navigation step.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.App;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.ViewModels;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class PreferenceFormFragment : AssessmentOverviewFragment
    {
        private AssessmentsActivity parent;
        private TextView assessment;
        private TextView name;
        private Button cancel;
        private View duration;
        private Button maxInterval;
        private TextView measurement;
        private Button numberOfSessions;
        private Button sessionDuration;
        private Button start;
        private ScrollView notesBackground;
        private TextView preferenceNotes;
        private NumericSelectorDialog sessionNumberSelector;
        private NumericSelectorDialog maxIntervalSelector;
        private SessionDurationDialog sessionDurationDialog;

        public PreferenceFormFragment() { }

        public PreferenceFormFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static PreferenceFormFragment NewInstance()
        {
            var fragment = new PreferenceFormFragment();

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.preference_form_layout, container, false);

            assessment = view.FindViewById<TextView>(Resource.Id.assessment);
            measurement = view.FindViewById<TextView>(Resource.Id.measurement);
            maxInterval = view.FindViewById<Button>(Resource.Id.max_interval);
            // Clearing the transformation method stops the button's default all-caps text
            // transformation, so the interval text shows exactly as set; start and cancel get the
            // same treatment below.
            maxInterval.TransformationMethod = null;
            name = view.FindViewById<TextView>(Resource.Id.name);
            sessionDuration = view.FindViewById<Button>(Resource.Id.session_duration);
            numberOfSessions = view.FindViewById<Button>(Resource.Id.sessions);
            duration = view.FindViewById<View>(Resource.Id.duration);
            preferenceNotes = view.FindViewById<TextView>(Resource.Id.preference_notes);
            notesBackground = view.FindViewById<ScrollView>(Resource.Id.notes_background);
            start = view.FindViewById<Button>(Resource.Id.start_button);
            cancel = view.FindViewById<Button>(Resource.Id.cancel_button);
            start.TransformationMethod = null;
            cancel.TransformationMethod = null;

            // The start offset is twice the screen height in pixels, so the form begins fully
            // below the screen and slides up to its laid-out position over 500 ms, and FillAfter
            // keeps it at that end position.
            var height = DeviceSingleton.Instance.DeviceInfo.HeightPixels * 2;

            var animate = new TranslateAnimation(0.0f, 0.0f, height, 0.0f)
            {
                Duration = 500,
                FillAfter = true
            };

            view.StartAnimation(animate);

            return view;
        }

        /// <summary>
        /// Must be assigned before the fragment's view is created, since OnViewCreated and every
        /// handler dereference it without a null check.
        /// </summary>
        public PreferenceViewModel ViewModel { get; set; }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // set the parent
            this.parent = (AssessmentsActivity)this.Activity;

            // set background
            notesBackground.Background = parent.GetResource();

            // set label values
            name.Text = ViewModel.Name;
            preferenceNotes.Text = ViewModel.Definition;
            assessment.Text = ViewModel.AssessmentName();
            measurement.Text = ViewModel.MeasurementName();
            // Integer division gives whole minutes, so 150 seconds shows "2" and a missing
            // duration shows "0".
            sessionDuration.Text = (ViewModel.SessionDurationSeconds.GetValueOrDefault(0) / 60).ToString();
            // A missing session count is shown as 1.
            numberOfSessions.Text = ViewModel.NumberOfSessions.GetValueOrDefault(1).ToString();
            // The interval is shown in seconds, so 30 becomes "30 seconds" and a missing value
            // becomes "0 seconds".
            maxInterval.Text = $"{ (ViewModel.MaxIntervalSeconds.GetValueOrDefault(0)).ToString() } { "seconds" }";
            // The duration button is hidden when the ViewModel has no session duration, so its
            // picker can only be opened when a duration exists.
            sessionDuration.Visibility = ViewModel.SessionDurationSeconds.HasValue ? ViewStates.Visible : ViewStates.Gone;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are added here and removed in OnPause, so each resume leaves one
            // subscription per button rather than stacking them.
            this.start.Click += HandleStart;
            this.cancel.Click += HandleClose;
            this.maxInterval.Click += MaxIntervalClick;
            this.numberOfSessions.Click += SessionNumberClick;
            this.sessionDuration.Click += SessionDurationClick;
        }

        private void SessionDurationClick(object sender, EventArgs args)
        {
            // Without AllowOverride the tap does nothing and the loaded value stays.
            if (ViewModel.AllowOverride)
            {
                // A new dialog is created on every tap, and its Selected handler is removed in
                // SessionDurationSelected once the dialog reports.
                sessionDurationDialog = SessionDurationDialog.NewInstance();
                sessionDurationDialog.Selected += SessionDurationSelected;
                parent.LoadFragment(sessionDurationDialog, false, 0, true, "sessionDurationPicker");
            }
        }

        private void SessionNumberClick(object sender, EventArgs args)
        {
            if (ViewModel.AllowOverride)
            {
                // A new selector is built on each tap with the values 1, 10 and 1, and its result
                // is applied by SessionNumberSelected.
                sessionNumberSelector = NumericSelectorDialog.NewInstance(1, 10, 1);
                sessionNumberSelector.Selected += SessionNumberSelected;
                parent.LoadFragment(sessionNumberSelector, false, 0, true, "sessionNumberPicker");
            }
        }

        private void MaxIntervalClick(object sender, EventArgs args)
        {
            if (ViewModel.AllowOverride)
            {
                // Follows the same pattern as the session count, built with 5, 60 and 5, and its
                // result goes to MaxIntervalSelected.
                maxIntervalSelector = NumericSelectorDialog.NewInstance(5, 60, 5);
                maxIntervalSelector.Selected += MaxIntervalSelected;
                parent.LoadFragment(maxIntervalSelector, false, 0, true, "intervalPicker");
            }
        }

        private void SessionNumberSelected(object sender, PickerArgs args)
        {
            // The ViewModel and label change only when the dialog reports a selection, but the
            // handler is detached in either case, so each dialog instance reaches this method at
            // most once.
            if (args.IsSelected)
            {
                // int.Parse throws FormatException if the picker returns text that is not a whole
                // number.
                ViewModel.NumberOfSessions = int.Parse(args.SelectedItem);
                numberOfSessions.Text = args.SelectedItem;
            }

            if (sessionNumberSelector != null)
                sessionNumberSelector.Selected -= SessionNumberSelected;
        }

        private void MaxIntervalSelected(object sender, PickerArgs args)
        {
            if (args.IsSelected)
            {
                // The picked value is stored directly as seconds, so "15" sets 15 and shows "15
                // seconds".
                ViewModel.MaxIntervalSeconds = int.Parse(args.SelectedItem);
                maxInterval.Text = $"{ args.SelectedItem } { "seconds" }";
            }

            if (maxIntervalSelector != null)
                maxIntervalSelector.Selected -= MaxIntervalSelected;
        }

        private void SessionDurationSelected(object sender, PickerArgs args)
        {
            if (args.IsSelected)
            {
                // The picked value is taken as seconds and shown in whole minutes, so "300" stores
                // 300 and shows "5 Minutes".
                ViewModel.SessionDurationSeconds = int.Parse(args.SelectedItem);
                var minutes = $"{ (ViewModel.SessionDurationSeconds.GetValueOrDefault(0) / 60).ToString() }";
                sessionDuration.Text = minutes + " Minutes";
            }

            if (sessionDurationDialog != null)
                sessionDurationDialog.Selected -= SessionDurationSelected;
        }

        protected override void HandleStart(object sender, EventArgs args)
        {
            // A paired choice assessment with zero or one item shows an alert and returns without
            // navigating, while other kinds start with any item count.
            if (ViewModel.Items.Count < 2 && ViewModel.Kind == PreferenceKind.PairedChoice)
            {
                new AlertDialog.Builder(this.Activity).SetMessage("You cannot start a Paired Choice Preference Assessment with fewer than 2 Preference Items. " +
                    "Edit this Preference Assessment in the Portal to continue.")
                    .SetTitle("Paired Choice Preference Assessment")
                    .SetPositiveButton("Ok", (send, e) => { })
                    .Create()
                    .Show();

                return;
            }


            var fragment = PreferenceAssessmentFragment.NewInstance();

            // The same ViewModel instance is passed on, so any overrides chosen on this form carry
            // into the assessment.
            fragment.ViewModel = ViewModel;

            parent.ChangeFragment(fragment);
        }

        protected override void HandleClose(object sender, EventArgs args)
        {
            // The assessment list is unlocked before leaving the form.
            parent.ListFragment.LockAssessmentList = false;
            parent.ChangeFragment();
        }

        public override void OnPause()
        {
            base.OnPause();

            // This mirrors OnResume and also drops the number and interval picker subscriptions,
            // so a picker that reports later no longer reaches those handlers.
            if (this.start != null) { this.start.Click -= HandleStart; }
            if (this.cancel != null) { this.cancel.Click -= HandleClose; }
            if (this.maxInterval != null) { this.maxInterval.Click -= MaxIntervalClick; }
            if (this.numberOfSessions != null) { this.numberOfSessions.Click -= SessionNumberClick; }
            if (this.maxIntervalSelector != null) { this.maxIntervalSelector.Selected -= MaxIntervalSelected; }
            if (this.sessionNumberSelector != null) { this.sessionNumberSelector.Selected -= SessionNumberSelected; }
            if (this.sessionDuration != null) { this.sessionDuration.Click -= SessionDurationClick; }
        }

        public override void OnDestroy()
        {
            // The background drawable taken from the activity is detached before the ScrollView is
            // released.
            if (this.notesBackground != null)
                this.notesBackground.Background = null;

            // Each view reference is passed to NullSafeDispose and its field is then cleared, so
            // the fragment keeps no view references after destruction.
            this.assessment.NullSafeDispose();
            this.measurement.NullSafeDispose();
            this.name.NullSafeDispose();
            this.sessionDuration.NullSafeDispose();
            this.numberOfSessions.NullSafeDispose();
            this.maxInterval.NullSafeDispose();
            this.start.NullSafeDispose();
            this.notesBackground.NullSafeDispose();
            this.cancel.NullSafeDispose();
            this.duration.NullSafeDispose();
            this.preferenceNotes.NullSafeDispose();

            this.assessment = null;
            this.measurement = null;
            this.sessionNumberSelector = null;
            this.maxInterval = null;
            this.start = null;
            this.preferenceNotes = null;
            this.cancel = null;
            this.duration = null;
            this.notesBackground = null;
            this.name = null;
            this.numberOfSessions = null;
            this.sessionDuration = null;
            this.maxInterval = null;

            // The base lifecycle runs first and the fragment disposes itself last, so no member
            // should be used after this call.
            base.OnDestroy();
            this.Dispose();
        }
    }
}
