/*
 * Passes every student sync queue operation through to the shared AppSingleton.Repository, adding
 * no logic or error handling of its own, so exceptions from the underlying store reach the caller.
 * Entries are addressed by student id and user id together, and the status is a plain int passed
 * along unchanged.
 */
using System;
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Core.Interfaces;
using System.Collections.Generic;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class StudentSyncQueueRepository : IStudentSyncQueueRepository
    {
        public bool CreateStudentSyncQueue(StudentSyncQueue studentSyncQueue)
        {
            // Returns whatever Session.Insert reports for the new entry.
            return AppSingleton.Repository.Session.Insert(studentSyncQueue);
        }

        public bool RemoveStudentSyncQueue(Guid studentId, Guid userId)
        {
            // True is returned whatever the removal did, including when no entry matched.
            AppSingleton.Repository.RemoveStudentSyncQueue(studentId, userId);
            return true;
        }

        public int StudentSyncQueueCount(Guid userId)
        {
            return AppSingleton.Repository.StudentSyncQueueCount(userId);
        }

        public List<StudentSyncQueue> GetAllStudentSyncQueues(Guid userId)
        {
            return AppSingleton.Repository.GetStudentSyncQueueByUserId(userId);
        }

        public StudentSyncQueue GetStudentSyncQueueByStudentId(Guid studentId, Guid userId)
        {
            return AppSingleton.Repository.GetStudentSyncQueueByStudentId(studentId, userId);
        }

        public void UpdateStatusStudentSyncQueue(Guid studentId, int status, Guid userId)
        {
            AppSingleton.Repository.UpdateStatusStudentSyncQueue(studentId, status, userId);
        }

        public List<StudentSyncQueue> GetStudentSyncQueue(int status, Guid userId)
        {
            return AppSingleton.Repository.GetStudentsByStatus(status, userId);
        }

        public void ClearSyncQueue()
        {
            AppSingleton.Repository.ClearSyncQueue();
        }
    }
}
