/*
 * Groups integer positions and widths used together for a phone layout animation, with no behavior
 * of its own.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public class PhoneAnimation
    {
        public int FrameY { get; set; }
        public int NavigationY { get; set; }
        public int NavigationX { get; set; }
        public int ExpandButtonX { get; set; }
        public int DisplayWidth { get; set; }
        public int SlidePosition { get; set; }
        public int LeftFrameX { get; set; }
    }
}
