using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace QuadeVio.Catalyst.Mobile.Droid.Views
{
    /// <summary>The scroll view of a form; it stops scrolling while a signature is drawn in it.</summary>
    public class FormsScrollView : ScrollView
    {
        public FormsScrollView(Context context) : base(context) { }

        public FormsScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public FormsScrollView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public bool ScrollingEnabled { get; private set; } = true;

        public bool Signing { get; private set; }

        public void SetScrollingEnabled(bool enabled, bool signing)
        {
            ScrollingEnabled = enabled;
            Signing = signing;
        }
    }
}
