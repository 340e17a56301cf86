/*
 * NumberValidation records, once in the constructor, whether the given string parses as a double.
 */
namespace QuadeVio.Catalyst.ValueObjects
{
    public class NumberValidation
    {
        public NumberValidation(string number)
        {
            Number = number;
            IsValid = true;

            ValidateNumber();
        }

        public string Number { get; private set; }
        public bool IsValid { get; private set; }

        private void ValidateNumber()
        {
            double doubleValue;

            // TryParse uses the current culture and returns false for null or empty input; the
            // parsed value itself is discarded.
            IsValid = double.TryParse(Number, out doubleValue);
        }
    }
}
