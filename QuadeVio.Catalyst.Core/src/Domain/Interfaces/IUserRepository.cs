/*
 * Declares reading a single Realm user by its id.
 */
using QuadeVio.Catalyst.RealmDomain;
using System;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IUserRepository
    {
        User Get(Guid id);
    }
}
