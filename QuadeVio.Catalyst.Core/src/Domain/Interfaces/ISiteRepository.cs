/*
 * Declares saving and deleting one Realm site object.
 */
using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ISiteRepository
    {
        void Save(RealmDomain.Site site);

        void Delete(RealmDomain.Site site);
    }
}
