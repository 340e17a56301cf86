/*
 * Stores soap note templates both in a Realm database, opened with the configuration captured at
 * construction, and in a SQLite table reached through AppSingleton.Repository. Realm methods work
 * on RealmDomain.SoapNoteTemplates and SQL methods on Domain.SoapNoteTemplates. Each store has its
 * own organization lookup, and both return the first non-deleted template of an organization.
 * Save, RealmCount, both Delete overloads and GetById log and swallow exceptions. Create, Update,
 * GetAll and the organization lookups let them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Serilog;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    [ExcludeFromCodeCoverage]
    public class SoapNoteTemplateRepository : ISoapNoteTemplateRepository
    {
        private RealmConfiguration config;
        public SoapNoteTemplateRepository()
        {
            this.config = CatalystDB.Instance.Config;
        }

        public void Save(RealmDomain.SoapNoteTemplates soapNoteTemplate)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Upsert by primary key: replaces a template with the same key or adds a
                        // new one.
                        realm.Add(soapNoteTemplate, update: true);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error saving SoapNoteTemplates");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    // Counts every Realm template, deleted and archived ones included; a failure
                    // also returns 0.
                    return realm.All<RealmDomain.SoapNoteTemplates>().Count();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "SoapNoteTemplates log count failed");
            }

            return 0;
        }

        public void Delete(RealmDomain.SoapNoteTemplates soapNoteTemplate)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(soapNoteTemplate);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error removing SoapNoteTemplate");
            }
        }

        public void Delete(Guid soapNoteTemplateId)
        {
            try
            {
                // Removes only the SQLite row; the Realm copy is removed by
                // Delete(RealmDomain.SoapNoteTemplates).
                var q = "DELETE FROM " + "SoapNoteTemplates" + " WHERE " + "SoapNoteTemplateId = ?";
                AppSingleton.Repository.BatchQuery(q, soapNoteTemplateId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error removing SQLite SoapNoteTemplate");
            }
        }

        public RealmDomain.SoapNoteTemplates GetById(string id)
        {
            try
            {
                var realm = Realms.Realm.GetInstance(config);
                // Find looks up the string primary key; null means either no such template or a
                // logged exception.
                return realm.Find<RealmDomain.SoapNoteTemplates>(id);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error retrieving  SoapNoteTemplate");
            }

            return null;
        }

        public List<RealmDomain.SoapNoteTemplates> GetAll()
        {
            var realm = Realms.Realm.GetInstance(config);
            // Materializes every template, deleted and archived ones included, with no try/catch.
            return realm.All<RealmDomain.SoapNoteTemplates>().ToList();
        }

        public List<RealmDomain.SoapNoteTemplates> GetByOrganizationId(Guid organizationId)
        {
            // Loads every template into memory first and then filters with LINQ to Objects, so
            // cost grows with the whole table. The organization id is compared as an ordinal
            // string against Guid.ToString(), the lowercase hyphenated form, so a key stored in
            // another case or format will not match. Deleted templates are dropped; archived ones
            // are kept.
            return Realms.Realm.GetInstance(this.config).All<RealmDomain.SoapNoteTemplates>().ToList().Where(x => x.OrganizationId == organizationId.ToString() && !x.IsDeleted).ToList();
        }

        public void Create(Domain.SoapNoteTemplates template)
        {
            // Inserts six columns with six positional parameters; the argument order below must
            // match the column list.
            string query = "INSERT INTO " + "SoapNoteTemplates" +
                      "(" +
                      "SoapNoteTemplateId, " +
                      "OrganizationId, " +
                      "FormId, " +
                      "Name, " +
                      "IsDeleted, " +
                      "IsArchived)" +
                      "VALUES" + "(?, ?, ?, ?, ?, ?)";

            AppSingleton.Repository.BatchQuery(query, template.SoapNoteTemplateId, template.OrganizationId, template.FormId, template.Name, template.IsDeleted, template.IsArchived);
        }

        public void Update(Domain.SoapNoteTemplates template)
        {
            // Only Name and IsArchived change; IsDeleted, OrganizationId and FormId keep their
            // inserted values.
            string query = $"UPDATE SoapNoteTemplates set "
                + "Name = ?, "
                + "IsArchived = ?  "
                + "WHERE SoapNoteTemplateId = ?";

            AppSingleton.Repository.BatchQuery(query, template.Name, template.IsArchived, template.SoapNoteTemplateId);
        }

        public RealmDomain.SoapNoteTemplates GetRealmOrganizationTemplate(Guid orgainizationId)
        {
            // Returns the first non-deleted template for the organization, in whatever order the
            // realm yields them, or null when there is none.
            var orgTemplate = GetByOrganizationId(orgainizationId);
            return orgTemplate.FirstOrDefault();
        }

        public Domain.SoapNoteTemplates GetSQLOrganizationTemplate(Guid organizationId)
        {
            // Applies the same rule as GetRealmOrganizationTemplate on the SQLite side: IsDeleted
            // = 0 drops deleted rows, and FirstOrDefault returns null when no row is found.
            string query = "select * from SoapNoteTemplates WHERE OrganizationId=? and IsDeleted = 0";
            return AppSingleton.Repository.Session.Query<Domain.SoapNoteTemplates>(query, false, organizationId).FirstOrDefault();
        }
    }
}
