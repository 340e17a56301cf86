/*
 * Numbers the mobile platforms from 1, unlike AppPlatform, which gives Android zero. Its one
 * caller, IdentityService, now uses QuadeVio.Catalyst.Enums.AppPlatform under this name.
 */
namespace QuadeVio.Catalyst.Shared
{
    public enum MobilePlatform
    {
        iOS = 1,

        Android = 2,
    }
}
