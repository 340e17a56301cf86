/*
 * Names the platform underlined-text effect by its id, with no settings of its own.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.XamarinEffects
{
    public class UnderlineEffect : RoutingEffect
    {
        public UnderlineEffect() : base("QuadeVio.Catalyst.XamarinEffects.UnderlineEffect")
        {
        }
    }
}
