/*
 * Screen size classes; Phone is set to 3, so value 2 has no name.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public enum ScreenSizes
    {
        TabletSmall,
        TabletLarge,
        Phone = 3
    }
}
