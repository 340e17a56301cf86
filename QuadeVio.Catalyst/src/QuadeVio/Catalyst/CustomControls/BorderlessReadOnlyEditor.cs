/*
 * A second Editor subclass, again adding no members or behavior.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class BorderlessReadOnlyEditor : Editor
    {
        public BorderlessReadOnlyEditor()
        {

        }

    }
}
