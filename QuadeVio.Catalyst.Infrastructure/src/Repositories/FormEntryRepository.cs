/*
 * Persists form entry records in two stores, keyed by FormEntryId on the query side. The
 * Guid-based methods send positional '?' statements or lookups to AppSingleton.Repository. The
 * string-keyed lookup, Save, RealmCount and Delete(object) use a Realm instance opened from the
 * configuration captured in the constructor. Realm calls and Get catch and log failures, returning
 * null or 0. Delete(Guid), Update, Create, InsertBatch and the list queries let exceptions
 * propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.RealmDomain.FormBuilder;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class FormEntryRepository : IFormEntryRepository
    {
        /// <summary>
        /// Configuration shared with the other repositories through CatalystDB.Instance. It is read
        /// once per repository object.
        /// </summary>
        private RealmConfiguration config;

        public FormEntryRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid formEntryId)
        {
            // Removes every row with this FormEntryId, unlike Update, which can only set the
            // IsDeleted flag. There is no try/catch, so database errors reach the caller.
            string query = $"delete from  FormEntries  where FormEntryId = ?";
            AppSingleton.Repository.BatchQuery(query, formEntryId);
        }
        public void Update(QuadeVio.Catalyst.Domain.FormEntries entry)
        {
            // Eleven placeholders: ten SET columns in order, then FormEntryId last for the WHERE
            // clause. FormId and OrganizationId are not in the SET list, so they keep the values
            // written by Create.
            string query = $"UPDATE FormEntries set Type = ?, Text = ?, FormAnswerTypeId = ?, SortOrder = ?,IsRequired = ?, CustomEntryIdentifier = ?, FormAnswerName = ?, DateDeleted = ?, DateLastUpdated = ?,IsDeleted = ?  WHERE  FormEntryId = ?";
            AppSingleton.Repository.BatchQuery(query, entry.Type, entry.Text, entry.FormAnswerTypeId, entry.SortOrder, entry.IsRequired, entry.CustomEntryIdentifier, entry.FormAnswerName, entry.DateDeleted, entry.DateLastUpdated, entry.IsDeleted, entry.FormEntryId);
        }

        public void Create(QuadeVio.Catalyst.Domain.FormEntries entry)
        {
            // Thirteen columns and thirteen arguments in matching order, ending with
            // OrganizationId. Adding a column means adding a name, a '?' and an argument at the
            // same position, or later values shift into the wrong columns.
            string query = $"INSERT INTO FormEntries(FormEntryId, Type, Text, FormAnswerTypeId, SortOrder, IsRequired, CustomEntryIdentifier, FormId, FormAnswerName, DateDeleted, DateLastUpdated, IsDeleted, OrganizationId)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?)";
            AppSingleton.Repository.BatchQuery(query, entry.FormEntryId, entry.Type, entry.Text, entry.FormAnswerTypeId, entry.SortOrder, entry.IsRequired, entry.CustomEntryIdentifier, entry.FormId, entry.FormAnswerName, entry.DateDeleted, entry.DateLastUpdated, entry.IsDeleted, entry.OrganizationId);
        }

        public void InsertBatch(List<FormEntriesModel> formEntries)
        {
            // The same thirteen-column insert as Create, given the whole model list for a batch
            // call specific to form entries.
            string query = $"INSERT INTO FormEntries(FormEntryId, Type, Text, FormAnswerTypeId, SortOrder, IsRequired, CustomEntryIdentifier, FormId, FormAnswerName, DateDeleted, DateLastUpdated, IsDeleted, OrganizationId)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?)";
            AppSingleton.Repository.BatchQueryFormEntries(query, formEntries);
        }
        public void Save(QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntries formEntry)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                     {
                         // Inserts the entry, or replaces the stored one with the same primary
                         // key, in a single write transaction.
                         db.Add(formEntry, update: true);
                     });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving form entries");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // Counts all Realm form entries. The instance is disposed when the using block
                    // exits.
                    return db.All<QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntries>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Form entries log count failed");
            }
            // Reached only after a logged failure, so 0 does not by itself mean the collection is
            // empty.
            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntries formEntry)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                                    {
                                        // Runs inside a write transaction. A failure is logged and
                                        // not rethrown.
                                        db.Remove(formEntry);
                                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing form entries");
            }
        }
        public QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntries GetById(string id)
        {
            try
            {
                // Returns null when no object has this primary key. The instance is left open, so
                // the live object stays readable by the caller.
                var formEntries = Realm.GetInstance(config).Find<QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntries>(id);
                return formEntries;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving form entries");
            }
            return null;
        }

        public QuadeVio.Catalyst.Domain.FormEntries Get(Guid id)
        {
            try
            {
                // Generic lookup by Guid. A caught exception is logged and turned into null, so
                // callers must treat null as a possible failure.
                return AppSingleton.Repository.Get<QuadeVio.Catalyst.Domain.FormEntries>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving form entry");
                return null;
            }
        }

        public IList<QuadeVio.Catalyst.Domain.FormEntries> GetFormEntries(Guid formId)
        {
            // GetFormEntries and GetAllFormEntries take the same formId but call separate
            // repository methods, so changing one does not change the other.
            return AppSingleton.Repository.GetFormEntries(formId);
        }

        public IList<QuadeVio.Catalyst.Domain.FormEntries> GetFormEntriesByOrgId(Guid organizationId)
        {
            // Looks entries up by organization rather than by form.
            return AppSingleton.Repository.GetFormEntriesByOrgId(organizationId);
        }

        public IList<QuadeVio.Catalyst.Domain.FormEntries> GetAllFormEntries(Guid formId)
        {
            return AppSingleton.Repository.GetAllFormEntries(formId);
        }

        public QuadeVio.Catalyst.Domain.FormEntries GetFormEntryByFormEntryId(Guid formEntryId)
        {
            // Looks up by FormEntryId, the same key Delete and Update use. Unlike Get, it has no
            // exception handling.
            return AppSingleton.Repository.GetFormEntry(formEntryId);
        }
    }
}
