/*
 * A frame whose four corners each take their own radius, and which carries an elevation; the platform
 * renderer draws both. Frame's own CornerRadius (one float) is hidden by the per-corner one.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class MultiCornerFrame : Frame
    {
        public static new readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(MultiCornerFrame), new CornerRadius(0));

        public static readonly BindableProperty ElevationProperty =
            BindableProperty.Create(nameof(Elevation), typeof(float), typeof(MultiCornerFrame), 0f);

        public new CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public float Elevation
        {
            get => (float)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }
    }
}
