/*
 * Lists a student's assessments and runs the chosen one beside the list. The list fragment raises
 * AssessmentsEvent, and AssessmentSelected picks a fragment by kind and hands it to
 * ChangeFragment. SetVisibleFragment remembers that fragment in content, which Tick and
 * ClosePressed inspect. The one-second clock and the Close handler exist only between OnResume and
 * OnPause. The selection also sets the public properties CurrentAssessment, Resumed and
 * FaCompleted.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.FA;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Form;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences;
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;
using QuadeVio.Catalyst.ViewModels;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    /// <summary>
    /// The student's assessments (functional analyses, preference assessments, forms) listed on one side, the
    /// chosen one run on the other. A running task is told the time each second; Close cancels it, or returns to the notebook.
    /// </summary>
    [Activity(Label = "AssessmentsActivity", Theme = "@style/LegacyTheme", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class AssessmentsActivity : TeachingActivity
    {
        const string PageNameAnalytics = "AssessmentsActivity";
        View view;
        Button closeButton;
        TextView titleLabel;
        /// <summary>
        /// This is the fragment now in the side container, or the blank page.
        /// </summary>
        Fragment content;
        /// <summary>
        /// The clock is non-null only while the activity is resumed.
        /// </summary>
        System.Threading.Timer clock;
        /// <summary>
        /// The name is kept so a later UpdateTitle or ChangeFragment call without a title keeps
        /// showing it.
        /// </summary>
        string assessmentName = string.Empty;

        public AssessmentsActivity() { }

        public AssessmentsActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public AssessmentListFragment ListFragment { get; private set; }
        public PreferenceViewModel CurrentAssessment { get; private set; }
        public PreferenceViewModel Resumed { get; private set; }
        public FaCompletedViewModel FaCompleted { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            view = LayoutInflater.Inflate(Resource.Layout.MainPage, null);
            view.SetOnTouchListener(this);
            SetContentView(view);
            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.background, 1280, 800);
            titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
            closeButton = view.FindViewById<Button>(Resource.Id.clostButton);
            // Clearing the transformation shows the button text as set, without the theme
            // transforming it (for example, to capitals).
            closeButton.TransformationMethod = null;
            view.FindViewById<View>(Resource.Id.backButton).Visibility = ViewStates.Gone;

            ListFragment = AssessmentListFragment.NewInstance();
            ListFragment.AllowsSelection = true;
            ListFragment.AssessmentsEvent += AssessmentSelected;
            LoadFragment(ListFragment, true, Resource.Id.fragmentContainer, false, "assessments");
            // Starting with no fragment shows the blank page and unlocks the list.
            ChangeFragment();
        }

        protected override void OnResume()
        {
            base.OnResume();
            closeButton.Click += ClosePressed;
            // The timer fires on a pool thread, so Tick is marshalled to the UI thread; the first
            // call comes after 1 s, then one every second.
            clock = new System.Threading.Timer(_ => RunOnUiThread(Tick), null, 1000, 1000);
        }

        protected override void OnPause()
        {
            base.OnPause();
            closeButton.Click -= ClosePressed;
            // Disposing here means no tick can reach a paused activity.
            clock?.Dispose();
            clock = null;
        }

        void Tick()
        {
            // Only a resumed task fragment gets the time; any other content ignores the clock.
            if (content is TaskFragment<Fragment> task && task.IsResumed)
            {
                task.Notify(DateTime.UtcNow);
            }
        }

        void AssessmentSelected(object sender, AssessmentsEventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "AssessmentSelected");
            var assessment = e.AssessmentSummary;
            switch (assessment.Kind)
            {
                case AssessmentKind.FunctionalAnalysis:
                    var sessions = AppSingleton.Repository.GetSessions(assessment.Id);
                    // All is true for an empty list, so an analysis with no sessions opens as
                    // completed.
                    if (sessions.All(x => x.DateCompleted != null))
                    {
                        FaCompleted = new FaCompletedViewModel { Name = assessment.Name, Sessions = sessions };
                        ChangeFragment(FaCompletedFragment.NewInstance(), assessment.Name);
                        return;
                    }
                    ChangeFragment(FaHomeFragment.NewInstance(assessment.Id.ToString()), assessment.Name);
                    break;
                case AssessmentKind.StudentPreference:
                    CurrentAssessment = LoadPreference(assessment.Id);
                    // Resumed is null when no temporary data was saved for this assessment.
                    Resumed = AppSingleton.Repository.GetTemporaryStorage(assessment.Id)?.RetrieveData<PreferenceViewModel>();
                    ChangeFragment(ResumeAssessmentFragment.NewInstance(), assessment.Name);
                    break;
                case AssessmentKind.Form:
                    ChangeFragment(FormsFragment.NewInstance(assessment.Id.ToString()), assessment.Name);
                    break;
            }
        }

        static PreferenceViewModel LoadPreference(Guid preferenceId)
        {
            // First throws if the current student has no preference with this id.
            var preference = AppSingleton.Repository.GetPreferences(TeachingService.Instance.Student.StudentCaseId).First(x => x.PreferenceId == preferenceId);
            // Deleted items are left out; ToDictionary throws if two items share an id.
            return new PreferenceViewModel
            {
                PreferenceId = preference.PreferenceId,
                Name = preference.Name,
                Definition = preference.Definition,
                Kind = (PreferenceKind)preference.Kind,
                Measurement = (MeasurementType)preference.Measurement,
                SessionDurationSeconds = preference.SessionDurationSeconds,
                MaxIntervalSeconds = preference.MaxIntervalSeconds,
                NumberOfSessions = preference.NumberOfSessions,
                AllowOverride = preference.AllowOverride,
                Items = AppSingleton.Repository.GetPreferenceItems(preferenceId).Where(x => !x.IsDeleted).ToDictionary(x => x.PreferenceItemId,
                    x => new PreferenceItemViewModel { PreferenceItemId = x.PreferenceItemId, PreferenceId = x.PreferenceId, Name = x.Name })
            };
        }

        /// <summary>Shows the fragment beside the list (a blank page when none, which also frees the list), titled with the assessment.</summary>
        public void ChangeFragment(Fragment fragment = null, string title = null)
        {
            // Without a fragment, any title passed in is ignored and the name is cleared. With a
            // fragment but a null title, the previous name stays.
            if (fragment == null)
            {
                ListFragment.LockAssessmentList = false;
                assessmentName = string.Empty;
            }
            else if (title != null)
            {
                assessmentName = title;
            }
            // Passing true shows the bare name, with no entry time.
            UpdateTitle(assessmentName, true, string.Empty);
            SetVisibleFragment(fragment ?? BlankFragment.NewInstance());
            // Each change of page restarts the app's timeout.
            MainApplication.Instance.ResetTimeout();
        }

        public void SetVisibleFragment(Fragment fragment)
        {
            content = fragment;
            LoadFragment(fragment, true, Resource.Id.fullContaier, false, "assessment");
        }

        /// <summary>The title: the assessment's name, with the time of the entry shown when it is not a new one.</summary>
        public void UpdateTitle(string title, bool isNewEntry, string entryTime)
        {
            if (!string.IsNullOrEmpty(title))
            {
                assessmentName = title;
            }
            // For example, "Colors" with entry time "10:30" and isNewEntry false shows "Colors
            // (10:30)"; an empty time shows just "Colors".
            titleLabel.Text = isNewEntry || string.IsNullOrEmpty(entryTime) ? assessmentName : $"{assessmentName} ({entryTime})";
        }

        public Drawable GetResource() => MainApplication.Instance.GetDrawable(Resource.Drawable.stickyNote, 605, 176);

        /// <summary>
        /// Dismissing shows the blank page and unlocks the list.
        /// </summary>
        public void DismissView() => ChangeFragment();

        /// <summary>A running task decides how to cancel; otherwise back to the notebook.</summary>
        public void ClosePressed(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "ClosePressed");
            if (content is TaskFragment<Fragment> task && task.InProcess())
            {
                task.CancelRequest();
                return;
            }
            var intent = new Intent();
            // ClearTop together with Finish keeps this activity off the back stack.
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.SetClass(this, TargetActivityFactory.Create());
            StartActivity(intent);
            Finish();
        }

        protected override void OnDestroy()
        {
            if (ListFragment != null)
            {
                // The Close handler is already detached in OnPause; only the list subscription
                // remains to detach here.
                ListFragment.AssessmentsEvent -= AssessmentSelected;
            }
            closeButton.NullSafeDispose();
            view.NullSafeDispose();
            closeButton = null;
            view = null;
            base.OnDestroy();
        }
    }
}
