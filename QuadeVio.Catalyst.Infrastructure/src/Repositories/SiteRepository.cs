/*
 * Reads, upserts and removes Site objects in the Realm database opened with the configuration
 * captured at construction. Each method catches and logs any exception through Serilog. As a
 * result, Get returns null both when the site is missing and when the lookup fails, and Save and
 * Delete fail silently.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    [ExcludeFromCodeCoverage]
    public class SiteRepository : ISiteRepository
    {
        private RealmConfiguration config;
        public SiteRepository()
        {
            this.config = CatalystDB.Instance.Config;
        }

        public Site Get(Guid siteId)
        {
            try
            {
                var realm = Realms.Realm.GetInstance(config);
                // The Guid becomes its 36-character lowercase hyphenated text form, so stored
                // primary keys must use that same format to be found.
                return realm.Find<Site>(siteId.ToString());
            }
            catch(Exception e)
            {
                Log.Error(e, "Error getting site");
            }

            return null;
        }

        public void Save(Site site)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Upsert by primary key: an existing site with the same key is replaced,
                        // otherwise a new one is added.
                        realm.Add(site, update: true);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error saving site");
            }
        }

        public void Delete(Site site)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(site);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error deleting site");
            }
        }
    }
}
