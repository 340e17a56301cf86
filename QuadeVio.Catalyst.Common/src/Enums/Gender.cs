/*
 * Lists gender values, with Unknown as zero so that a default value means unknown.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum Gender
    {

        Male =1,

        Female = 2,

        Unknown =0
    }
}
