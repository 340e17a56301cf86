/*
 * Says how a SOAP note was reached: normal flow, exit or logout.
 */
namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum SoapNoteOrigin
    {
        Normal,

        Exit,

        Logout
    }
}
