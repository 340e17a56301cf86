/*
 * Lists navigation choices; None comes first, so it is the default value.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public enum NavigationOptions
    {
        None,
        NoteView,
        ListView,
        Recents,
        All,
        Favorites
    }
}
