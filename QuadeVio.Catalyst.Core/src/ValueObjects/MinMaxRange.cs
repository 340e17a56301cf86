/*
 * MinMaxRange checks once, in the constructor, that Value lies between Minimum and Maximum
 * inclusive.
 */
namespace QuadeVio.Catalyst.ValueObjects
{
    public class MinMaxRange
    {
        public MinMaxRange(double minimum, double maximum, double value)
        {
            Minimum = minimum;
            Maximum = maximum;
            Value = value;

            Validate();
        }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double Value { get; private set; }
        public bool IsValid { get; private set; }

        private void Validate()
        {
            // Maximum must be strictly greater than Minimum, so (5, 5, 5) is invalid even though 5
            // lies in the range, while (0, 10, 10) is valid.
            IsValid = Value >= Minimum && Value <= Maximum && Maximum > Minimum;
        }
    }
}
