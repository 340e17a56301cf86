/*
 * Shows the start screen for a preference assessment: the assessment name, its definition, a
 * results button, and a choice between starting over and continuing a resumed session. The data
 * comes from the host AssessmentsActivity (CurrentAssessment and Resumed) and from the
 * repository's preference results. Those results are also stored on the TeachingService singleton.
 * Button taps either swap in a new fragment through parent.ChangeFragment or open a results dialog
 * through LoadFragment. Click handlers are attached in OnResume and detached in OnPause, so each
 * handler is subscribed once per visible period.
 */
using Android.OS;
using Android.Views;
using System;
using Android.Views.Animations;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.ViewModels;
using ViewStates = Android.Views.ViewStates;
using Android.Widget;
using System.Linq;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class ResumeAssessmentFragment : AssessmentOverviewFragment
    {
        #region Fields

        private Button continueAssessment;
        private System.Collections.Generic.IEnumerable<Domain.RawData.PreferenceItemData> data;
        /// <summary>
        /// Holds the activity's CurrentAssessment. It feeds the name, the notes, and the fresh form
        /// opened by HandleNewAssessment.
        /// </summary>
        private PreferenceViewModel @default;
        private TextView name;
        private Button newAssessment;
        private AssessmentsActivity parent;
        private View resumeAssessmentView;
        /// <summary>
        /// This is null when the activity has no session to resume, and AllowResume depends on
        /// that.
        /// </summary>
        private PreferenceViewModel resumed;
        private Button viewResults;
        private TextView notes;
        private View notesBg;

        #endregion

        /// <summary>
        /// Resume assessment fragment instance creation
        /// </summary>
        public static ResumeAssessmentFragment NewInstance()
        {
            var fragment = new ResumeAssessmentFragment();
            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            parent = (AssessmentsActivity)Activity;
            @default = parent.CurrentAssessment;
            resumed = parent.Resumed;
            // Results are looked up by the current assessment's PreferenceId. The same sequence is
            // stored on TeachingService.Instance so code outside this fragment can read it.
            data = AppSingleton.Repository.GetPreferenceResults(parent.CurrentAssessment.PreferenceId);
            TeachingService.Instance.PreferenceData.PreferenceItemData = data;

            name.Text = @default.Name;
            notesBg.Background = parent.GetResource();
            notes.Text = @default.Definition;

            // The button is only ever made visible here. With no results it keeps whatever
            // visibility the layout gives it.
            if (data.Any())
            {
                viewResults.Visibility = ViewStates.Visible;
            }

            // With a resumed session, the New button gets the grey section style and Continue is
            // shown. Without one, New gets the large blue style and Continue is set to Gone, so it
            // takes no space in the layout.
            var bg = AllowResume ? Resource.Drawable.button_grey_section : Resource.Drawable.button_large_blue_fat;

            newAssessment.SetBackgroundResource(bg);

            continueAssessment.SetBackgroundResource(Resource.Drawable.button_section_resume);
            continueAssessment.Visibility = AllowResume ? ViewStates.Visible : ViewStates.Gone;
        }

        private bool AllowResume => resumed != null;

        /// <summary>
        /// Creates the view for the assessment resume fragment
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.resume_form, container, false);

            name = view.FindViewById<TextView>(Resource.Id.name);
            viewResults = view.FindViewById<Button>(Resource.Id.viewResults);
            notes = view.FindViewById<TextView>(Resource.Id.notes);
            newAssessment = view.FindViewById<Button>(Resource.Id.newAssessment);
            continueAssessment = view.FindViewById<Button>(Resource.Id.continueAssessment);
            notesBg = view.FindViewById<View>(Resource.Id.notes_bg);
            // Clearing the transformation shows the button text as written, with no transformation
            // such as the default all-caps.
            continueAssessment.TransformationMethod = null;
            newAssessment.TransformationMethod = null;
            var screenHeight = DeviceSingleton.Instance.DeviceInfo.HeightPixels;
            // The view starts twice the screen height below its final place and slides up into
            // position over 500 ms. On a 1920 px tall screen it starts 3840 px down. FillAfter
            // keeps it at the end position once the animation finishes.
            var height = screenHeight * 2;

            var animate = new TranslateAnimation(0, 0, height, 0)
            {
                Duration = 500,
                FillAfter = true
            };

            view.StartAnimation(animate);

            return view;
        }

        private void HandleSelectedAssessment(object sender, EventArgs args)
        {
            parent.ChangeFragment(null);
        }

        private void HandleInprogressAssessment(object sender, EventArgs args)
        {
            // Continuing opens the assessment screen with the resumed view model, so the session
            // picks up where it stopped.
            var frag = PreferenceAssessmentFragment.NewInstance();
            frag.ViewModel = resumed;
            parent.ChangeFragment(frag);
        }

        private void HandleNewAssessment(object sender, EventArgs args)
        {
            // Starting over opens the form with the default view model, not the resumed one.
            var frag = PreferenceFormFragment.NewInstance();
            frag.ViewModel = @default;
            parent.ChangeFragment(frag);
        }

        private void HandleViewResults(object sender, EventArgs eventArgs)
        {
            var dialog = RecentResultsDialog.NewInstance();
            // The dialog is shown through the activity's LoadFragment under the tag
            // "recentResults".
            parent.LoadFragment(dialog, false, 0, true, "recentResults");
        }

        public override void OnResume()
        {
            base.OnResume();
            continueAssessment.Click += HandleInprogressAssessment;
            newAssessment.Click += HandleNewAssessment;
            viewResults.Click += HandleViewResults;
        }

        public override void OnPause()
        {
            base.OnPause();
            // Each field is checked for null before detaching, because OnDestroy clears these
            // fields.
            if (continueAssessment != null)
                continueAssessment.Click -= HandleInprogressAssessment;
            if (newAssessment != null)
                newAssessment.Click -= HandleNewAssessment;
            if (viewResults != null)
                viewResults.Click -= HandleViewResults;
        }

        public override void OnDestroy()
        {
            if (notesBg != null)
            {
                // The background set from parent.GetResource() is detached before the view is
                // disposed, so the view stops holding that drawable.
                notesBg.Background = null;
            }

            newAssessment.NullSafeDispose();
            continueAssessment.NullSafeDispose();
            notesBg.NullSafeDispose();
            notes.NullSafeDispose();
            viewResults.NullSafeDispose();
            resumeAssessmentView.NullSafeDispose();

            newAssessment = null;
            continueAssessment = null;
            notes = null;
            viewResults = null;
            notesBg = null;
            resumeAssessmentView = null;
            // The activity reference is also cleared, so this fragment no longer points to its
            // host after destruction.
            parent = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
