/*
 * Contract for showing a text message as a toast, in a long or a short variant.
 */
namespace QuadeVio.Catalyst.Infrastructure.Services.Interfaces
{
   public interface IToastMessage
   {
        void LongToast(string message);

        void ShortToast(string message);
    }
}
