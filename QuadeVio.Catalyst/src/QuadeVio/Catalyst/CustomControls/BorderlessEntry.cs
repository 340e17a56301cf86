/*
 * Gives the Xamarin.Forms Entry its own subclass, adding no behavior.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {

        }
    }
}
