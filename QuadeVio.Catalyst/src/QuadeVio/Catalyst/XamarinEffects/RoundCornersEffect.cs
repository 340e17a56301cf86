/*
 * Lets a view opt into the platform rounded-corners effect through an attached CornerRadius value. A
 * positive radius adds one RoundCornersEffect to the view's Effects, zero removes it, and renderers
 * read the radius through GetCornerRadius.
 */
using System.Linq;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.XamarinEffects
{
    public class RoundCornersEffect : RoutingEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(int), typeof(RoundCornersEffect), 0, propertyChanged: OnCornerRadiusChanged);

        public RoundCornersEffect() : base("QuadeVio.Catalyst.XamarinEffects.RoundCornersEffect")
        {
        }

        public static int GetCornerRadius(BindableObject view) => (int)view.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject view, int value) => view.SetValue(CornerRadiusProperty, value);

        static void OnCornerRadiusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view)) return;
            var effect = view.Effects.OfType<RoundCornersEffect>().FirstOrDefault();
            if ((int)newValue > 0 && effect == null) view.Effects.Add(new RoundCornersEffect());
            if ((int)newValue == 0 && effect != null) view.Effects.Remove(effect);
        }
    }
}
