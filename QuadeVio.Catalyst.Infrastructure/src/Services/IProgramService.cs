using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IProgramService
    {
        /// <summary>
        /// Sets and enables all the accesible programs for the current instance
        /// </summary>
        /// <param name="studentCaseId">Student case identifier.</param>
        /// <param name="sessionGroup">Session group.</param>
        Dictionary<string,bool> GetPrograms(Guid studentCaseId, SessionGroup sessionGroup, SessionKind sessionKind);
    }
}
