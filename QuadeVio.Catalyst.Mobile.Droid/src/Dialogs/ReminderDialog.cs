/*
 * Pages through a list of timed reminders one at a time, showing each reminder's title and HTML
 * message with a "RemindR+ n of m" position line. The caller must pass the list through
 * SetReminderInformation before the view is created, because OnViewCreated renders the current
 * entry from it. The next button advances the index and hides itself on the last entry. The close
 * button only clears TeachingService's ReminderShowing flag, while the dismiss button also marks
 * every reminder as seen. OnDestroy clears that flag too, so it is reset however the dialog ends.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Services;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Java.Lang;
using Object = Java.Lang.Object;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class ReminderDialog : DialogFragment
    {
        bool isShowing;
        /// <summary>
        /// Zero-based position into RemindersToShow; it is shown to the user as this value plus
        /// one.
        /// </summary>
        int currentReminderIndex;
        int totalRemindersCount;
        Button closeButton;
        Button dismissButton;
        WebView message;
        Button nextItemButton;
        TextView positionLabel;
        Button previousItemButton;
        View reminderNotes;
        TextView titleLabel;

        public ReminderDialog() { }

		public ReminderDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }


        private List<ReminderItem> RemindersToShow { get; set; }

        /// <summary>
        /// True once the index reaches the last entry or beyond. For example, with 3 reminders it
        /// becomes true when the index reaches 2.
        /// </summary>
        bool IsDisplayingLastReminder => currentReminderIndex + 1 >= totalRemindersCount;

		/// <summary>
		/// The index is advanced before the check, so the button disappears as soon as the final
		/// reminder is displayed. With 3 reminders, the second click moves to index 2 and hides it.
		/// </summary>
		void NextClick (object sender, EventArgs args)
        {
			currentReminderIndex++;

			if (IsDisplayingLastReminder)
            {
                nextItemButton.Visibility = ViewStates.Gone;
            }

            ShowNextReminder ();
        }

		void CloseClick(object sender, EventArgs args)
        {
            // Closing does not mark reminders as seen, unlike the Dismiss(object, EventArgs)
            // handler below.
            TeachingService.Instance.ReminderShowing = false;
            Dismiss ();
        }

        /// <summary>
        /// Handler for the dismiss button. It marks every reminder in the list as seen, not only
        /// those paged to, then calls the parameterless base Dismiss.
        /// </summary>
        public void Dismiss(object sender, EventArgs e)
        {
            foreach (var reminderToShow in RemindersToShow)
            {
                reminderToShow.SetAsSeen ();
            }

            TeachingService.Instance.ReminderShowing = false;
            Dismiss ();
        }

        public static ReminderDialog NewInstance ()
        {
	        var dialog = new ReminderDialog ();

	        return dialog;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            positionLabel.Visibility = ViewStates.Visible;

            // Backgrounds are set before the validity check, so they apply even when the reminder
            // text cannot be shown.
            SetClipboardBackground ();
            SetNoteBackground ();

            // IsValid fails only when a view lookup in OnCreateView returned null, and rendering
            // is then skipped.
            if (!IsValid())
            {
                return;
            }
            
            ShowNextReminder ();
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = LayoutInflater.From (Activity).Inflate (Resource.Layout.dialog_reminder, null);

            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));

            closeButton = view.FindViewById<Button> (Resource.Id.closeBtn);
            dismissButton = view.FindViewById<Button> (Resource.Id.dismissBtn);
            nextItemButton = view.FindViewById<Button> (Resource.Id.nextItemBtn);
            message = view.FindViewById<WebView> (Resource.Id.messageLabel);
            positionLabel = view.FindViewById<TextView> (Resource.Id.positionLabel);
            reminderNotes = view.FindViewById<View> (Resource.Id.reminderNotes);
            titleLabel = view.FindViewById<TextView> (Resource.Id.titleLabel);

            dismissButton.TransformationMethod = null;
            nextItemButton.TransformationMethod = null;
            
            message.VerticalScrollBarEnabled = true;
            message.SetBackgroundColor(Color.Transparent);
            // Renders the web content at 90 percent of normal text size.
            message.Settings.TextZoom = 90;

            return view;
        }

        void SetClipboardBackground ()
        {
#pragma warning disable XA0001 // Find issues with Android PackageManager API
            var drawable = MainApplication.Instance.GetDrawable (Resource.Drawable.main_clipboard, 768, 748);
#pragma warning restore XA0001 // Find issues with Android PackageManager API

            View.Background = drawable;
        }

        void SetNoteBackground()
        {
#pragma warning disable XA0001 // Find issues with Android PackageManager API
            var drawable = MainApplication.Instance.GetDrawable(Resource.Drawable.ic_note_attachment, 500, 500);
#pragma warning restore XA0001 // Find issues with Android PackageManager API

            reminderNotes.Background = drawable;
        }

        public bool IsValid()
        {
            if (positionLabel == null || message == null || titleLabel == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets paging to the first entry. With an empty list the count is 0, and
        /// ShowNextReminder shows only the position text.
        /// </summary>
        public void SetReminderInformation (List<ReminderItem> remindersToShow)
        {
            totalRemindersCount = remindersToShow.Count;

            currentReminderIndex = 0;

            RemindersToShow = remindersToShow;
        }

        void ShowNextReminder ()
        {
            SetPositionText ();

			// Guards the index so that a count of 0, from an empty list or an unset one, never
			// reads from RemindersToShow.
			if (currentReminderIndex >= totalRemindersCount)
			{
				return;
			}

            var reminder = RemindersToShow [currentReminderIndex].TimedReminder;
			// The message is wrapped in a paragraph and loaded as HTML, so any markup it contains
			// is rendered rather than shown as text.
			var htmlmessage = "<p>" + reminder.Message + "</p>";
			message.LoadData (htmlmessage, "text/html", null); 
            titleLabel.Text = reminder.Title;
        }

        void SetPositionText ()
        {
            // For example, index 0 with 3 reminders shows "RemindR+ 1 of 3".
            positionLabel.Text = $"RemindR+ {currentReminderIndex + 1} of {totalRemindersCount}";
        }

        public override void OnPause ()
        {
            base.OnPause ();

            if (closeButton != null)
            {
                closeButton.Click -= CloseClick;
            }

            if (dismissButton != null)
            {
                dismissButton.Click -= Dismiss;
            }

            if (nextItemButton != null)
            {
                nextItemButton.Click -= NextClick;
            }
        }

        public override void OnResume ()
        {
            base.OnResume ();

            closeButton.Click += CloseClick;
            dismissButton.Click += Dismiss;
            nextItemButton.Click += NextClick;
        }

        public override void OnDestroy ()
        {
            if (this.View != null)
            {
                this.View.Background = null;
            }

            if (reminderNotes != null)
            {
                reminderNotes.Background = null;
            }
			// Cleared on destroy as well, so the flag is reset even if the dialog ends without
			// either button being pressed.
			TeachingService.Instance.ReminderShowing = false;

            positionLabel.NullSafeDispose ();
            nextItemButton.NullSafeDispose ();
            previousItemButton.NullSafeDispose ();
            dismissButton.NullSafeDispose ();
            titleLabel.NullSafeDispose ();
            message.NullSafeDispose ();
            closeButton.NullSafeDispose ();
			
            positionLabel = null;
            nextItemButton = null;
            closeButton = null;
            previousItemButton = null;
            dismissButton = null;
            titleLabel = null;
			message = null;

            base.OnDestroy ();

            // The fragment disposes itself last, so no member may be used after this.
            Dispose ();
        }
    }
}
