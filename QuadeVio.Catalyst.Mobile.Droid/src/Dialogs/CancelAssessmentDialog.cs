/*
 * Asks the user to confirm cancelling an assessment and requires a written reason before
 * confirming. OnCreateView inflates the layout, caches the buttons, note input and header, and
 * applies the dialog and note-border backgrounds. OnResume attaches the text-changed and click
 * handlers, and OnPause detaches them. Confirming with a non-empty note dismisses the dialog and
 * reports (true, note) through Callback; declining reports (false, empty string). Confirming with
 * an empty note marks the input and header red and keeps the dialog open.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    using System;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
    using QuadeVio.Catalyst.Extensions;
    using JavaObject = Java.Lang.Object;


    public class CancelAssessmentDialog : DialogFragment
    {
        private Button confirmationButton;
        private Button dismissButton;
        private TextView messageHeader;
        private EditText messageInput;
        private View noteContent;

        /// <summary>
        /// Receives (confirmed, reason). It is invoked without a null check, so it must be set
        /// before either button can be clicked.
        /// </summary>
        public Action<bool, string> Callback { get; set; }

        public CancelAssessmentDialog() { }

        public CancelAssessmentDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        { }

        public static CancelAssessmentDialog NewInstance()
        {
            var dialog = new CancelAssessmentDialog();
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Dialog_Fragment_ConfirmCancelAnswers, container, false);
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            this.dismissButton = view.FindViewById<Button>(Resource.Id.btn_dismissno);
            this.confirmationButton = view.FindViewById<Button>(Resource.Id.btn_confirmyes);

            // Clearing the transformation method stops Android's default all-caps rendering on
            // buttons, so the labels show as written.
            this.confirmationButton.TransformationMethod = null;
            this.dismissButton.TransformationMethod = null;

            this.messageInput = view.FindViewById<EditText>(Resource.Id.message_input);
            // Transparent, so the border drawable on noteContent shows around the input.
            this.messageInput.SetBackgroundColor(Color.Transparent);
            this.noteContent = view.FindViewById<View>(Resource.Id.note_content);
            this.messageHeader = view.FindViewById<TextView>(Resource.Id.tv_header);

            var bgD = MainApplication.Instance.GetDrawable(Resource.Drawable.bg_dialogbox_cancel, 540, 620);

            var borderD = MainApplication.Instance.GetDrawable(Resource.Drawable.border_darkgray_3dip, 500, 500);

            view.Background = bgD;
            this.noteContent.Background = borderD;

            return view;
        }

        /// <summary>
        /// Reports a declined cancel with an empty reason; unlike ConfirmClick, it does not call
        /// Dismiss here.
        /// </summary>
        private void DismissedClick(object sender, EventArgs args)
        {
            this.Callback(false, string.Empty);
        }

        private void ConfirmClick(object sender, EventArgs args)
        {
            // Only null or zero-length text is rejected; a note of just spaces, such as " ",
            // passes and is returned as is.
            if (string.IsNullOrEmpty(this.messageInput.Text))
            {
                this.messageInput.SetBackgroundResource(Resource.Drawable.border_red_3dip);
                this.messageHeader.SetTextColor(Color.Red);
                return;
            }

            // Dismisses before invoking Callback, so the callback runs while the dialog is already
            // closing.
            this.Dismiss();
            this.Callback(true, this.messageInput.Text);
        }

        /// <summary>
        /// Resets the header to black and the input border to blue on every edit, then sets both
        /// back to red if the text is now empty, so deleting the whole note shows the error again.
        /// </summary>
        private void MessageInputChanged(object sender, EventArgs e)
        {
            this.messageHeader.SetTextColor(Color.Black);
            this.messageInput.SetBackgroundResource(Resource.Drawable.border_blue_3dip);

            if (string.IsNullOrEmpty(this.messageInput.Text))
            {
                this.messageInput.SetBackgroundResource(Resource.Drawable.border_red_3dip);
                this.messageHeader.SetTextColor(Color.Red);
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            if (this.messageInput != null)
            {
                this.messageInput.TextChanged -= this.MessageInputChanged;
            }

            if (this.dismissButton != null)
            {
                this.dismissButton.Click -= this.DismissedClick;
            }

            if (this.confirmationButton != null)
            {
                this.confirmationButton.Click -= this.ConfirmClick;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribed here and removed in OnPause, so pause/resume cycles never add a second
            // handler.
            this.messageInput.TextChanged += this.MessageInputChanged;
            this.dismissButton.Click += this.DismissedClick;
            this.confirmationButton.Click += this.ConfirmClick;
        }

        public override void OnDestroy()
        {
            // Detaches the border drawable from noteContent before the view is disposed below.
            if (this.noteContent != null)
            {
                this.noteContent.Background = null;
            }

            this.confirmationButton.NullSafeDispose();
            this.dismissButton.NullSafeDispose();
            this.messageHeader.NullSafeDispose();
            this.messageInput.NullSafeDispose();
            this.noteContent.NullSafeDispose();
            this.noteContent = null;
            this.confirmationButton = null;
            this.dismissButton = null;
            this.messageHeader = null;
            this.messageInput = null;

            base.OnDestroy();
            this.Dispose();
        }
    }
}
