/*
 * Says whether a form is shown for viewing, editing or creating, numbered from 1.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum FormMode
    {
        Detail = 1,
        Edit = 2,
        Create = 3
    }
}
