/*
 * Keeps the student-to-user assignments in two stores. The SQL methods address rows in the
 * AssignedStudent table by StudentUserPair, through AppSingleton.Repository and the session. The
 * Realm methods work on RealmDomain.AssignedStudent through the CatalystDB configuration captured
 * at construction. RealmCount and SQLCount give a count for each store. Unlike the other methods,
 * GetSelectedSudents, Create, UpdateSelectedStudent, Update and GetAll have no try/catch, so their
 * exceptions reach the caller. The remaining methods log errors and return a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Serilog.Events;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class AssignedStudentRepository
    {
        RealmConfiguration config;

        public AssignedStudentRepository()
        {
            config = CatalystDB.Instance.Config;
        }
        public IList<AssignedStudent> GetSelectedSudents(Guid userId)
        {
            // Returns only this user's rows whose Selected column holds 1, which is how a true
            // flag is stored. The userId fills the single "?" placeholder.
            return AppSingleton.Instance.Session.Query<AssignedStudent>("select * from AssignedStudent where PortalUserId = ? AND Selected = 1",
                                                                   false, userId);
        }

        public void Create(AssignedStudent student)
        {
            // Eight columns matched by eight positional arguments below. StudentUserPair comes
            // first because the update and delete methods use it as the row key.
            var createQuery = "INSERT INTO AssignedStudent(StudentUserPair, StudentCaseId, PortalUserId, FirstName, LastName, StudentCode, BatchKey, Selected)" +
                               "VALUES(?, ?, ?, ?, ?, ?, ?, ?)";

            AppSingleton.Repository.BatchQuery(createQuery, student.StudentUserPair,
                                               student.StudentCaseId,
                                               student.PortalUserId,
                                               student.FirstName,
                                               student.LastName,
                                               student.StudentCode,
                                               student.BatchKey,
                                               student.Selected);
        }

        public void UpdateSelectedStudent(bool selected, string studentPair)
        {
            // This is the only statement that changes Selected. Update leaves the flag as it is,
            // so selection state survives a refresh of a student's name or code.
            var updateQuery = @"UPDATE AssignedStudent set Selected = ? WHERE StudentUserPair = ?";

            AppSingleton.Repository.BatchQuery(updateQuery, selected,
                                               studentPair);
        }

        public void Update(AssignedStudent student)
        {
            // Updates only the name, code and BatchKey. StudentCaseId, PortalUserId and Selected
            // stay as they were. When no row has the given StudentUserPair, nothing is updated and
            // no error is raised.
            var updateQuery = @"UPDATE AssignedStudent set FirstName = ?, LastName = ?, StudentCode = ?, BatchKey = ?  WHERE StudentUserPair = ?";

            AppSingleton.Repository.BatchQuery(updateQuery, student.FirstName,
                                               student.LastName,
                                               student.StudentCode,
                                               student.BatchKey,
                                               student.StudentUserPair);
        }

        public void Delete(string studentUserPair)
        {
            try
            {
                var deleteQuery = "delete from AssignedStudent where StudentUserPair = ?";

                AppSingleton.Repository.BatchQuery(deleteQuery, studentUserPair);
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error deleting student");
            }
        }

        public int RealmCount()
        {
            try
            {
                // The Realm instance is disposed after Count returns. A logged failure also yields
                // 0, the same value as an empty store.
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<RealmDomain.AssignedStudent>().Count();
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "AssignedStudent log count failed");
            }
            return 0;
        }

        public int SQLCount()
        {
            // Counts from the SQL side, so the result can be compared with RealmCount for the same
            // data.
            return AppSingleton.Repository.GetAssignedCount();
        }

        public IQueryable<RealmDomain.AssignedStudent> GetAll()
        {
            // The query is lazy. It is evaluated against the Realm instance opened here when the
            // caller enumerates or filters it.
            return Realm.GetInstance(config).All<RealmDomain.AssignedStudent>();
        }

        public List<RealmDomain.AssignedStudent> GetUserAssignedStudents(Guid userId)
        {
            try
            {
                // The Guid becomes a string before the predicate, so the Realm query compares
                // PortalUserId with a plain string value. ToList then runs the query once and
                // returns a list of the matches.
                var portalUserId = userId.ToString();
                var students = Realm.GetInstance(config).All<RealmDomain.AssignedStudent>().Where(x => x.PortalUserId == portalUserId)
                               .ToList();

                return students;
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Error retrieving assigned students");
            }

            // Reached only after a logged failure, so callers get an empty list instead of null.
            return new List<RealmDomain.AssignedStudent>();
        }

        public void Save(RealmDomain.AssignedStudent assignedStudent)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // The true argument makes this an upsert by primary key. Saving a student
                        // whose key already exists replaces the stored object.
                        realm.Add(assignedStudent, true);
                    });
                }
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error saving assigned student");
            }
        }

        public RealmDomain.AssignedStudent GetById(string id)
        {
            try
            {
                // Primary-key lookup. It returns null both when the key is absent and after a
                // logged exception.
                return Realm.GetInstance(config).Find<RealmDomain.AssignedStudent>(id);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Error retrieving AssignedStudent");
            }

            return null;
        }

        public void Delete(RealmDomain.AssignedStudent assignedStudent)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // The removal has to run inside Write, because Realm rejects changes made
                        // outside a write transaction.
                        realm.Remove(assignedStudent);
                    });
                }
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error removing Assigned Student");
            }
        }
    }
}
