/*
 * Android renderer that gives a frame separate radii for each corner and a fixed elevation. The
 * radii and elevation are applied when an element attaches. They are reapplied when the
 * CornerRadius or Elevation properties change, always after the base renderer's own handling, so
 * these values take precedence.
 */
using System.ComponentModel;
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.Mobile.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using FrameRenderer = Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer;

namespace QuadeVio.Catalyst.Mobile.Droid.Renderers
{
    public class MultiCornerFrameRenderer : FrameRenderer
    {
        public MultiCornerFrameRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && Control != null)
            {
                UpdateCornerRadius();
                UpdateElevation();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "CornerRadius")
            {
                UpdateCornerRadius();
            }
            if (e.PropertyName == "Elevation")
            {
                UpdateElevation();
            }
        }

        private void UpdateElevation()
        {
            var frame = (MultiCornerFrame)Element;
            // An empty StateListAnimator stops state changes from animating the elevation away
            // from the value set below.
            Control.StateListAnimator = new StateListAnimator();
            // Elevation is set on both the renderer view and the native control, so the shadow
            // shows whichever one draws it.
            ViewCompat.SetElevation(this, frame.Elevation);
            ViewCompat.SetElevation(Control, frame.Elevation);
        }

        private void UpdateCornerRadius()
        {
            // Only applies when the native background is a GradientDrawable; any other background
            // keeps its own corners.
            if (Control.Background is GradientDrawable gradientDrawable)
            {
                var cornerRadius = (Element as MultiCornerFrame)?.CornerRadius;
                if (cornerRadius == null) return;

                // Each corner value is converted from device-independent units to pixels for the
                // current screen density.
                var topLeft = Context.ToPixels(cornerRadius.Value.TopLeft);
                var topRight = Context.ToPixels(cornerRadius.Value.TopRight);
                var bottomLeft = Context.ToPixels(cornerRadius.Value.BottomLeft);
                var bottomRight = Context.ToPixels(cornerRadius.Value.BottomRight);
                // SetCornerRadii expects eight values: an x and y radius per corner, in the order
                // top-left, top-right, bottom-right, bottom-left. Each corner's value is therefore
                // repeated to make it circular.
                var corners = new float[] { topLeft, topLeft, topRight, topRight, bottomRight, bottomRight, bottomLeft, bottomLeft };
                gradientDrawable.SetCornerRadii(corners);
            }
        }
    }
}
