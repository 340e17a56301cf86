using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ISiteRepository
    {
        void Save(Site site);

        void Delete(Site site);
    }
}
