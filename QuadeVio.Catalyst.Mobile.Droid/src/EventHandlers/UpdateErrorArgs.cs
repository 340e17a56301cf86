/*
 * Carries an error message string, read-only after construction.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class UpdateErrorArgs
    {
        public UpdateErrorArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }
    }
}
