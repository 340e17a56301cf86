/*
 * Gives the Xamarin.Forms DatePicker its own subclass, adding no behavior.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class BorderlessDatePicker : DatePicker
    {
        public BorderlessDatePicker()
        {

        }
    }
}
