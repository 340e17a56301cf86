using System;
using Android.Content;
using Android.Util;
using Xamarin.Controls;

namespace QuadeVio.Catalyst.Mobile.Droid.Views
{
    /// <summary>The signature pad of a form; it tells the form when a stroke is drawn (so the form stops scrolling).</summary>
    public class FormsSignaturePad : SignaturePadView
    {
        Action strokeStarted;

        public FormsSignaturePad(Context context) : base(context)
        {
            StrokeCompleted += (sender, e) => strokeStarted?.Invoke();
        }

        public FormsSignaturePad(Context context, IAttributeSet attrs) : this(context) { }

        public void SetCallBack(Action callBack)
        {
            strokeStarted = callBack;
        }
    }
}
