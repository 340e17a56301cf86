/*
 * Declares how the links between users and students are kept: listing a user's student ids, adding
 * and removing one link, and removing a user.
 */
using QuadeVio.Catalyst.Core.Domain;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Core.Interfaces
{
    public interface IUserStudentRepository
    {
        List<Guid> GetStudentsByUserId(Guid userId);
        bool AddStudentToUserId(UserStudent userStudent);
        bool RemoveUser(Guid userId);
        void RemoveStudentFromUser(UserStudent userStudent);
    }
}
