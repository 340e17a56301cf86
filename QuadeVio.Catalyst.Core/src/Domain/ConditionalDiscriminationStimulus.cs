/*
 * Pairs a target with a flag marking it as the sample in a conditional discrimination trial.
 */
using SQLite;
namespace QuadeVio.Catalyst.Domain
{
    public class ConditionalDiscriminationStimulus
    {
        public Target StimulusItem { get; set; }
        public bool IsSample { get; set; }

        public ConditionalDiscriminationStimulus(Target target, bool isSample)
        {
            this.StimulusItem = target;
            this.IsSample = isSample;
        }

        public override string ToString()
        {
            // Prints the target name and the flag, such as "Name: True". It shows "(null)" when no
            // target is set.
            return (this.StimulusItem == null ? "(null)" : this.StimulusItem.Name) + ": " + this.IsSample.ToString();
        }
    }
}
