/*
 * Shows a list of momentary behaviors for the current student and records which ones the user
 * marked. Saving happens when the close button is tapped or when a shared timer reports that the
 * popup duration has passed. OnCreateView inflates the layout and finds the views, then
 * OnViewCreated stamps the show time and binds the adapter over
 * TeachingService.Instance.MomentaryBehaviors. OnResume and OnPause attach and detach the timer
 * and click handlers. SaveBehaviors runs at most once per dialog: it logs one command per answered
 * behavior, dismisses, and lets TeachingService show momentary popups again.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Behavior = QuadeVio.Catalyst.Domain.Behavior;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class MomentarySampleDialog : DialogFragment
    {
        /// <summary>
        /// Lock object guarding alreadySaved, since both the timer path and the close click can
        /// reach SaveBehaviors.
        /// </summary>
        readonly object semaphore = new object ();
        bool alreadySaved;
        Button close;
        IList<Behavior> momentaryBehaviors;
        ListView momentaryList;
        MomentarySampleAdapter momentarySampleAdapter;
        /// <summary>
        /// Set when the view is created; TimerElapsed measures the popup's age from this moment.
        /// </summary>
        DateTime showTime;
        User user;
        Student student;

        public MomentarySampleDialog ()
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when it must wrap an existing Java instance.
        /// </summary>
        public MomentarySampleDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static MomentarySampleDialog NewInstance ()
        {
            var dialog = new MomentarySampleDialog ();

            return dialog;
        }

        public override void OnViewCreated (View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);

            // Android calls OnCreateView before OnViewCreated, so momentaryList has already been
            // found when the adapter is bound below.
            showTime = DateTime.Now;
            user = TeachingService.Instance.User;
            student = TeachingService.Instance.Student;

            momentaryBehaviors = TeachingService.Instance.MomentaryBehaviors;

            momentarySampleAdapter = new MomentarySampleAdapter (Activity, momentaryBehaviors, momentaryList, false);

            momentaryList.Adapter = momentarySampleAdapter;
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = LayoutInflater.From (Activity).Inflate (Resource.Layout.dialog_momentarysample, null);

            Dialog.Window.RequestFeature (WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));

            close = view.FindViewById<Button> (Resource.Id.sampleCloseBtn);
            momentaryList = view.FindViewById<ListView> (Resource.Id.behaviorList);
#pragma warning disable XA0001 // Find issues with Android PackageManager API
            view.Background = MainApplication.Instance.GetDrawable (Resource.Drawable.bee, 540, 620);
#pragma warning restore XA0001 // Find issues with Android PackageManager API
            return view;
        }

        void TimerElapsed (object sender, EventArgs e)
        {
            // The duration is in seconds, and a student value of 0 falls back to 8. For example, a
            // dialog shown at 10:00:00 saves on the first tick at or after 10:00:08.
            var duration = student.MomentaryPopupDuration;
            if (duration == 0)
            {
                duration = 8;
            }

            if ((DateTime.Now - showTime).TotalSeconds >= duration)
            {
                // SaveBehaviors dismisses the dialog, so it is sent to the UI thread. Activity is
                // null once the fragment is detached, and the null-conditional then skips the
                // save.
                Activity?.RunOnUiThread (SaveBehaviors);
            }
        }

        void CloseClick (object sender, EventArgs e)
        {
            SaveBehaviors ();
        }

        void SaveBehaviors ()
        {
			// The check and the set happen under the lock, so a second caller, from the timer or a
			// repeated click, returns without logging duplicate commands.
			lock (semaphore)
			{
                if (alreadySaved)
                {
				    return;
                }

                alreadySaved = true;
            }
			

            foreach (var behavior in momentarySampleAdapter.Behaviors)
            {
                // A null answer means the user left this behavior unmarked, so nothing is recorded
                // for it.
                if (behavior.IsExibitingBehavior == null)
                {
                    continue;
                }

                var recordData = new RecordMomentaryData (
                    behavior.Id,
                    user.PortalUserId,
                    null,
                    behavior.IsExibitingBehavior.Value,
                    student.TimeZoneOffset);

                // Each answered behavior becomes its own RecordMomentaryData entry in the command
                // log, keyed by the user's portal and organization ids.
                CommandLogService.Instance.AddToCommandLog (recordData, user.PortalUserId, user.OrganizationId);
            }

			Dismiss ();
            // Reset after dismissing so that TeachingService may show the next momentary popup.
            TeachingService.Instance.CanShowMomentary = true;
		}

        public override void OnPause ()
        {
            base.OnPause ();

            // Unsubscribing here pairs with OnResume, so the shared timer never fires into a
            // paused dialog and handlers are not stacked on each resume.
            TeachingService.Instance.TimerElapsed -= TimerElapsed;

            if (close != null)
            {
                close.Click -= CloseClick;
            }
        }

		public override void OnResume ()
		{
			base.OnResume ();

            TeachingService.Instance.TimerElapsed += TimerElapsed;
			close.Click += CloseClick;
		}

        public override void OnDestroy ()
        {
            // The background drawable is released first. The views and adapter are then disposed
            // and nulled, and the fragment disposes itself after base.OnDestroy, so this instance
            // must not be used afterwards.
            if (this.View != null)
            {
                this.View.Background = null;
            }

            momentarySampleAdapter.NullSafeDispose ();
            momentaryList.NullSafeDispose ();
            close.NullSafeDispose ();

            momentarySampleAdapter = null;
            momentaryList = null;
            close = null;

            base.OnDestroy ();

            Dispose ();
        }
    }
}
