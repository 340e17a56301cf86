/*
 * Abstract generic base for the SQLite domain entities; isTransient starts true.
 */
using CoreInterfaces = QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Domain
{
    public abstract class Entity<TEntity> : IEntity where TEntity : class
    {
        protected bool shouldDelete;
        protected bool isTransient = true;
        protected CoreInterfaces.ISession session;

        protected Entity()
        {
        }
    }
}
