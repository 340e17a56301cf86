/*
 * Wraps one sqlite-net connection so that calls from several threads run one at a time. Every
 * operation takes DB_LOCK around the actual call. Insert, Update and Delete also take
 * TRANSACTION_LOCK first, which BeginTransaction acquires and only Commit or Rollback release.
 * While one thread has a transaction open, other threads' inserts, updates and deletes wait for it
 * to end. Reads and ExecuteNonQuery can still run between its statements on the same connection,
 * and they see its uncommitted changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using QuadeVio.Catalyst.Domain;
using System.Threading;
using Newtonsoft.Json;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.V1.DataAccess
{
    public class ThreadSafeSQLiteConnection
    {
        /// <summary>
        /// Counts the wrappers constructed across all instances; it is only ever incremented.
        /// </summary>
        static int instanceCount = 0;
        readonly SQLiteConnection connection;
        /// <summary>
        /// Guards every use of connection. When both locks are needed it is always taken after
        /// TRANSACTION_LOCK, so the two are acquired in the same order everywhere.
        /// </summary>
        readonly object DB_LOCK = new object();
        /// <summary>
        /// Held from BeginTransaction until Commit or Rollback by the thread that began the
        /// transaction. Monitor is reentrant, so that thread's own writes still get through.
        /// </summary>
        readonly object TRANSACTION_LOCK = new object();

        public ThreadSafeSQLiteConnection(string path)
        {
            // The false argument tells sqlite-net to store DateTime values as text rather than as
            // ticks.
            connection = new SQLiteConnection(path, false);
            Platform.Console.WriteLine("Created Sql connection:" + path);
            instanceCount++;
        }

        public T Get<T>(object pk) where T : class, new()
        {
            lock (DB_LOCK)
            {
                return connection.Get<T>(pk);
            }
        }

        public int Insert(object obj)
        {
            lock (TRANSACTION_LOCK)
            lock (DB_LOCK)
            {
                try
                {
                    return connection.Insert(obj);
                }
                catch (Exception ex)
                {
                    // Rethrows as a plain Exception whose message holds the original message and
                    // the object as JSON. The original exception is not attached as the inner
                    // exception.
                    var error = $"{ex.Message}: {JsonConvert.SerializeObject(obj)}";
                    Console.WriteLine("Error : " + error);
                    throw new Exception(error);
                }
            }
        }

        public int Update(object obj)
        {
            lock (TRANSACTION_LOCK)
            lock (DB_LOCK)
            {
                return connection.Update(obj);
            }
        }

        public int Delete(object obj)
        {
            lock (TRANSACTION_LOCK)
            lock (DB_LOCK)
            {
                return connection.Delete(obj);
            }
        }

        public List<T> Query<T>(string query, params object[] args) where T : class, new()
        {
            lock (DB_LOCK)
            {
                return connection.Query<T>(query, args);
            }
        }

        public int CreateTable<T>()
        {
            lock (DB_LOCK)
            {
                // Casts sqlite-net's CreateTableResult enum to its integer value.
                return (int)connection.CreateTable<T>();
            }
        }

        public void Close()
        {
            lock (DB_LOCK)
            {
                connection.Close();
            }
        }

        public void BeginTransaction()
        {
            // Monitor.Enter is used instead of lock so that the hold outlasts this method, until
            // Commit or Rollback exits it.
            Monitor.Enter(TRANSACTION_LOCK);
            lock (DB_LOCK)
            {
                connection.BeginTransaction();
            }
        }

        public void Commit()
        {
            lock (DB_LOCK)
            {
                connection.Commit();
            }
            // Must run on the thread that called BeginTransaction. Monitor.Exit from any other
            // thread, or without a matching Enter, throws SynchronizationLockException.
            Monitor.Exit(TRANSACTION_LOCK);
        }

        public void Rollback()
        {
            lock (DB_LOCK)
            {
                connection.Rollback();
            }
            Monitor.Exit(TRANSACTION_LOCK);
        }

        public void ExecuteNonQuery(string sql)
        {
            lock (DB_LOCK)
            {
                // Takes only DB_LOCK, so it runs even while another thread holds a transaction
                // open.
                connection.CreateCommand(sql).ExecuteNonQuery();
            }
        }

        public void ExecuteNonQueryPromptCodes(string sql, List<Guid> promptCodeId, List<Guid?> studentCaseId, List<Guid> organizationId, 
            List<int> sortOrder, List<bool> independent, List<bool> isDeleted, List<string> label, List<string> abbreviations, 
            List<bool> dtt, List<bool> toileting, List<bool> taskAnalysis, List<bool> baseline, List<bool> maintenance, List<int?> position)
        {
            lock (DB_LOCK)
            {
                // Runs sql once per prompt code. For example, 3 ids mean 3 executions, each
                // passing the i-th item of every list as parameters in this order. Every other
                // list must hold at least as many items as promptCodeId.
                for (int i = 0; i < promptCodeId.Count; i++)
                {
                    connection.CreateCommand(sql, promptCodeId[i], studentCaseId[i], organizationId[i], sortOrder[i], independent[i], isDeleted[i],
                        label[i], abbreviations[i], dtt[i], toileting[i], taskAnalysis[i], baseline[i], maintenance[i], position[i]).ExecuteNonQuery();
                }
            }
        }

        public void ExecuteNonQueryPromptScheduleCodes(string sql, List<long> id, List<long> promptScheduleIds, List<Guid> organizationId, 
            List<int> position, List<Guid> promptCodeId)
        {
            lock (DB_LOCK)
            {
                // Same per-index pattern, driven by the count of id, with five parameters per
                // execution.
                for (int i = 0; i < id.Count; i++)
                {
                    connection.CreateCommand(sql, id[i], promptScheduleIds[i], organizationId[i], position[i], promptCodeId[i]).ExecuteNonQuery();
                }
            }
        }

        public void ExecuteNonQueryFormEntries(string sql, List<Guid> formEntryIds, List<int> types, List<string> texts, 
            List<Guid> formAnswerTypeIds, List<int> sortOrders, List<bool> isRequired, List<string> customEntryIdentifier, 
            List<Guid> formIds, List<string> formAnswerNames, List<DateTime?> dateDeleted, List<DateTime> dateLastUpdated, List<bool> isDeleted, List<Guid> organizationIds)
        {
            lock (DB_LOCK)
            {
                // Same per-index pattern, driven by formEntryIds, with thirteen parameters per
                // execution; every other list must be at least as long.
                for (int i = 0; i < formEntryIds.Count; i++)
                {
                    connection.CreateCommand(sql,
                        formEntryIds[i],
                        types[i],
                        texts[i],
                        formAnswerTypeIds[i],
                        sortOrders[i], 
                        isRequired[i], 
                        customEntryIdentifier[i], 
                        formIds[i], 
                        formAnswerNames[i], 
                        dateDeleted[i], 
                        dateLastUpdated[i], 
                        isDeleted[i], 
                        organizationIds[i]
                    ).ExecuteNonQuery();
                }
            }
        }

        public void ExecuteNonQueryFormEntryParameter(string sql, List<Guid> ids, List<Guid> formAnswerTypeIds, List<Guid> formEntryIds, List<Guid> formIds, List<DateTime> dateLastUpdated, List<bool> isDeleted, List<string> names, List<string> values)
        {
            lock (DB_LOCK)
            {
                // Same per-index pattern, driven by ids, with eight parameters per execution.
                for (int i = 0; i < ids.Count; i++)
                {
                    connection.CreateCommand(sql,
                        ids[i],
                        formAnswerTypeIds[i],
                        formEntryIds[i],
                        formIds[i],
                        dateLastUpdated[i],
                        isDeleted[i],
                        names[i],
                        values[i]
                        ).ExecuteNonQuery();
                }
            }
        }

        public void ExecuteNonQuery(string sql, params object[] items)
        {
            lock (DB_LOCK)
            {
                connection.CreateCommand(sql, items).ExecuteNonQuery();
            }
        }

        public IList<T> List<T>() where T : class, new()
        {
            lock (DB_LOCK)
            {
                // ToList runs inside the lock. Table<T> alone is lazy and would query the
                // connection only when enumerated, which would happen after the lock is released.
                return connection.Table<T>().ToList();
            }
        }

        public int GetTableCount<T>() where T : class, new()
        {
            lock (DB_LOCK)
            {
                // Count runs the COUNT query while the lock is still held.
                return connection.Table<T>().Count();
            }
        }
    }
}
