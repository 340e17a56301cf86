/*
 * Says whether a momentary record is for a behavior or a target.
 */
namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum MomentaryKind
    {
        Behavior = 0,
        Target = 1
    }
}
