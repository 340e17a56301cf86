/*
 * UI hooks for registration: dismissing the modal and showing an error with a title and a message.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public interface IRegistrationStrategy
    {
        void DismissModal();
        void ShowErrorMessage(string title, string message);
    }
}
