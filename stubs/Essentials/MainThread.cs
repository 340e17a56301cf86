// Stand-in for Xamarin.Essentials' MainThread: there is one UI thread here, the caller's, so the action runs at once.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => action();
    }
}
