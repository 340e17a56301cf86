/*
 * Manages user-to-student links stored through AppSingleton.Repository. A link is added only if an
 * equal one is not already in that user's list, and links are removed one at a time or all at once
 * for a user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Core.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class UserStudentRepository : IUserStudentRepository
    {
        public bool AddStudentToUserId(UserStudent userStudent)
        {
            // The duplicate check uses Contains, which compares with UserStudent's Equals, so what
            // counts as already present depends on how that type defines equality. A duplicate
            // returns false and inserts nothing.
            if (IsStudentPresentForUserId(userStudent))
            {
                return false;
            }

            return AppSingleton.Repository.Session.Insert(userStudent);
        }

        private bool IsStudentPresentForUserId(UserStudent userStudent)
        {
            return AppSingleton.Repository.GetStudentUsersByUserId(userStudent.UserId).Contains(userStudent);
        }

        public List<Guid> GetStudentsByUserId(Guid userId)
        {
            return AppSingleton.Repository.GetStudentUsersByUserId(userId).Select(x => x.StudentId).ToList();
        }

        public void RemoveStudentFromUser(UserStudent userStudent)
        {
            AppSingleton.Repository.DeleteStudentUser(userStudent);
        }

        public void RemoveStudentFromUser(string userId, string studentId)
        {
            AppSingleton.Repository.DeleteStudentUser(userId, studentId);
        }

        public bool RemoveUser(Guid userId)
        {
            AppSingleton.Repository.RemoveAllStudentsForUser(userId);
            // Always returns true; the outcome of RemoveAllStudentsForUser is not checked.
            return true;
        }
    }
}
