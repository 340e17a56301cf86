/*
 * Lists the single, multiple and weighted measurement choices, followed by the frequency,
 * duration and blocks options as 3 to 5.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum MeasurementOptions
    {
        Single,

        Multiple,

        Weighted,

        Frequency = 3,

        Duration = 4,

        Blocks = 5
    }
}
