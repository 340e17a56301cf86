/*
 * Carries the index and text of a selected segment, both fixed at construction.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class SegmentSelectedArgs
    {
        public int SelectedIndex { get; private set; }

        public string SelectedValue { get; private set; }

        public SegmentSelectedArgs(int index, string value)
        {
            SelectedIndex = index;
            SelectedValue = value;
        }
    }
}
