/*
 * Names the two mobile platforms, with Android as the zero value.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum AppPlatform
    {
        Android,

        IOS
    }
}
