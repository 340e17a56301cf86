/*
 * Stores answers in two shapes. FormResponseAnswers rows are written through
 * AppSingleton.Repository using positional '?' statements. FormResponseAnswer objects are kept in
 * Realm under the configuration captured at construction. Update, Create and all Realm methods
 * catch and log errors, returning null or 0 where a value is expected. The two Delete overloads
 * differ only by parameter type: the Realm object is removed in a write transaction, while the row
 * object is handed straight to the repository session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain.FormBuilder;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class FormResponseAnswerRepository : IFormResponseAnswerRepository
    {
        private RealmConfiguration config;

        public FormResponseAnswerRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Update(FormResponseAnswers answer)
        {
            try
            {
                // Only Answer and ResponseTimeStampUtc change, so FormEntryId and FormResponseId
                // stay as inserted. FormResponseAnswerId is the third argument because it binds to
                // the WHERE placeholder.
                string query = $"UPDATE FormResponseAnswers set Answer = ?, ResponseTimeStampUtc = ?WHERE FormResponseAnswerId = ?";
                AppSingleton.Repository.BatchQuery(query, answer.Answer, answer.ResponseTimeStampUtc, answer.FormResponseAnswerId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating form response answer");
            }
        }

        public void Create(FormResponseAnswers answer)
        {
            try
            {
                // Five columns and five arguments in the same order. A failed insert is logged and
                // not rethrown.
                string query = $"INSERT INTO FormResponseAnswers(FormResponseAnswerId, FormEntryId, Answer, FormResponseId,  ResponseTimeStampUtc)VALUES(?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(query, answer.FormResponseAnswerId, answer.FormEntryId, answer.Answer, answer.FormResponseId, answer.ResponseTimeStampUtc);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating form response answer");
            }
        }

        public FormResponseAnswer GetById(string id)
        {
            try
            {
                // Find yields null for an unknown primary key. The undisposed instance keeps the
                // returned live object readable.
                var formResponseAnswer = Realm.GetInstance(config).Find<FormResponseAnswer>(id);
                return formResponseAnswer;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving form response answer");
            }
            return null;
        }

        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // Counts every Realm answer. A logged failure falls through to return 0.
                    return db.All<FormResponseAnswer>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting form response answer count");
            }
            return 0;
        }

        public void Delete(FormResponseAnswer formResponseAnswer)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                                    {
                                        // Removal has to run inside a write transaction.
                                        // Exceptions are logged and swallowed.
                                        db.Remove(formResponseAnswer);
                                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing form response answer");
            }
        }
        public void Save(FormResponseAnswer formResponseAnswer)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                     {
                         // update: true replaces any stored answer with the same primary key
                         // instead of failing on the duplicate.
                         db.Add(formResponseAnswer, update: true);
                     });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving form response answer");
            }
        }

        public FormResponseAnswers GetFormEntryAnswer(Guid formEntryId)
        {
            // Returns a single answer for the given entry id by delegating to the repository.
            return AppSingleton.Repository.GetFormEntryAnswer(formEntryId);
        }

        public IList<FormResponseAnswers> GetFormResponseAnswers(Guid formResponseId)
        {
            return AppSingleton.Repository.GetFormResponseAnswers(formResponseId);
        }

        public void Delete(FormResponseAnswers answer)
        {
            // Deletes through the session object rather than a query string, with no try/catch, so
            // errors propagate.
            AppSingleton.Repository.Session.Delete(answer);
        }
    }
}
