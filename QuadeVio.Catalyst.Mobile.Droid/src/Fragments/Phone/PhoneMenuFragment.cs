/*
 * Phone menu bar whose buttons each open another screen and finish the current activity, plus one
 * button that toggles the host's slide-out menu. OnCreateView looks up the buttons. OnResume
 * attaches their click handlers and OnPause detaches them, so each handler is attached once per
 * resume. Navigation goes through CreateIntent, which starts the target activity with ClearTop and
 * then calls the application's ResetTimeout.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Phone;
using System;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Shared.Enums;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Phone
{
	public class PhoneMenuFragment : BaseFragment
    {
        private const string PageNameAnalytics = "PhoneMenuFragment";
        private Button documentButton;
        private Button behaviorsButton;
        private Button noteButton;
        private Button videoButton;
        private Button trialSheetButton;
        private Button menuButton;
        private Button soapNoteButton;

        public PhoneMenuFragment()
        {
        }

        public PhoneMenuFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static PhoneMenuFragment NewInstance()
		{
            var frag = new PhoneMenuFragment();
            return frag;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            var view = inflater.Inflate(Resource.Layout.phone_menu_fragment, container, false);
            // The fragment itself is passed as the touch listener, so the BaseFragment chain must
            // implement the view touch-listener interface.
            view.SetOnTouchListener(this);
            // buttons
            behaviorsButton = view.FindViewById<Button>(Resource.Id.behaviors_button);
            documentButton = view.FindViewById<Button>(Resource.Id.document_button);
            // The note button is bound to the double_note_button id.
            noteButton = view.FindViewById<Button>(Resource.Id.double_note_button);
            trialSheetButton = view.FindViewById<Button>(Resource.Id.trial_sheet_button);
            videoButton = view.FindViewById<Button>(Resource.Id.video_button);
            menuButton = view.FindViewById<Button>(Resource.Id.menu_button);
            soapNoteButton = view.FindViewById<Button>(Resource.Id.soap_notes_button);

            return view;
		}

		public override void OnPause()
		{
			base.OnPause();
            // Null-checked so OnPause still works when a lookup returned null or a field was
            // cleared.
            if (documentButton != null) { documentButton.Click -= DocumentClick; }
            if (behaviorsButton != null) { behaviorsButton.Click -= BehaviorsClick; }
            if (trialSheetButton != null) { trialSheetButton.Click -= TrialSheetClick; }
            if (videoButton != null) { videoButton.Click -= VideoClick; }
            if (noteButton != null) { noteButton.Click -= NoteClick; }
            if (menuButton != null) { menuButton.Click -= ToggleClick; }
            if (soapNoteButton != null) { soapNoteButton.Click -= SoapNoteClick; }
        }

		public override void OnResume()
		{
			base.OnResume();
            // Not null-checked, so every button id must exist in phone_menu_fragment.
            documentButton.Click += DocumentClick;
            behaviorsButton.Click += BehaviorsClick;
            trialSheetButton.Click += TrialSheetClick;
            videoButton.Click += VideoClick;
            noteButton.Click += NoteClick;
            menuButton.Click += ToggleClick;
            soapNoteButton.Click += SoapNoteClick;
		}

		private void SoapNoteClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "SoapNoteClick");
            // The shared origin and NavigateToCreate flag are set before the activity starts, so
            // they are already in place when it opens.
            AppSingleton.Instance.OriginOfSoapNotePage = SoapNoteOrigin.None;
            TeachingService.Instance.NavigateToCreate = false;
            CreateIntent(typeof(SoapNotePhoneActivity));
            Activity.Finish();
        }

        /// <summary>
        /// Assumes the host is a TargetPhoneActivity. The icon is chosen after toggling: the close
        /// icon when the menu is now open, and the menu icon when it is closed.
        /// </summary>
        private void ToggleClick(object sender, EventArgs e)
        {
            var phoneActivity = Activity as TargetPhoneActivity;
            phoneActivity.ToggleMenu();

            var drawable = phoneActivity.MenuOpen ? Resource.Drawable.ic_close_24dp : Resource.Drawable.phone_menu_icon;
            menuButton.SetBackgroundResource(drawable);
        }

        /// <summary>
        /// Each navigation handler follows the same order: record the analytics action, start the
        /// target, then finish the host activity.
        /// </summary>
        private void DocumentClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "DocumentClick");
            CreateIntent(typeof(DocumentsPhoneActivity));
            Activity.Finish();
        }

		private void BehaviorsClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "BehaviorsClick");
            CreateIntent(typeof(BehaviorPhoneActivity));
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
        /// With ClearTop, if the target is already in the task, the activities above it are removed
        /// instead of a second copy being stacked. The local variable named Intent shadows the
        /// Intent type inside this method.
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
		/// Disposes and nulls the navigation buttons before base teardown. The OnPause null checks
		/// rely on these nulls.
		/// </summary>
		public override void OnDestroy()
		{
            documentButton.NullSafeDispose();
            behaviorsButton.NullSafeDispose();
            noteButton.NullSafeDispose();
            videoButton.NullSafeDispose();
            trialSheetButton.NullSafeDispose();
            soapNoteButton.NullSafeDispose();
            soapNoteButton = null;
            documentButton = null;
            behaviorsButton = null;
            noteButton = null;
            videoButton = null;
            trialSheetButton = null;
            
			base.OnDestroy();
            Dispose();
		}        
	}
}
