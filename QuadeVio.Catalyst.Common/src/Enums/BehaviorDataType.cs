/*
 * Names a behavior's stored DataType. Momentary is 2, the value TeachingService compares for
 * momentary behaviors and BehaviorType.Momentary's value.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum BehaviorDataType
    {
        Momentary = 2
    }
}
