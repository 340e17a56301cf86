/*
 * Copies entities received from the server into the local SQLite session, so that local rows are
 * updated, inserted or deleted to match the incoming lists. Sync<T> is the general path: it finds
 * each entity's local row through the property marked with PrimaryKeyAttribute and copies the
 * writable properties across. The assigned-student methods and Overwite first remove local rows
 * that the incoming list lacks, then hand the list to Sync<T>. SyncSecurityPolicy uses its own
 * mark-and-sweep, keyed on user and student case. ProgressTracker keeps one counter per type, used
 * to report which types are still pending and what fraction has moved on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using System.Reflection;
using SQLite;
using QuadeVio.Catalyst.Attributes;
using QuadeVio.Catalyst.Infrastructure.V1.DataAccess;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.V1.Services
{
    public class DbObjectSync
    {
        /// <summary>
        /// Mark-and-sweep: every existing SecurityPolicy row is first stamped with a fresh batch
        /// key. Each incoming item's row is then found or created with BatchKey set to null. The
        /// final delete removes rows that still carry the key, which are the rows matching no
        /// incoming item, so an empty list deletes every policy row.
        /// </summary>
        public static void SyncSecurityPolicy(IList<SecurityPolicy> policyItems)
        {
            // The same value must be used in the stamping update and in the final delete.
            var key = Guid.NewGuid();

            AppSingleton.Repository.BatchQuery("Update SecurityPolicy set BatchKey='" + key.ToString() + "'");

            foreach (var item in policyItems)
            {
                var matchingPolicies = AppSingleton.Instance.Session.Query<SecurityPolicy>("select * from SecurityPolicy where PortalUserId = ? and StudentCaseId = ?", true, item.PortalUserId, item.StudentCaseId);
                // Only the first matching row is refreshed; any further matches still carry the
                // batch key when the final delete runs.
                if (matchingPolicies.Count > 1)
                {
                    Platform.Console.WriteLine("More than 1");
                }
                var policy = matchingPolicies.FirstOrDefault();
                if (policy == null)
                {
                    policy = new SecurityPolicy();
                    policy.BatchKey = null;
                    policy.PortalUserId = item.PortalUserId;
                    policy.StudentCaseId = item.StudentCaseId;
                    policy.OrganizationId = item.OrganizationId;
                    policy.IsDeleted = item.IsDeleted;
                    AppSingleton.Instance.Session.Save(policy);
                }
                else
                {
                    // Clearing the key marks this row as kept; an existing row is written with
                    // Flush rather than Save.
                    policy.BatchKey = null;
                    policy.PortalUserId = item.PortalUserId;
                    policy.StudentCaseId = item.StudentCaseId;
                    policy.OrganizationId = item.OrganizationId;
                    policy.IsDeleted = item.IsDeleted;
                    AppSingleton.Instance.Session.Flush();
                }
            }

            AppSingleton.Repository.BatchQuery("DELETE from SecurityPolicy WHERE BatchKey='" + key.ToString() + "'");
        }

        /// <summary>
        /// Deletes this student case's local AssignedStudent rows whose StudentUserPair is missing
        /// from the incoming list, then upserts the list through Sync&lt;T&gt;. For example, local
        /// pairs A, B and C with incoming A and C delete only B.
        /// </summary>
        public static void SyncAssignedUsers(IList<AssignedStudent> entities, Guid studentId)
        {
            var students = AppSingleton.Repository.Session.Query<AssignedStudent>("select * from assignedstudent where StudentCaseId = ?", false, studentId);

            foreach (var item in students)
            {
                if (!entities.Any(x => x.StudentUserPair == item.StudentUserPair))
                {
                    AppSingleton.Repository.Session.ExecuteNonQuery("delete from assignedstudent where studentuserpair = ?", item.StudentUserPair);
                }
            } 

            Sync<AssignedStudent>(entities);
        }

        /// <summary>
        /// Same reconciliation as SyncAssignedUsers, but limited to the rows of one PortalUserId
        /// instead of one StudentCaseId.
        /// </summary>
        public static void SyncAssignedStudents(IList<AssignedStudent> entities, Guid userId)
        {
            var students = AppSingleton.Repository.Session.Query<AssignedStudent>("select * from assignedstudent where PortalUserId = ?", false, userId);

            foreach (var item in students)
            {
                if (!entities.Any(x => x.StudentUserPair == item.StudentUserPair))
                {
                    AppSingleton.Repository.Session.ExecuteNonQuery("delete from assignedstudent where studentuserpair = ?", item.StudentUserPair);
                }
            }

            Sync<AssignedStudent>(entities);
        }

        /// <summary>
        /// Checks the runtime list type, so the result is true only when the list implements IList
        /// of one of these five entity types.
        /// </summary>
        public static bool IsLegacySoapNoteType<T>(IList<T> entities) where T : class, IEntity, new()
        {
            return (entities is IList<SoapNoteTemplates>
                    || entities is IList<SoapNoteResponse>
                    || entities is IList<FormEntries>
                    || entities is IList<FormEntryParameters>
                    || entities is IList<FormResponseAnswers>);
        }

        /// <summary>
        /// Upserts each entity by primary key: a missing local row is created with new T() and
        /// saved, an existing one is reused. Every writable property not marked
        /// DontOverwriteFromServer is then copied from the server entity and flushed. Entities with
        /// IsDeleted true are skipped when absent locally and deleted locally when present, except
        /// FormEntries. Any exception shows a user alert, is logged and is rethrown.
        /// </summary>
        public static void Sync<T>(IList<T> entities) where T : class, IEntity, new() {

            try
            {

                // A null list is a no-op; an empty list only performs the reflection lookups.
                if (entities == null)
                    return;

                if (entities.Count > 0)
                {
                    Platform.Console.WriteLine("Syncing " + entities.Count + " " + typeof(T).Name + " items");
                }

       

                // Resolved once per call. For a type with no PrimaryKeyAttribute property this is
                // null, so the first entity fails inside the try and goes through the catch below.
                var primaryKey = DbObjectSync.GetPrimaryKey<T>();
                var properties = typeof(T).GetRuntimeProperties();

                foreach (var entity in entities)
                {
                    var primaryKeyColumn = primaryKey.Name;
                    var primaryKeyValue = primaryKey.GetValue(entity, null);

                    // The table name is taken to be the class name; only the key value is passed
                    // as a parameter.
                    var sql = string.Format("select * from {0} where {1} = ?", typeof(T).Name, primaryKeyColumn);
                    var localEntry = AppSingleton.Instance.Session.Query<T>(sql, true, primaryKeyValue).FirstOrDefault();

                    var enityName = entity.GetType().Name;

                    // Compared by runtime type name, so FormEntries bypasses both deletion checks
                    // and its IsDeleted value is simply copied.
                    var isFormEntry = enityName == "FormEntries";

                    if(localEntry == null)
                    {
                        if (!isFormEntry && IsDeletedOnServer(properties, entity))
                        {
                            continue;
                        }
                        // The new row is saved before any values are set; its primary key and
                        // other fields are filled in by the copy loop below.
                        localEntry = new T();
                        AppSingleton.Instance.Session.Save(localEntry);
                    }
                    else if(!isFormEntry && IsDeletedOnServer(properties, entity))
                    {
                        // A failed local delete is logged and swallowed so the remaining entities
                        // still sync.
                        try
                        {
                            AppSingleton.Instance.Session.Delete(localEntry);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Error deleting entity deleted on server");
                        }
                    }

                    // This copy runs for every entity that did not hit continue, including one
                    // just deleted locally. A writable primary key property is copied as well.
                    foreach (var property in properties)
                    {
                        if (!DbObjectSync.HasOverwriteAttribute(property) && property.CanWrite)
                        {
                            var value = property.GetValue(entity, null);
                            //Has to be converted
                            if (property.PropertyType == typeof(TimeSpan) || property.PropertyType == typeof(TimeSpan?))
                            {
                                TimeSpan time;
                                // The value is rendered with ToString and parsed back. When
                                // parsing fails, as with a null value rendered as an empty string,
                                // the original value is assigned unchanged.
                                if (TimeSpan.TryParse(value == null ? "" : value.ToString(), out time))
                                {
                                    value = time;
                                }
                            }
                            property.SetValue(localEntry, value, null);
                        }
                    }

                    AppSingleton.Instance.Session.Flush();
                }
            }
            catch (Exception ex)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(ex, string.Format("Uncaught exeption when syncronizing entity {0}", typeof(T).Name));
                Log.Error(ex, "Error syncing entity");
                throw ex;
            }
        }

        /// <summary>
        /// Looks for a property named IsDeleted; types without one are never treated as deleted.
        /// The unboxing cast expects a non-null bool.
        /// </summary>
        private static bool IsDeletedOnServer(IEnumerable<PropertyInfo> properties, IEntity serverEntity)
        {
            var isDeletedProperty = properties.FirstOrDefault(x => x.Name == "IsDeleted");
            if (isDeletedProperty == null) return false;
            return (bool)isDeletedProperty.GetValue(serverEntity, null);
        }

        /// <summary>
        /// Empties the whole table named after T, then re-inserts the list through Sync&lt;T&gt;.
        /// Entities flagged as deleted, other than FormEntries, are therefore not inserted at all.
        /// </summary>
        public static void Overwite<T>(IList<T> entities) where T : class, IEntity, new()
        {
            AppSingleton.Instance.Session.ExecuteNonQuery(string.Format("delete from {0}", typeof(T).Name));
            Sync<T>(entities);
        }

        /// <summary>
        /// True when the property carries DontOverwriteFromServerAttribute, inherited declarations
        /// included; Sync&lt;T&gt; leaves such properties at their local values.
        /// </summary>
        static bool HasOverwriteAttribute(PropertyInfo p)
        {
            return p.GetCustomAttributes(typeof(DontOverwriteFromServerAttribute), true).Any();
        }

        /// <summary>
        /// First runtime property carrying SQLite's PrimaryKeyAttribute, or null when none does.
        /// </summary>
        private static PropertyInfo GetPrimaryKey<T>()
        {
            return typeof(T).GetRuntimeProperties().Where(x => { var attribs = x.GetCustomAttributes(typeof(PrimaryKeyAttribute), false) as PrimaryKeyAttribute[]; return attribs != null && attribs.Length > 0; }).FirstOrDefault();
        }
    }

    /// <summary>
    /// Keeps one counter per Type: AddType starts it at zero, RecordProgress adds one, and
    /// MarkSetAsComplete takes one off each positive counter. A type counts as progressed while its
    /// counter is above zero.
    /// </summary>
    class ProgressTracker
    {
        ConcurrentDictionary<Type, int> trackedTypes;

        public ProgressTracker()
        {
            trackedTypes = new ConcurrentDictionary<Type, int>();
        }

        public void AddType(Type t)
        {
            // Adding a type again resets its counter to zero.
            trackedTypes[t] = 0;
        }

        public void RecordProgress(Type t)
        {
            // The indexer read throws KeyNotFoundException for a type that was never passed to
            // AddType.
            trackedTypes[t] = trackedTypes[t] + 1;

            string typeDone = "";

            foreach (var key in trackedTypes.Keys)
            {

                // Types at zero or below are listed as still pending, each followed by " : ".
                if (trackedTypes[key] <= 0)
                {
                    typeDone = typeDone + key.ToString() + " : ";
                }
            }
            Platform.Console.WriteLine("lecho - Finished " + t.ToString() + " Waiting on " + typeDone);
        }

        public void MarkSetAsComplete()
        {
            // Counters at zero stay at zero; for example, counts 2, 1 and 0 become 1, 0 and 0.
            foreach (var key in trackedTypes.Keys)
            {
                if (trackedTypes[key] > 0)
                {
                    trackedTypes[key] = trackedTypes[key] - 1;
                }
            }
        }

        /// <summary>
        /// Fraction of tracked types whose counter is positive, so 1 of 4 gives 0.25. With no types
        /// tracked, the decimal division throws DivideByZeroException.
        /// </summary>
        public decimal GetProgress()
        {
            var totalTypes = 0M;
            var completedTypes = 0M;

            foreach (var key in trackedTypes.Keys)
            {
                totalTypes = totalTypes + 1M;
                if (trackedTypes[key] > 0)
                {
                    completedTypes = completedTypes + 1M;
                }
            }

            return completedTypes / totalTypes;
        }
    }
}
