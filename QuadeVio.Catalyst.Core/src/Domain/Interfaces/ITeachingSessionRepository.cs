/*
 * Declares listing the open teaching sessions of one user for one student case.
 */
using QuadeVio.Catalyst.RealmDomain;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ITeachingSessionRepository
    {
        IList<TeachingSessions> GetOpenTeachingSessionsForStudent(Guid userId, Guid studentCaseId);
    }
}
