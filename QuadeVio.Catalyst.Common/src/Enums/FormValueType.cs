/*
 * Names the kind of value a form field holds, numbered 1 to 8.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum FormValueType
    {
        Numeric = 1,

        Text = 2,

        TextEmail = 3,

        Date = 4,

        Time = 5,

        Image = 6,

        LocationCoordinate = 7,

        None = 8
    }
}
