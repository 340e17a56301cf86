/*
 * Tablet menu panel that slides down from above the screen. Most buttons open another screen and
 * finish the current activity, and the close button ends the teaching session instead. Click
 * handlers are attached in OnResume and detached in OnPause, so each is registered once per
 * resume. Navigation goes through CreateIntent, which starts the target with ClearTop and calls
 * the application's ResetTimeout.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using System;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Shared.Enums;
using Java.Lang;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Tablet
{
	public class TabMenuFragment : BaseFragment
    {
        private const string PageNameAnalytics = "TabMenuFragment";
        private Button documentButton;
        private Button SoapNotesButton;
        private Button noteButton;
        private Button videoButton;
        private Button trialSheetButton;
        private Button assessmentButton;
        private Button closeButton;

		public static TabMenuFragment NewInstance()
		{
            var frag = new TabMenuFragment();
            return frag;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            var view = inflater.Inflate(Resource.Layout.tab_menu_fragment, container, false);
            documentButton = view.FindViewById<Button>(Resource.Id.document_button);
            noteButton = view.FindViewById<Button>(Resource.Id.note_button);
            SoapNotesButton = view.FindViewById<Button>(Resource.Id.soap_notes_button);
            trialSheetButton = view.FindViewById<Button>(Resource.Id.trial_sheet_button);
            closeButton = view.FindViewById<Button>(Resource.Id.close_button);
            assessmentButton = view.FindViewById<Button>(Resource.Id.assessment_button);
            videoButton = view.FindViewById<Button>(Resource.Id.video_button);
            // Forces the video button visible whatever visibility the layout gives it.
            videoButton.Visibility = ViewStates.Visible;

            // Starts 900 raw pixels above its final position and slides down over 500 ms, with no
            // density scaling. FillAfter keeps the end position.
            var animation = new TranslateAnimation(0, 0, -900, 0);
            animation.Duration = 500;
            animation.FillAfter = true;
            view.StartAnimation(animation);

            return view;
		}

		public override void OnPause()
		{
			base.OnPause();
            // Null-checked so OnPause still works after OnDestroy has nulled the fields.
            if (documentButton != null) { documentButton.Click -= DocumentClick; }
            if (SoapNotesButton != null) { SoapNotesButton.Click -= SoapNotesClick; }
            if (trialSheetButton != null) { trialSheetButton.Click -= TrialSheetClick; }
            if (assessmentButton != null) { assessmentButton.Click -= AssessmentsClick; }
            if (videoButton != null) { videoButton.Click -= VideoClick; }
            if (noteButton != null) { noteButton.Click -= NoteClick; }
            if (closeButton != null) { closeButton.Click -= CloseClick; }
		}

		public override void OnResume()
		{
			base.OnResume();
            // Not null-checked, so every button id must exist in tab_menu_fragment.
            documentButton.Click += DocumentClick;
            SoapNotesButton.Click += SoapNotesClick;
            trialSheetButton.Click += TrialSheetClick;
            assessmentButton.Click += AssessmentsClick;
            videoButton.Click += VideoClick;
            noteButton.Click += NoteClick;
            closeButton.Click += CloseClick;
		}

		private void DocumentClick(object sender, EventArgs e)
		{
			analyticsService.TrackAction(PageNameAnalytics, "DocumentClick");
			CreateIntent(typeof(DocumentsTabletActivity));
			Activity.Finish();
		}

		private void SoapNotesClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "SoapNotesClick");
            // The shared origin and create flag are set before launching, so they are already in
            // place when the SOAP notes page opens.
            AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.None;
            TeachingService.Instance.NavigateToCreate = false;
            // The tablet opens SoapNoteActivity and documents through DocumentsTabletActivity,
            // while the phone menu uses its phone-specific screens.
            CreateIntent(typeof(SoapNoteActivity));
            Activity.Finish();
        }

        private void TrialSheetClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "TrialSheetClick");
            CreateIntent(typeof(TrialSheetActivity));
            Activity.Finish();
        }

        private void NoteClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "NoteClick");
            CreateIntent(typeof(DailyNoteActivity));
            Activity.Finish();
        }

        private void VideoClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "VideoClick");
            CreateIntent(typeof(CameraActivity));
            Activity.Finish();
        }

        /// <summary>
        /// Opens assessments, a screen the phone menu has no button for.
        /// </summary>
        private void AssessmentsClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "AssessmentsClick");
            CreateIntent(typeof(AssessmentsActivity));
            Activity.Finish();
        }

        /// <summary>
        /// Unlike the other handlers, this neither starts an activity nor finishes the host. It
        /// only asks the teaching service to close the session.
        /// </summary>
        private void CloseClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "CloseClick");
            TeachingService.Instance.CloseSession();
        }

        /// <summary>
        /// ClearTop removes the activities above an existing instance of the target rather than
        /// adding a duplicate. ResetTimeout runs after the start request.
        /// </summary>
        private void CreateIntent(Type type)
        {
            var Intent = new Intent();
            Intent.SetClass(Activity, type);
            Intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(Intent);
            MainApplication.Instance.ResetTimeout();
		}

		/// <summary>
		/// Disposes and nulls the navigation buttons. The null checks in OnPause allow a later
		/// pause after this.
		/// </summary>
		public override void OnDestroy()
		{
            documentButton.NullSafeDispose();
            SoapNotesButton.NullSafeDispose();
            noteButton.NullSafeDispose();
            videoButton.NullSafeDispose();
            trialSheetButton.NullSafeDispose();
            assessmentButton.NullSafeDispose();
            documentButton = null;
            SoapNotesButton = null;
            noteButton = null;
            videoButton = null;
            trialSheetButton = null;
            assessmentButton = null;
			base.OnDestroy();
            Dispose();
		}
	}
}
