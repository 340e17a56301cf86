/*
 * Gives the Xamarin.Forms ViewCell its own subclass, adding no behavior.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class NoHighlightCell : ViewCell
    {
        public NoHighlightCell()
        {

        }
    }
}
