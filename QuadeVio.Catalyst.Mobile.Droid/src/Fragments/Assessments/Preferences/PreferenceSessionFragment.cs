/*
 * Shows a prompt between sessions of a preference assessment, labelled with the 1-based session
 * number. It has a start button and an end button, and the end button appears only after the first
 * session. SetCallBack must be called before the view is created, because OnViewCreated invokes
 * the view-ready action without a null check. Starting runs the callback and then hides the
 * prompt, while ending asks the parent PreferenceAssessmentFragment to cancel.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class PreferenceSessionFragment : Fragment
    {
        private Action callback;
        private Action viewready;
        private Button endSession;
        private int sessionIndex;
        private TextView sessionLabel;
        private bool showEndSession;
        private Button startSession;

        /// <summary>
        /// Set to true when the user starts a session; Show and Hide do not change it.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// The index is kept in the arguments bundle and read back in OnViewCreated.
        /// </summary>
        public static PreferenceSessionFragment NewInstance(int sessionIndex)
        {
            var fragment = new PreferenceSessionFragment()
            {
                Arguments = new Bundle()
            };

            fragment.Arguments.PutInt("sessionIndex", sessionIndex);

            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // GetInt returns 0 if the key is absent, which shows "Session 1".
            SetSessionIndex(this.Arguments.GetInt("sessionIndex"));

            // Throws NullReferenceException if SetCallBack was not called first.
            viewready();
        }

        public void SetCallBack(Action callback, Action viewready)
        {
            this.callback = callback;
            this.viewready = viewready;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.preference_session_layout, container, false);

            this.sessionLabel = view.FindViewById<TextView>(Resource.Id.session_label);
            this.startSession = view.FindViewById<Button>(Resource.Id.start_session);
            this.endSession = view.FindViewById<Button>(Resource.Id.endAssessment);
            this.startSession.TransformationMethod = null;
            this.endSession.TransformationMethod = null;

            return view;
        }

        public void Show()
        {
            this.View.Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            this.View.Visibility = ViewStates.Gone;
        }

        public void SetSessionIndex(int index)
        {
            this.sessionIndex = index;
            // Index 0 shows "Session 1" without the end button, while index 2 shows "Session 3"
            // with it.
            this.showEndSession = this.sessionIndex > 0;

            // The label and button are updated through RunOnUiThread, so this can be called from
            // another thread once the view exists.
            this.Activity.RunOnUiThread(() =>
            {
                this.sessionLabel.Text = $"Session { this.sessionIndex + 1 }";
                this.endSession.Visibility = this.showEndSession ? ViewStates.Visible : ViewStates.Gone;
            });
        }

        private void HandleEndAssessment(object sender, EventArgs eventArgs)
        {
            // Requires this fragment to be a child of a PreferenceAssessmentFragment, otherwise
            // the cast throws.
            var parent = (PreferenceAssessmentFragment)this.ParentFragment;

            parent.CancelRequest();
        }

        private void HandleStartSession(object sender, EventArgs args)
        {
            // The start callback is optional, and without it the prompt is still hidden.
            if (this.callback != null)
            {
                this.callback();
            }

            this.Activity.RunOnUiThread(() =>
            {
                this.Hide();
                this.Hidden = true;
            });
        }

        public override void OnResume()
        {
            base.OnResume();

            this.startSession.Click += HandleStartSession;
            this.endSession.Click += HandleEndAssessment;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (this.startSession != null)
                this.startSession.Click -= HandleStartSession;

            if (this.endSession != null)
                this.endSession.Click -= HandleEndAssessment;
        }

        public override void OnDestroy()
        {
            // Here the base teardown runs before the views are disposed and cleared, and the
            // fragment disposes itself last.
            base.OnDestroy();

            this.sessionLabel?.Dispose();
            this.sessionLabel = null;
            this.startSession?.Dispose();
            this.startSession = null;
            this.endSession?.Dispose();
            this.endSession = null;
            this.Dispose();
        }
    }
}
