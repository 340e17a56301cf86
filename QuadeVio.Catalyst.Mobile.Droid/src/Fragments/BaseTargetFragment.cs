/*
 * Base fragment whose root view slides up into place and whose horizontal flings ask the shared
 * TeachingService to skip the whole program or the current target. A subclass calls Initialize
 * with its view, which registers this fragment as the touch listener and creates the gesture
 * detector. OnTouch then notes whether a second finger went down and passes each event to the
 * detector, and OnFling uses that note to choose which skip to request.
 */
using System;
using Android.Views;
using Android.Views.Animations;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;
using AView = Android.Views.View;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public abstract class BaseTargetFragment : ChildComposedFragment,
        GestureDetector.IOnGestureListener
    {
        public BaseTargetFragment()
        {
        }

        public BaseTargetFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected Target target;
        protected GestureDetector gestureDetector;
        /// <summary>
        /// Set by OnTouch when a second pointer goes down and kept until a two-finger fling clears
        /// it, so one multi-finger touch marks the rest of the gesture.
        /// </summary>
        public bool TwoFingersDetected { get; set; }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.target = TeachingService.Instance.CurrentTarget;
        }

        protected void Initialize(View view)
        {
            
            view.SetOnTouchListener(this);
            gestureDetector = new GestureDetector(this.Activity, this);
            // The view starts twice the screen height below its place, so it begins off screen;
            // over 400 ms it slides to its laid-out position, and FillAfter keeps it there.
            var height = DeviceSingleton.Instance.DeviceInfo.HeightPixels * 2;
            var anim = new TranslateAnimation(
                0,
                0,
                height,
                0)
            {
                Duration = 400,
                FillAfter = true
            };

            view.StartAnimation(anim);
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

        public override bool OnTouch(AView v, MotionEvent e)
        {
            base.OnTouch(v, e);
            if (!TwoFingersDetected)
            {
                TwoFingersDetected = (e.Action & MotionEventActions.Mask) == MotionEventActions.Pointer1Down; // a second finger down, whichever pointer
            }

            gestureDetector.OnTouchEvent(e);
            return true;
        }

        public bool OnDown(MotionEvent e)
        {
            return false;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Only a fling with horizontal velocity above 700 pixels per second, which is
            // rightward, gets past here; for example, 650 and -900 both return.
            if (velocityX <= 700 || velocityX <= -700)
                return false;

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

        public override void OnDestroy()
        {
            base.OnDestroy();
            Dispose();
        }
    }
}
