/*
 * Lists the single, multiple and weighted measurement choices.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum MeasurementOptions
    {
        Single,

        Multiple,

        Weighted
    }
}
