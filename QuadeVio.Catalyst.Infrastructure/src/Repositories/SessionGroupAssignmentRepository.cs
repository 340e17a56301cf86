/*
 * Writes session group assignments, each placing a target in a session group at an order number.
 * They go to a SQL table through AppSingleton.Repository and to Realm through the configuration
 * captured in the constructor. All methods catch System.Exception, log it and carry on, so
 * failures show only in the log or as a 0 count or null result. Realm writes open an instance per
 * call and dispose it after one write transaction.
 */
using System.Linq;
using SQLite;
using QuadeVio.Catalyst.Domain;
using Realms;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class SessionGroupAssignmentRepository 
    {
        Realms.RealmConfiguration config;
        public SessionGroupAssignmentRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// Deletes the row by its id outright rather than setting IsDeleted.
        /// </summary>
        public void Delete(System.Guid sessionGroupAssignmentId)
        {
            try
            {
                var query = "delete from SessionGroupAssignment where SessionGroupAssignmentId = ?";
                AppSingleton.Repository.BatchQuery(query, sessionGroupAssignmentId);
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error deleting session group assignment");
            }

        }

        /// <summary>
        /// Changes order, IsDeleted and the group, so an assignment can move to another session
        /// group while TargetId stays as inserted. The id is bound last for the WHERE clause.
        /// </summary>
        public void Update(SessionGroupAssignment assignment)
        {
            try
            {
                var query = "UPDATE SessionGroupAssignment set OrderNumber = ?, IsDeleted = ?, SessionGroupId = ? " +
                    "WHERE  SessionGroupAssignmentId = ?";
                AppSingleton.Repository.BatchQuery(query, assignment.OrderNumber, assignment.IsDeleted, assignment.SessionGroupId, assignment.SessionGroupAssignmentId);

            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error update session group assignment");
            }
        }

        /// <summary>
        /// Five columns, each matched by position to the argument list.
        /// </summary>
        public void Create(SessionGroupAssignment assignment)
        {
            try
            {
                var query = "INSERT INTO SessionGroupAssignment (SessionGroupAssignmentId,  SessionGroupId, TargetId,  OrderNumber, IsDeleted)" +
                            "VALUES(?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(query, assignment.SessionGroupAssignmentId, assignment.SessionGroupId, assignment.TargetId, assignment.OrderNumber,
                    assignment.IsDeleted);
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error create session group assignment");
            }

        }
        
        /// <summary>
        /// Add with update set to true replaces an object that has the same primary key, or inserts
        /// a new one.
        /// </summary>
        public void Save(RealmDomain.SessionGroupAssignment groupAssignment)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(groupAssignment, update: true);
                    });
                }
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error saving session group assignment");
            }
        }

        /// <summary>
        /// Returns 0 both for an empty store and after a logged failure.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<RealmDomain.SessionGroupAssignment>().Count();
                }
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Session group assignment log count failed");
            }

            return 0;
        }

        /// <summary>
        /// Removes the object inside a write transaction; a failure is only logged.
        /// </summary>
        public void Delete(RealmDomain.SessionGroupAssignment groupAssignment)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(groupAssignment);
                    });
                }
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error removing session group assignment");
            }
        }

        /// <summary>
        /// String-keyed lookup that returns null on no match or on error. The instance stays open
        /// so the managed result can still be read.
        /// </summary>
        public RealmDomain.SessionGroupAssignment GetById(string id)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                return realm.Find<RealmDomain.SessionGroupAssignment>(id);
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error retrieving session group assignment");
            }

            return null;
        }
    }
}
