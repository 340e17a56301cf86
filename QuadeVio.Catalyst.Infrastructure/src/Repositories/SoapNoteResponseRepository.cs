/*
 * Persists soap note responses to a SQLite table through AppSingleton.Repository and to a Realm
 * database opened with the configuration captured at construction. Three Delete overloads pick the
 * store by argument type: a Guid runs positional SQL, a RealmDomain object is removed in a Realm
 * write, and a Domain object goes to the repository's Session. The SQL and Realm writes, GetById
 * and RealmCount catch and log any exception. Delete(Domain.SoapNoteResponse), Get and the
 * GetSoapNoteResponses lookups pass calls through unguarded, so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    [ExcludeFromCodeCoverage]
    public class SoapNoteResponseRepository : ISoapNoteResponseRepository
	{

        private RealmConfiguration config;
        public SoapNoteResponseRepository()
        {
            // CatalystDB.Instance must be ready before construction, since its Config is read once
            // here and reused by every Realm method.
            this.config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid soapNoteResponseId)
        {
            try
            {
                // Deletes the SQLite row by id only; the Realm copy is removed separately through
                // Delete(RealmDomain.SoapNoteResponse).
                var q = "delete from SoapNoteResponse where SoapNoteResponseId = ?";
                AppSingleton.Repository.BatchQuery(q, soapNoteResponseId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error deleting soap note responses");
            }
        }

        public void Create(Domain.SoapNoteResponse sr)
        {
            try
            {
                // Inserts 14 columns; the column list, the 14 ? placeholders and the argument list
                // below must keep the same length and order, since values bind by position.
                string q = "INSERT INTO " +
                "SoapNoteResponse" +
        "(" +
                "SoapNoteResponseId, " +
                "SoapNoteTemplateId,  " +
                "OrganizationId, " +
                "FormId," +
                "StudentCaseId,  " +
                "PortalUserId,  " +
                "FormResponseId, " +
                "ResponseTimeStampUtc, " +
                "DateLastUpdated, " +
                "IsDeleted,  " +
                 "WasEnteredOnPortal" +
                 ",TherapistName" +
                ", StartTimeUtc" +
                ", EndTimeUtc" +
         ")"

        + "VALUES" +
         "(" +
                "?," +
                "?," +
                "?," +
                "?," +
                "?," +
                "?," +
                "?," +
                "?," +
                "?," +
                "?," +
                "?, " +
                "?," +
                "?," +
                "?" +
        ")"
        ;


                // Argument order mirrors the column list, from SoapNoteResponseId first to
                // EndTimeUtc last.
                AppSingleton.Repository.BatchQuery(q, sr.SoapNoteResponseId, sr.SoapNoteTemplateId, sr.OrganizationId, sr.FormId,
                                                         sr.StudentCaseId, sr.PortalUserId, sr.FormResponseId, sr.ResponseTimeStampUtc,
                                                        sr.DateLastUpdated, sr.IsDeleted, sr.WasEnteredOnPortal, sr.TherapistName, sr.StartTimeUtc, sr.EndTimeUtc);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error creating soap note responses");
            }
        }

        public void Update(Domain.SoapNoteResponse sr)
        {
            try
            {
                // Only the timestamps, the IsDeleted and WasEnteredOnPortal flags and
                // TherapistName are rewritten. The template, organization, form, student case,
                // portal user and form response ids set by Create keep their values.
                string q = "UPDATE SoapNoteResponse set "
 + "ResponseTimeStampUtc = ?, "
        + "DateLastUpdated = ?, "
        + "IsDeleted = ?, "
        + "WasEnteredOnPortal = ?"
         + ", TherapistName = ?"
         + ",StartTimeUtc = ?"
         + ", EndTimeUtc = ?  "
        + "WHERE  SoapNoteResponseId = ?";


                // The seven SET values come first in column order, and SoapNoteResponseId comes
                // last for the WHERE clause.
                AppSingleton.Repository.BatchQuery(q, sr.ResponseTimeStampUtc, sr.DateLastUpdated, sr.IsDeleted, sr.WasEnteredOnPortal, sr.TherapistName,
                                                         sr.StartTimeUtc, sr.EndTimeUtc, sr.SoapNoteResponseId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error updating soap note responses");
            }
        }

        public RealmDomain.SoapNoteResponse GetById(string id)
        {
            try
            {
                var realm = Realms.Realm.GetInstance(config);
                // Find looks up the primary key; null means either no such response or a logged
                // exception.
                return realm.Find<RealmDomain.SoapNoteResponse>(id);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error retrieving soap note responses");
            }

            return null;
        }

        public void Delete(RealmDomain.SoapNoteResponse soapNoteResponse)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(soapNoteResponse);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error removing soap note response");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    // Counts every stored Realm response without filtering; 0 is also returned
                    // when counting fails.
                    return realm.All<RealmDomain.SoapNoteResponse>().Count();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Soapnote response log count failed");
            }

            return 0;
        }

        public void Save(RealmDomain.SoapNoteResponse soapNoteResponse)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Upsert by primary key, so Save covers both new and changed responses.
                        realm.Add(soapNoteResponse, update: true);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error saving soapnote response");
            }
        }

        public void Delete(Domain.SoapNoteResponse soapNote)
        {
            // Deletes through the repository's Session directly; unlike Delete(Guid), this builds
            // no SQL and does not catch exceptions.
            AppSingleton.Repository.Session.Delete(soapNote);
        }

        public Domain.SoapNoteResponse Get(Guid id)
        {
            return AppSingleton.Repository.Session.Get<Domain.SoapNoteResponse>(id);
        }

        /// <summary>
        /// The two GetSoapNoteResponses overloads differ by arity: one takes a form id, the other a
        /// template id and a student case id, and both forward to AppSingleton.Repository
        /// unchanged.
        /// </summary>
        public IList<Domain.SoapNoteResponse> GetSoapNoteResponses(Guid formId)
        {
            return AppSingleton.Repository.GetSoapNoteResponses(formId);
        }

        public IList<Domain.SoapNoteResponse> GetSoapNoteResponses(Guid soapNoteTemplateId, Guid studentCaseId)
        {
            return AppSingleton.Repository.GetSoapNoteResponses(soapNoteTemplateId, studentCaseId);
        }

        public IList<Domain.SoapNoteResponse> GetSoapNoteResponsesForStudent(Guid studentCaseId)
        {
            return AppSingleton.Repository.GetSoapNoteResponsesForStudent(studentCaseId);
        }


    }
}
