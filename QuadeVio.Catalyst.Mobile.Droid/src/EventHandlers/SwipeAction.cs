/*
 * Lists swipe outcomes; None is last, so default(SwipeAction) is LeftSwipe.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public enum SwipeAction
    {
        LeftSwipe,
        RightSwipe,
        None
    }
}
