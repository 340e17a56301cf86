/*
 * Empty model with only a parameterless constructor and no data.
 */
namespace QuadeVio.Catalyst.Models.Behaviors
{
    public class RecordPartialIntervalModel
    {
        public RecordPartialIntervalModel()
        {
        }
    }
}
