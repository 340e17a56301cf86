/*
 * Says whether a form is shown for viewing, editing or creating, numbered from 1. New and the
 * long-hand and short-hand add modes are other names for Create.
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

        // a new SOAP note is made in Create: LocationMapViewModel captures its location and
        // SoapNoteControlsViewModel marks its required fields in these modes.
        AddLonghand = Create,
        AddShorthand = Create
    }
}
