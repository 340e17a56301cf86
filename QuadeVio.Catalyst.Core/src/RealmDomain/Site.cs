/*
 * Persists a site's id, kept as a Guid string primary key, and its name as a Realm object.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(AllMembers = true)]
    public class Site : RealmObject
    {
        public Site(Guid siteId,
            string name)
        {
            SiteId = siteId.ToString();
            Name = name;
        }

        [Preserve]
        public Site()
        {
        }

        [PrimaryKey, Preserve]
        public string SiteId { get; set; }

        [Preserve]
        public string Name { get; set; }
    }
}
