/*
 * Names the mobile platforms, with Android as the zero value. iOS is an alias of IOS for callers
 * that spell it that way; Catalyst is the value the Android bootstrap passes.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum AppPlatform
    {
        Android,

        IOS,

        // Paths spells IOS as iOS.
        iOS = IOS,

        Catalyst = 2
    }
}
