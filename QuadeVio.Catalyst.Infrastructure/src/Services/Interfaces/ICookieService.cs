/*
 * Contract with a single operation that clears stored cookies.
 */
namespace QuadeVio.Catalyst.Infrastructure.Services.Interfaces
{
   public interface ICookieService
   {
        void ClearCookies();
   }
}
