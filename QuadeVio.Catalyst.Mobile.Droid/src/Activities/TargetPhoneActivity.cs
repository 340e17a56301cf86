/*
 * Builds the phone teaching screen from one inflated layout. It places its panels at offsets
 * scaled by screen density and loads a menu fragment, while the base class fills the target and
 * behavior areas. Two panels slide: the notebook moves between 290 density units off to the left
 * and its layout position via the toggle button, and the menu frame moves between 60 units above
 * and its layout position via ToggleMenu. The fields toggledRight and MenuOpen record which end
 * each panel is at; each animation reads one of them before it is flipped. The toggle's click
 * handler lives only between OnResume and OnPause, and OnDestroy disposes the views before the
 * base class tears down the rest.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Phone;
using Android.Animation;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    [Activity(Label = "TargetPhoneActivity", Theme = "@style/LegacyTheme", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class TargetPhoneActivity : TeachingActivity
    {
        /// <summary>
        /// Passed to TrackAction so menu actions are recorded under this screen's name; it hides
        /// the base class constant of the same name.
        /// </summary>
        const string PageNameAnalytics = "TargetPhoneActivity";
        /// <summary>
        /// True while the notebook sits at ToggleLeftX. OnCreate sets it to match the initial SetX,
        /// and ToggleClick flips it after starting each animation.
        /// </summary>
        bool toggledRight;
        View view, leftFrame, rightLayout, toggleLayout, noteBook;
        FrameLayout phoneMenu;
        Button leftToggleButton;
        /// <summary>
        /// Pixels per density unit, read once in OnCreate. Every position property multiplies by
        /// it, so it must be set before any of them is read.
        /// </summary>
        float density;
        /// <summary>
        /// Taken from the launching intent, which defaults to false when the extra is absent, and
        /// cleared once the alert is shown so a later resume does not repeat it.
        /// </summary>
        bool videoPermissionDenied;

        public TargetPhoneActivity()
        {

        }

        public TargetPhoneActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {

        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            videoPermissionDenied = Intent.GetBooleanExtra("VideoPermissionDenied", false);
            density = DeviceSingleton.Instance.DeviceInfo.Density;
            view = this.LayoutInflater.Inflate(Resource.Layout.TargetPhoneActivity, null);
            // Touches on the root view go to the base class OnTouch, which resets the inactivity
            // timeout.
            view.SetOnTouchListener(this);
            this.SetContentView(view);
            phoneMenu = view.FindViewById<FrameLayout>(Resource.Id.phoneMenu);
            noteBook = view.FindViewById<View>(Resource.Id.noteBook);
            leftToggleButton = view.FindViewById<Button>(Resource.Id.leftTogglebutton);
            leftFrame = view.FindViewById<View>(Resource.Id.leftFrame);
            rightLayout = view.FindViewById<View>(Resource.Id.rightLayout);
            toggleLayout = view.FindViewById<View>(Resource.Id.toggleLayout);

            noteBook.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.Binder_2x1, 1280, 800);

            // Positions are fixed offsets in density units, converted by the properties below. For
            // example, LeftX at density 2 is 10 pixels.
            leftFrame.SetX(LeftX);
            leftFrame.SetY(LeftY);
            rightLayout.SetY(RightY);
            rightLayout.SetX(RightX);
            toggleLayout.SetX(ToggleMenuX);
            // Matches the next line, which starts the notebook at ToggleLeftX.
            toggledRight = true;
            noteBook.SetX(ToggleLeftX);
            // Starts the menu hidden above; MenuOpen defaults to false, which agrees with this.
            phoneMenu.SetY(MenuY);

            // Replaces whatever the phoneMenu frame holds with the menu fragment.
            LoadFragment(PhoneMenuFragment.NewInstance(), true, Resource.Id.phoneMenu, false, "");

            // Base class helpers that fill leftFrame, momentumFrame and behaviorContainer; the
            // layout must contain those ids.
            ConfiugreTargets();
            ConfigureScrollMenu();
        }

        public int LeftY
        {
            get
            {
                // Cast truncates toward zero, so at density 1.5 this gives 52 rather than 52.5.
                return (int)(35f * density);
            }
        }

        public int LeftX
        {
            get
            {
                return (int)(5f * density);
            }
        }

        public int ToggleLeftX
        {
            get
            {
                // Truncation happens before negation: at density 1.5, 435 becomes -435.
                int translate = (int)(290f * density);
                return 0 - translate;
            }
        }

        public int ToggleMenuX
        {
            get
            {
                return (int)(300f * density);
            }
        }

        public int RightX
        {
            get
            {
                // At density 2, 693.32 truncates to 693.
                return (int)(346.66f * density);
            }
        }

        public int RightY
        {
            get
            {
                return (int)(35f * density);
            }
        }

        public int MenuY
        {
            get
            {
                // At density 2 this gives -120, so the menu starts 120 pixels above its layout
                // position.
                int translate = (int)(60f * density);
                return 0 - translate;
            }
        }

        public bool MenuOpen { get; set; }

        /// <summary>
        /// Picks the animation from the current MenuOpen, then flips it, so the flag must stay
        /// false exactly while the menu is at MenuY. Calling it during a running animation starts a
        /// new one from the fixed start value.
        /// </summary>
        public void ToggleMenu()
        {
            if (MenuOpen)
            {
                CloseMenu();

                analyticsService.TrackAction(PageNameAnalytics, "CloseMenu");
            }
            else
            {
                OpenMenu();

                analyticsService.TrackAction(PageNameAnalytics, "OpenMenu");
            }

            MenuOpen = !MenuOpen;
        }

        void CloseMenu()
        {
            // Slides from the open position up to MenuY, out of view.
            ObjectAnimator animation = ObjectAnimator.OfFloat(phoneMenu, "translationY", 0, MenuY);
            animation.SetDuration(300);
            animation.Start();
        }

        void OpenMenu()
        {
            ObjectAnimator animation = ObjectAnimator.OfFloat(phoneMenu, "translationY", MenuY, 0);
            animation.SetDuration(300);
            animation.Start();
        }

        /// <summary>
        /// When toggledRight is true, slides the notebook from ToggleLeftX to 0, otherwise back to
        /// ToggleLeftX, then flips the flag. Both animations take 300 ms.
        /// </summary>
        void ToggleClick(object sender, EventArgs e)
        {
            ObjectAnimator animation = null;

            if(toggledRight)
            {
                animation = ObjectAnimator.OfFloat(noteBook, "translationX", ToggleLeftX, 0);
            }
            else
            {
                animation = ObjectAnimator.OfFloat(noteBook, "translationX", 0, ToggleLeftX);
            }

            animation.SetDuration(300);
            animation.Start();
            toggledRight = !toggledRight;

            // Chosen after the flip, so the button image reflects the position the notebook is
            // moving to.
            int resource = toggledRight ? Resource.Drawable.InfoLeft : Resource.Drawable.InfoRight;
            leftToggleButton.SetBackgroundResource(resource);

        }

        protected override void OnResume()
        {
            base.OnResume();

            // Attached here and removed in OnPause, so each resume leaves exactly one handler.
            leftToggleButton.Click += ToggleClick;

            if (videoPermissionDenied)
            {
                ShowAlert("Permissions Not Given", "Please go to Settings and allow Permissions for Camera and Audio");
                videoPermissionDenied = false;
            }

        }

        /// <summary>
        /// The Ok button's empty handler just lets the dialog close.
        /// </summary>
        protected void ShowAlert(string title, string message)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this)
                .SetMessage(message)
            .SetTitle(title)    
            .SetPositiveButton("Ok", (send, arguments) =>
            {
            });
            alert.Create();
            alert.Show();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Guards against OnPause running after OnDestroy has nulled the field.
            if(leftToggleButton != null)
                leftToggleButton.Click -= ToggleClick;
        }


        protected override void OnDestroy()
        {
            // Views are disposed before base.OnDestroy, and the fields are nulled afterward, so
            // later lifecycle calls see null.
            view.NullSafeDispose();
            phoneMenu.NullSafeDispose();
            leftFrame.NullSafeDispose();
            rightLayout.NullSafeDispose();
            noteBook.NullSafeDispose();
            leftToggleButton.NullSafeDispose();

            rightLayout = null;
            leftFrame = null;
            leftToggleButton = null;
            noteBook = null;
            phoneMenu = null;
            view = null;

            // The base class detaches the timeout handler and releases the beep players.
            base.OnDestroy();
            Dispose();
        }
    }
}
