/*
 * Base fragment that resolves the analytics service from the Autofac container and, as a touch
 * listener, calls ResetTimeout on each touch.
 */
using System;
using Android.Views;
using AndroidX.Fragment.App;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class BaseFragment : Fragment, View.IOnTouchListener
    {
        public IAnalyticsService analyticsService;
        const string PageNameAnalytics = @"BaseFragment";
        public BaseFragment()
        {
            var container = DependencySingleton.Instance.Container;

            analyticsService = container.Resolve<IAnalyticsService>();
        }

        /// <summary>
        /// This runtime-wrapping constructor skips the container lookup, leaving analyticsService
        /// null.
        /// </summary>
        public BaseFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Returning true consumes the touch event.
            MainApplication.Instance.ResetTimeout();
            return true;
        }
    }
}
