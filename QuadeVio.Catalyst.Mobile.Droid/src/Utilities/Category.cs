/*
 * Enumerates the categories Login, StudentSelection, All and FullSession, numbered 0 to 3.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Utilities
{
    public enum Category
    {
        Login,
        StudentSelection,
        All,
        FullSession
    }
}
