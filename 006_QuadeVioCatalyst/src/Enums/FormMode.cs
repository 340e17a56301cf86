/*
 * Says whether a form is shown for viewing, editing or creating, numbered from 1. New is another
 * name for Create; the long-hand and short-hand add modes follow as 4 and 5.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum FormMode
    {
        Detail = 1,
        Edit = 2,
        Create = 3,

        // CreateEditSoapNotePage sets New in the constructor that logs "Entering Create Mode".
        New = Create,

        AddLonghand = 4,
        AddShorthand = 5
    }
}
