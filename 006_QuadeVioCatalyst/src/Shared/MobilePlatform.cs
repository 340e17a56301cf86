/*
 * Numbers the mobile platforms from 1, unlike AppPlatform, which gives Android zero.
 */
namespace QuadeVio.Catalyst.Shared
{
    public enum MobilePlatform
    {
        iOS = 1,

        Android = 2,
    }
}
