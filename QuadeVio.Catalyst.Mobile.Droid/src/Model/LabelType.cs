/*
 * Enumerates label styles: header, default, link text and label text.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public enum LabelType
    {
        Header,
        Default,
        LinkText,
        LabelText
    }
}
