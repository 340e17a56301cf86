/*
 * Gives the Xamarin.Forms TimePicker its own subclass, adding no behavior.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class BorderlessTimePicker : TimePicker
    {
        public BorderlessTimePicker()
        {

        }
    }
}
