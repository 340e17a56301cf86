/*
 * Declares the base repository members: a dirty count, the stored registration and the shared
 * session.
 */
using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IRepository
    {
        int GetDirtyCount();

        Registration GetRegistration();

        ISession Session { get; }
    }
}
