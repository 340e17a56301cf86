/*
 * Carries the ids and message for cancelling a session; every value comes from the caller and
 * cannot change after construction.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class CancelFASession : BaseCommand, ICommand
    {
        public Guid CanceledSessionId { get; private set; }
        public Guid FunctionalAnalysisId { get; private set; }
        public Guid ConditionId { get; private set; }
        public Guid Identifier { get; private set; }
        public string ExceptionMessage { get; private set; }
        public DateTime TimeStamp { get; private set; }

        public CancelFASession(Guid canceledSessionId, Guid functionalAnalysisId, Guid conditionId, Guid identifier, string exceptionMessage, DateTime timestamp)
        {
            CanceledSessionId = canceledSessionId;
            FunctionalAnalysisId = functionalAnalysisId;
            ConditionId = conditionId;
            Identifier = identifier;
            ExceptionMessage = exceptionMessage;
            TimeStamp = timestamp;
        }

        /// <summary>
        /// Rejects an empty Guid in any of the four ids and a null or empty ExceptionMessage, but
        /// does not check TimeStamp. The first failing check throws, so later checks are not
        /// reached.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(CanceledSessionId);
            ValidateGuid(FunctionalAnalysisId);
            ValidateGuid(ConditionId);
            ValidateGuid(Identifier);
            ValidateString(ExceptionMessage);
        }
    }
}
