/*
 * Builds the sorted rows of one user's student sync list, all at construction. It reads three
 * things through the unit of work: the students on the device, the user's sync queue entries and
 * the user's assigned students. Each assigned student with a usable case id becomes one
 * SyncRowViewModel, whose state comes from whether its id is on the device and whether a queue
 * entry exists for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Shared.Enums;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// The students assigned to a user, each marked when it is on the device, still downloading, or
    /// synced (with the date of its last sync).
    /// </summary>
    public class StudentSyncViewModel
    {
        /// <summary>
        /// Two-digit month, day and four-digit year, then 12-hour time with an AM/PM designator.
        /// </summary>
        private const string LastSyncDateFormat = "MM/dd/yyyy hh:mm tt";

        public StudentSyncViewModel(IUnitOfWork unitOfWork, Guid userId)
        {
            var onDevice = unitOfWork.UserStudentRepository.GetStudentsByUserId(userId);
            var queued = unitOfWork.StudentSyncQueueRepository.GetAllStudentSyncQueues(userId);

            // Assigned students are grouped by StudentCaseId and the first of each group is kept;
            // any case id that does not parse as a Guid is dropped, so the Guid.Parse below cannot
            // throw.
            Students = unitOfWork.AssignedStudentRepository.GetUserAssignedStudents(userId)
                .GroupBy(x => x.StudentCaseId)
                .Select(x => x.First())
                .Where(x => Guid.TryParse(x.StudentCaseId, out _))
                .Select(x =>
                {
                    var id = Guid.Parse(x.StudentCaseId);
                    var queue = queued.FirstOrDefault(q => q.StudentId == id);
                    // One sync log lookup per row; a student never synced gets "N/A" instead of a
                    // date.
                    var lastSync = unitOfWork.SyncLogRepository.GetLastSyncDate(id, SyncLogType.Student);
                    // If the student is on the device and still queued, it is selected but not
                    // complete, with Progress 0 and Message set to the queue status name. If it is
                    // only queued, it is selected and incomplete. If it is neither, it is
                    // unselected with an empty message.
                    var selected = onDevice.Contains(id) || queue != null;
                    var complete = onDevice.Contains(id) && queue == null;

                    return new SyncRowViewModel
                    {
                        StudentCaseId = id,
                        StudentName = x.StudentNameOrCode(),
                        Selected = selected,
                        IsComplete = complete,
                        Progress = complete ? 100 : 0,
                        LastSyncDate = lastSync.HasValue ? $"Last Sync: {lastSync.Value.ToString(LastSyncDateFormat)}" : "N/A",
                        Message = queue == null ? string.Empty : ((StudentSyncStatus)queue.Status).ToString()
                    };
                })
                .OrderBy(x => x.StudentName)
                .ToList();
        }

        public IList<SyncRowViewModel> Students { get; }
    }
}
