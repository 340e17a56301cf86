/*
 * Gives the Xamarin.Forms Editor its own subclass, adding no behavior.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class BorderlessEditor : Editor
    {
        public BorderlessEditor()
        {

        }

    }
}
