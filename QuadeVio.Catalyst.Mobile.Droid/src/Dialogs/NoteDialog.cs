/*
 * Displays a single note in a borderless dialog titled "FA Note", with a close button that
 * dismisses it. NewInstance stores the note text in the fragment's Arguments bundle under
 * "note_key", and OnViewCreated reads it back after OnCreateView has found the labels. The close
 * handler is attached in OnResume and detached in OnPause, and OnDestroy disposes the views and
 * then the fragment itself.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using Object = Java.Lang.Object;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class NoteDialog : ChildFragmentDialog
    {
        Button closeButton;
        TextView messageLabel;
        TextView titleLabel;
        /// <summary>
        /// Read from Arguments on each access; an empty string is returned when the key is absent.
        /// </summary>
        string Note => Arguments.GetString ("note_key", "");

        public NoteDialog() { }

		public NoteDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public static NoteDialog NewInstance (string note, string sessionId = "")
        {
            var dialog = new NoteDialog {
                Arguments = new Bundle ()
            };

			// Kept in Arguments rather than a field so the text survives Android recreating the
			// fragment through the parameterless constructor.
			dialog.Arguments.PutString ("note_key", note);

            return dialog;
        }

        public override void OnViewCreated (View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);

            titleLabel.Text = "FA Note"; 
            messageLabel.Text = Note;
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.dialog_note, container, false);

			messageLabel = view.FindViewById<TextView> (Resource.Id.messageLabel);
			titleLabel = view.FindViewById<TextView> (Resource.Id.titleLabel);
			closeButton = view.FindViewById<Button> (Resource.Id.closeBtn);

            // The title bar is removed and the window background made transparent, so only the
            // inflated layout's own drawing is visible.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));

            return view;
        }

        void CloseClick (object sender, EventArgs e)
        {
			Dismiss ();
		}

		public override void OnPause ()
		{
			base.OnPause ();

            // Detached here to pair with the subscription in OnResume, so repeated pause and
            // resume cycles leave only one handler attached.
            if (closeButton != null)
            {
                closeButton.Click -= CloseClick;
            }
		}

		public override void OnResume ()
		{
			base.OnResume ();
			closeButton.Click += CloseClick;
		}

        public override void OnDestroy ()
        {
            closeButton.NullSafeDispose ();
            messageLabel.NullSafeDispose ();
            titleLabel.NullSafeDispose ();

            closeButton = null;
            messageLabel = null;
            titleLabel = null;

            base.OnDestroy ();

            // The fragment disposes itself after base.OnDestroy, so nothing should touch this
            // instance afterwards.
            Dispose ();
        }

    }
}
