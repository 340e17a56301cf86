/*
 * Shows a dialog with a title and a message, leaving how it is shown to the implementation.
 */
namespace QuadeVio.Catalyst.Extensions
{
    public interface IDialog
    {
        void ShowDialog(string title, string message);
    }
}
