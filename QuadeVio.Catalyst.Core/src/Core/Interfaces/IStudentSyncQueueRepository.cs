/*
 * Declares operations on the per-student sync queue. Every member except ClearSyncQueue takes a
 * user id, so queue reads and changes are scoped to one user.
 */
using QuadeVio.Catalyst.Core.Domain;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Core.Interfaces
{
    public interface IStudentSyncQueueRepository
    {
        bool CreateStudentSyncQueue(StudentSyncQueue studentSyncQueue);

        bool RemoveStudentSyncQueue(Guid studentId, Guid userId);
        int StudentSyncQueueCount(Guid userId);
        List<StudentSyncQueue> GetAllStudentSyncQueues(Guid userId);
        StudentSyncQueue GetStudentSyncQueueByStudentId(Guid studentId, Guid userId);
        /// <summary>
        /// Changes only the integer Status of the student's entry.
        /// </summary>
        void UpdateStatusStudentSyncQueue(Guid studentId, int status, Guid userId);
        /// <summary>
        /// Selects the entries whose Status equals the given value.
        /// </summary>
        List<StudentSyncQueue> GetStudentSyncQueue(int status, Guid userId);
        /// <summary>
        /// Unlike the other members, this takes no user id.
        /// </summary>
        void ClearSyncQueue();
    }
}
