/*
 * Internal class holding two constant version strings, one for Fody and one for Realm.
 */
namespace QuadeVio.Catalyst.Models_Fody
{
    internal class ProcessedByFody
    {
        internal const string FodyVersion = "6.1.1.0";
        internal const string Realm = "4.3.0.0";
    }
}
