/*
 * Fetches the students a portal user can access in an organization from the selective-sync
 * endpoint and mirrors them into two local stores, one reached through the SQL repository session
 * and one built from Realm domain objects. GetStudentAsync builds the request URI from the
 * caller's token and an updated ticks value, blocks on the request, then runs the SQL diff before
 * the Realm diff. Each diff deletes locally stored students whose StudentCaseId is missing from
 * the response and then writes every returned student. A null or empty response leaves both stores
 * untouched, and any exception is logged and turned into a false result.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using RealmDomain = QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// The unit of work goes to the base class and is also kept here for repository access.
    /// </summary>
    public class AccessibleStudentClient : BaseClient
    {
        IRequestProvider requestProvider;
        IUnitOfWork unitOfWork;
        IAuthTokenService authTokenService;

        /// <summary>
        /// The configured API endpoint comes before this prefix, and the organization id, user id
        /// and accessiblestudents segment come after it.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public AccessibleStudentClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// Blocks synchronously on the request and returns true only after both stores have been
        /// written; ticks is sent as the updated query parameter.
        /// </summary>
        public bool GetStudentAsync(Guid organizationId, Guid userId, string token, long ticks)
        {
            try
            {
                string uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/user/{userId}/accessiblestudents?updated={ticks}";

                var data = requestProvider.GetAsync<List<AccessibleStudentModel>>(uri, token).GetAwaiter().GetResult();

                DebugLog("GetStudentAsync", uri, data.Count, "Students");
                // SQL is written first, so if it throws, the Realm save is skipped and the method
                // returns false.
                SaveDiffSQL(data, organizationId, userId);
                SaveDiffRealm(data, organizationId, userId);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error syncing accessible students");
                return false;
            }
        }


        /// <summary>
        /// Save the unassigned and assigned students based on the API response
        /// </summary>
        private void SaveDiffSQL(List<AccessibleStudentModel> students, Guid organizationId, Guid userId)
        {
            // An empty response counts as no data, so nothing is deleted even when the user
            // already has students stored.
            if (students == null || students.Count == 0)
                return;

            var studentIds = AppSingleton.Repository.GetAllAccessibleStudents(userId).ToList();

            // With nothing stored for this user there is nothing to remove, so the response is
            // inserted directly.
            if (studentIds == null || studentIds.Count == 0)
            {
                //Insert new students
                SaveSQL(students);
                return;
            }

            var oldStudentIds = studentIds.Select(x => x.StudentCaseId).ToList();
            var newStudentIds = students.Select(x => x.StudentCaseId).ToList();


            // These are ids stored locally but no longer returned. For example, stored {A,B,C} and
            // received {B,C,D} gives {A}, which is deleted before the upsert adds D.
            var diffUserGroupIds = oldStudentIds.Except(newStudentIds).ToList();

            foreach (var id in diffUserGroupIds)
            {
                var assignedStudent = AppSingleton.Repository.GetAccessibleStudent(id);
                unitOfWork.AssignedStudentRepository.Delete(assignedStudent.StudentUserPair);
            }

            SaveSQL(students);
        }

        private void SaveSQL(List<AccessibleStudentModel> students)
        {
            if (students == null)
                return;

            // Counts the items so that only the first student in response order gets flagged as
            // selected.
            int selectCounter = 0;
            foreach (var item in students)
            {
                selectCounter++;
                // The key is StudentCaseId followed by PortalUserId, each as 32 hex digits without
                // hyphens, and it is used as the identifier for the Session lookup and the new
                // row.
                string pair = item.StudentCaseId.ToString("N") + item.PortalUserId.ToString("N");
                var assignedStudent = AppSingleton.Repository.Session.Get<AssignedStudent>(pair);
                if (assignedStudent == null)
                {

                    // New rows start unselected, and the first item of the response is selected
                    // after this step.
                    var assigned = new AssignedStudent()
                    {
                        StudentUserPair = pair,
                        StudentCaseId = item.StudentCaseId,
                        FirstName = item.FirstName,
                        LastName = item.LastName,
                        PortalUserId = item.PortalUserId,
                        StudentCode = item.StudentCode,
                        BatchKey = item.BatchKey,
                        Selected = false
                    };
                    unitOfWork.AssignedStudentRepository.Create(assigned);
                }
                else
                {
                    // Existing rows keep their Selected flag, and only the descriptive fields and
                    // portal user are refreshed.
                    assignedStudent.FirstName = item.FirstName;
                    assignedStudent.LastName = item.LastName;
                    assignedStudent.StudentCode = item.StudentCode;
                    assignedStudent.PortalUserId = item.PortalUserId;
                    assignedStudent.BatchKey = item.BatchKey;
                    unitOfWork.AssignedStudentRepository.Update(assignedStudent);
                }

                //The first student must be marked as selected
                if (selectCounter == 1)
                    unitOfWork.AssignedStudentRepository.UpdateSelectedStudent(true, pair);
            }
        }


        /// <summary>
        /// Save the unassigned and assigned students based on the API response
        /// </summary>
        private void SaveDiffRealm(List<AccessibleStudentModel> students, Guid organizationId, Guid userId)
        {
            if (students == null || students.Count == 0)
                return;

            // Realm records are read per user through the unit of work, separately from the SQL
            // listing.
            var realmAssignedStudents = unitOfWork.AssignedStudentRepository.GetUserAssignedStudents(userId);

            if (realmAssignedStudents == null || realmAssignedStudents.Count == 0)
            {
                //Insert new students
                SaveStudentsRealm(students);
                return;
            }
 
            var oldAssStudentCaseIdsList = realmAssignedStudents.Select(x => x.StudentCaseId).ToList();
            // Case ids are converted to strings so that Except compares the same type as the Realm
            // records' StudentCaseId.
            var newAssStudentCaseIdsList = students.Select(x => x.StudentCaseId.ToString()).ToList();


            var diffUserGroupIds = oldAssStudentCaseIdsList.Except(newAssStudentCaseIdsList).ToList();

            foreach (var id in diffUserGroupIds)
            {
                // The Realm key is the case id string followed by the user id in default Guid
                // format, then trimmed.
                string studentUserPair = (id + userId.ToString()).Trim();
                var stduentassignment = unitOfWork.AssignedStudentRepository.GetById(studentUserPair);
                unitOfWork.AssignedStudentRepository.Delete(stduentassignment);
            }

            SaveStudentsRealm(students);
        }

        private void SaveStudentsRealm(List<AccessibleStudentModel> students)
        {
            

            foreach (var item in students)
            {
                // BatchKey is stored as its string form, and every returned student is passed to
                // Save whether or not it already exists.
                var realmAssignedStudent = new RealmDomain.AssignedStudent(item.StudentCaseId, item.PortalUserId, item.FirstName, item.LastName, item.StudentCode, item.BatchKey.ToString());
                unitOfWork.AssignedStudentRepository.Save(realmAssignedStudent);
            }
        }

    }
}
