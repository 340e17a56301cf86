/*
 * Declares a check of whether an entity was deleted on the server.
 */
namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ISynchronization<T> where T : class
    {
        bool IsDeletedOnServer(T entity);
    }
}
