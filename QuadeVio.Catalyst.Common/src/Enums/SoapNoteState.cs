/*
 * Marks a SOAP note as draft or published, numbered from 1.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum SoapNoteState
    {
        Draft = 1,

        Published = 2
    }
}
