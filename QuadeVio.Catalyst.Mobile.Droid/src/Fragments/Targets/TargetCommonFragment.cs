/*
 * Shows the header for the current target and handles the session controls around it: the SD text,
 * the name with a status caption, the program name and the HTML notes. OnCreateView binds the
 * views and slides the layout in from above. OnViewCreated fills the views from
 * TeachingService.Instance.CurrentTarget and creates the gesture detector. Tapping the name or SD
 * opens a dialog with the full untruncated text, back closes the session, and undo opens the undo
 * dialog. A fling skips the target, or the whole program when a second finger was detected; click
 * handlers are attached in OnResume and removed in OnPause.
 */
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using System;
using System.Text;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using System.Diagnostics;
using Java.Lang;
using Android.Views.InputMethods;
using AlertDialog = Android.App.AlertDialog;
using Android.Content;
using Android.Webkit;
using Android.Gestures;
using Android.App;
using QuadeVio.Catalyst.Extensions;
using Xamarin.Forms.Internals;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetCommonFragment : ChildComposedFragment, GestureDetector.IOnGestureListener
    {
        private HorizontalScrollView scrollLabel;
        private TextView sdLabel;
        private TextView targetLabel;
        private TextView targetValue;
        private TextView programLabel;
        private WebView targetNote;
        private TextView addNote;
        private Domain.Target target;
        private TextView undoButton;
        private Button backButton;
        private View notesView;
        /// <summary>
        /// Title and message for the name dialog: the title follows the target status, and the
        /// message holds the full trimmed name.
        /// </summary>
        private string title;
        private string message;
        private GestureDetector gestureDetector;
        /// <summary>
        /// Full trimmed SD text, empty when the target has none; the label shows it truncated and
        /// the dialog shows it in full.
        /// </summary>
        private string sdValue;

        public TargetCommonFragment()
        {

        }

        public TargetCommonFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
        {

        }

        public static TargetCommonFragment NewInstance()
        {
            var frag = new TargetCommonFragment();

            return frag;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            target = TeachingService.Instance.CurrentTarget;

            // With no current target the views stay unfilled and gestureDetector stays null, which
            // is why OnTouch calls it with a null-conditional.
            if (target == null) return;

            sdValue = target.SD == null ? "" : target.SD.Trim();

            sdLabel.Text = LabelValue(sdValue, 20);

            message = target.Name.Trim();

            // Acquisition targets are captioned Target, Baseline targets Baseline, and any other
            // status Momentum. In every case the value shown is the name truncated to 20
            // characters.
            if (target.Status == (int)Enums.TargetStatus.Acquisition)
            {
                targetValue.Text = LabelValue(message, 20);
                targetLabel.Text = "Target:";
                title = "Target";
            }
            else if (target.Status == (int)Enums.TargetStatus.Baseline)
            {
                targetValue.Text = LabelValue(message, 20);
                targetLabel.Text = "Baseline:";
                title = "Baseline";
            }
            else
            {
                targetLabel.Text = "Momentum:";
                targetValue.Text = LabelValue(message, 20);
                title = "Momentum";
            }

            programLabel.Text = target.ProgramName.Trim();

            targetNote.VerticalScrollBarEnabled = true;
            targetNote.SetBackgroundColor(Android.Graphics.Color.Transparent);

            // Non-empty HTML is base64-encoded before loading because WebView.LoadData treats
            // unencoded data as URL-escaped, so characters such as '#' or '%' in the notes could
            // cut off or garble the page.
            if (!string.IsNullOrEmpty(target.HTMLNotes))
            {
                string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(target.HTMLNotes));
                targetNote.LoadData(base64, "text/html", "base64");
            }
            else
            {
               // Empty or null notes are passed as they are, with no encoding.
               targetNote.LoadData(target.HTMLNotes, "text/html", null);
            }

            // Notes render at 90 percent text zoom.
            targetNote.Settings.TextZoom = 90;

            // This fragment is the listener, so the OnFling below decides what a swipe does.
            gestureDetector = new GestureDetector(Activity, this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.target_common_view, container, false);

            sdLabel = view.FindViewById<TextView>(Resource.Id.sDLabelValue);
            targetNote = view.FindViewById<WebView>(Resource.Id.targetNotesValue);
            targetValue = view.FindViewById<TextView>(Resource.Id.targetValue);
            targetLabel = view.FindViewById<TextView>(Resource.Id.targetLabel);
            programLabel = view.FindViewById<TextView>(Resource.Id.programValue);
            undoButton = view.FindViewById<Button>(Resource.Id.undoButton);
            notesView = view.FindViewById<View>(Resource.Id.notesView);
            backButton = view.FindViewById<Button>(Resource.Id.backButton);
            if (backButton != null)
            {
                backButton.TransformationMethod = null;
            }

            notesView.Background = TargetCommonFactory.Get();

            // The view starts one screen height above its place and slides down over 500 ms;
            // FillAfter holds it at the end position once the animation finishes.
            float topPosition = 0 - DeviceSingleton.Instance.DeviceInfo.HeightPixels;
            var animation = new TranslateAnimation(0, 0, topPosition, 0);
            animation.Duration = 500;
            animation.FillAfter = true;
            view.StartAnimation(animation);

            return view;
        }

        /// <summary>
        /// Truncates to maxcount characters and appends "...". With 20, "Matching identical
        /// objects" (26 characters) becomes "Matching identical o...", while a value of 20
        /// characters or fewer comes back unchanged.
        /// </summary>
        private string LabelValue(string value, int maxcount)
        {
            var result = value;

            if (value.Length > maxcount)
            {
                result = value.Substring(0, maxcount);
                result += "...";

                return result;
            }

            return value;
        }

        private void BackClick(object sender, EventArgs e)
        {
            TeachingService.Instance.CloseSession();
        }

        /// <summary>
        /// Loads the undo dialog through the hosting activity cast to TeachingActivity, so this
        /// fragment must be attached to that activity type.
        /// </summary>
        private void UndoClick(object sender, EventArgs e)
        {
            var undoDialog = UndoDialog.NewInstance();
            ((TeachingActivity)Activity).LoadFragment(undoDialog, false, 0, true, "undo");
        }

        /// <summary>
        /// Latched true when a second pointer goes down, and cleared only by OnFling after a
        /// program skip.
        /// </summary>
        public bool TwoFingersDetected { get; set; }

        public bool OnDown(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// A two-finger fling skips the program and resets the flag; a one-finger fling skips only
        /// the target.
        /// </summary>
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            if (TwoFingersDetected)
            {
                TeachingService.Instance.SkipProgram();
                TwoFingersDetected = false;
            }
            else
            {
                TeachingService.Instance.SkipTarget();
            }

            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// The second-pointer check runs before the event reaches the gesture detector, so a fling
        /// in the same gesture already sees the flag. Once set, the flag is not re-evaluated until
        /// a fling clears it. Returning true reports every touch as consumed.
        /// </summary>
        public override bool OnTouch(View v, MotionEvent e)
        {
            base.OnTouch(v, e);

            if (!TwoFingersDetected)
            {
                TwoFingersDetected = e.Action == MotionEventActions.Pointer2Down;
            }

            gestureDetector?.OnTouchEvent(e);

            return true;
        }

        private void LabelClick(object sender, EventArgs e)
        {
            TextView label = sender as TextView;

            string dialogMessage = message;
            string dialogTitle = title;

            // The SD label opens the full SD text under the title SD; the target value opens the
            // full name under the status title.
            if (label.Id == Resource.Id.sDLabelValue)
            {
                dialogMessage = sdValue;
                dialogTitle = "SD";
            }

            // The Ok handler does nothing; the dialog closes through the button's default
            // dismissal.
            var builder = new AlertDialog.Builder(Activity).SetMessage(dialogMessage).SetTitle(dialogTitle).SetPositiveButton("Ok", (object send, DialogClickEventArgs args) => { return; });
            builder.Create();
            builder.Show();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Back may be absent from the layout, so it is null-checked; the other three views are
            // used without a check.
            if (this.backButton != null)
            {
                this.backButton.Click += BackClick;
            }

            this.undoButton.Click += UndoClick;
            this.targetValue.Click += LabelClick;
            this.sdLabel.Click += LabelClick;
        }

        /// <summary>
        /// Each handler added in OnResume is removed here, so resuming again does not attach it
        /// twice.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            if (this.backButton != null)
            {
                this.backButton.Click -= BackClick;
            }

            if (this.undoButton != null)
            {
                this.undoButton.Click -= UndoClick;
            }

            if (this.targetValue != null)
            {
                this.targetValue.Click -= LabelClick;
            }

            if (this.sdLabel != null)
            {
                this.sdLabel.Click -= LabelClick;
            }
        }

        public override void OnDestroy()
        {
            if (notesView != null)
            {
                // The notes background is detached first, then every view is disposed and its
                // reference cleared before the base teardown.
                notesView.Background = null;
            }

            scrollLabel.NullSafeDispose();
            sdLabel.NullSafeDispose();
            targetLabel.NullSafeDispose();
            targetValue.NullSafeDispose();
            programLabel.NullSafeDispose();
            targetNote.NullSafeDispose();
            addNote.NullSafeDispose();
            undoButton.NullSafeDispose();
            backButton.NullSafeDispose();
            notesView.NullSafeDispose();

            scrollLabel = null;
            sdLabel = null;
            targetLabel = null;
            targetValue = null;
            programLabel = null;
            targetNote = null;
            addNote = null;
            undoButton = null;
            backButton = null;
            notesView = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
