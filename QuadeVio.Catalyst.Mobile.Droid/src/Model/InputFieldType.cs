/*
 * Numeric is listed first, so it, not Default, is default(InputFieldType).
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public enum InputFieldType
    {
        Numeric,
        Default
    }
}
