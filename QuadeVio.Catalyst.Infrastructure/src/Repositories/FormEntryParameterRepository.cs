/*
 * Reads and writes form entry parameter records in two stores. Create, Update, Delete(Guid),
 * InsertBatch and the list queries go through AppSingleton.Repository using positional '?' query
 * text, and their values are passed in the same order as the placeholders. Save, Delete(object),
 * RealmCount and GetById work on the Realm copy, each opening an instance from the configuration
 * captured at construction. The Realm methods and Delete(Guid) catch and log failures and return a
 * default. Update, Create, InsertBatch and the list queries let exceptions reach the caller.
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
    public class FormEntryParameterRepository : IFormEntryParameterRepository
    {
        /// <summary>
        /// Realm configuration read once from the shared CatalystDB instance. Every Realm method
        /// opens its own short-lived instance with it.
        /// </summary>
        private RealmConfiguration config;
        public FormEntryParameterRepository()
        {
            config = CatalystDB.Instance.Config;
        }
        public void Delete(Guid id)
        {
            try
            {
                // Removes the row whose Id matches. A failure is only logged, so the caller cannot
                // tell whether anything was deleted.
                string query = $"delete from FormEntryParameters where Id = ?";
                AppSingleton.Repository.BatchQuery(query, id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting FormEntryParameters");
            }
        }

        public void Update(QuadeVio.Catalyst.Domain.FormEntryParameters param)
        {
            // Only DateLastUpdated, IsDeleted, Name and Value change, so FormAnswerTypeId,
            // FormEntryId and FormId keep the values written by Create. Id is the fifth and last
            // argument because it binds to the WHERE placeholder.
            string query = $"UPDATE FormEntryParameters set DateLastUpdated  = ?, IsDeleted = ?,Name = ?, Value = ?  WHERE Id = ?";
            AppSingleton.Repository.BatchQuery(query, param.DateLastUpdated, param.IsDeleted, param.Name, param.Value, param.Id);
        }

        public void Create(QuadeVio.Catalyst.Domain.FormEntryParameters param)
        {
            // Eight placeholders are filled in column order. For example, the third argument,
            // FormEntryId, lands in the FormEntryId column, so a new column needs a name, a '?'
            // and an argument at the same position.
            string query = $"INSERT INTO FormEntryParameters(Id, FormAnswerTypeId,  FormEntryId, FormId,  DateLastUpdated, IsDeleted, Name, Value)VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
            AppSingleton.Repository.BatchQuery(query, param.Id, param.FormAnswerTypeId, param.FormEntryId, param.FormId, param.DateLastUpdated, param.IsDeleted, param.Name, param.Value);
        }
        public void InsertBatch(List<FormEntryParameterModel> formEntryParameterModels)
        {
            // Uses the same eight-column insert as Create, but hands it with the whole model list
            // to a batch call for this table instead of running once per record.
            string query = $"INSERT INTO FormEntryParameters(Id, FormAnswerTypeId,  FormEntryId, FormId,  DateLastUpdated, IsDeleted, Name, Value)VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
            AppSingleton.Repository.BatchQueryFormEntryParameter(query, formEntryParameterModels);
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntryParameters parameter)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // Add with update: true runs inside one write transaction. It inserts the
                    // object, or overwrites the stored object that has the same primary key.
                    db.Write(() =>
                     {
                         db.Add(parameter, update: true);
                     });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving form entry parameters");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // Counts every stored parameter object. The using block disposes the instance
                    // once the count is taken.
                    return db.All<QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntryParameters>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Form entry parameters log count failed");
            }
            // Reached only after a logged failure, so a result of 0 can mean either an empty
            // collection or an error.
            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntryParameters parameter)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                                    {
                                        // Removal must happen inside a write transaction. Any
                                        // exception is logged and swallowed.
                                        db.Remove(parameter);
                                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing form entry parameter");
            }
        }
        public QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntryParameters GetById(string id)
        {
            try
            {
                // Find looks up by primary key and yields null when nothing matches. This instance
                // is not disposed, so the returned live object stays attached to an open realm.
                var formEntryParameters = Realm.GetInstance(config).Find<QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntryParameters>(id);
                return formEntryParameters;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving form entry parameters");
            }
            return null;
        }

        /// <summary>
        /// Both list overloads delegate directly to AppSingleton.Repository and do no exception
        /// handling of their own.
        /// </summary>
        public IList<QuadeVio.Catalyst.Domain.FormEntryParameters> GetFormEntryParameters(Guid organizationId)
        {
            return AppSingleton.Repository.GetFormEntryParameters(organizationId);
        }

        public IList<QuadeVio.Catalyst.Domain.FormEntryParameters> GetFormEntryParameters(Guid formEntityId, Guid formId, Guid formAnswerTypeId)
        {
            return AppSingleton.Repository.GetFormEntryParameters(formEntityId, formId, formAnswerTypeId);
        }
    }
}
