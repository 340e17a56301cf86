/*
 * Declares an empty class with no fields, properties or methods.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class SoapNoteSummaryViewModel
    {
    }
}
