/*
 * Names the platform safe-area padding effect by its id and carries no settings of its own.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.XamarinEffects
{
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("QuadeVio.Catalyst.XamarinEffects.SafeAreaPaddingEffect")
        {

        }
    }
}
