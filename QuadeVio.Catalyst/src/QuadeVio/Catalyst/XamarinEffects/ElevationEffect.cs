/*
 * Lets a view opt into a platform elevation effect through an attached Elevation value. A positive
 * value adds one ElevationEffect to the view's Effects, zero removes it, and renderers read the
 * value through GetElevation.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
namespace QuadeVio.Catalyst.XamarinEffects
{
public class ElevationEffect : RoutingEffect
    {
        public static readonly BindableProperty ElevationProperty =
            BindableProperty.CreateAttached("Elevation", typeof(int), typeof(ElevationEffect), 0,
                propertyChanged: OnElevationChanged);

        /// <summary>
        /// This id must match the group and name under which each platform exports its effect
        /// implementation.
        /// </summary>
        public ElevationEffect() : base("QuadeVio.Catalyst.XamarinEffects.ElevationEffect")
        {
        }

        public static int GetElevation(BindableObject view)
        {
            return (int)view.GetValue(ElevationProperty);
        }

        static void OnElevationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view)) return;
            var elevation = (int)newValue;
            var effect = view.Effects.OfType<ElevationEffect>().FirstOrDefault();
            // Negative values match neither branch, so the effect stays as it is.
            if (elevation > 0 && effect == null)
            {
                view.Effects.Add(new ElevationEffect());
            }
            if (elevation == 0 && effect != null)
            {
                view.Effects.Remove(effect);
            }
        }
    }
}
