/*
 * Classifies an int status code: IsMomentum is true for exactly 5, 6 and 8 and false for every
 * other value.
 */
namespace QuadeVio.Catalyst.Enums
{
    public static class TargetStatusHelper
    {
        public static bool IsMomentum(this int targetStatus)
        {
            return targetStatus == 5 || targetStatus == 6 || targetStatus == 8;
        }
    }
}
