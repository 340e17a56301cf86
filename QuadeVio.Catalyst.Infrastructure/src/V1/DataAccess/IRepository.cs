/*
 * Contract for a repository that exposes a session and a count of dirty items; the using alias
 * pins ISession to the domain interface.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using ISession = QuadeVio.Catalyst.Domain.Interfaces.ISession;

namespace QuadeVio.Catalyst.Infrastructure.V1.DataAccess
{
    public interface IRepository
    {
        ISession Session { get; }
        int GetDirtyCount();
    }
}
