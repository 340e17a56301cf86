/*
 * Captures one interval of a behavior during an analysis condition, with every time supplied by
 * the caller rather than read from the clock.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordFADataPoint : BaseCommand, ICommand
    {
        public Guid FunctionalAnalysisDataId { get; private set; }
        public Guid FunctionalAnalysisId { get; private set; }
        public Guid ConditionId { get; private set; }
        public Guid BehaviorId { get; private set; }
        public Guid? LocationId { get; private set; }
        public Guid? TherapistId { get; private set; }
        public Guid Identifier { get; private set; }
        public DateTime TimeStamp { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        public RecordFADataPoint(Guid functionalAnalysisDataId, Guid functionalAnalysisId, Guid conditionId, Guid behaviorId, Guid therapistId, Guid identifier, DateTime startTime, DateTime endTime, Guid? locationId, DateTime timestamp)
        {
            FunctionalAnalysisDataId = functionalAnalysisDataId;
            FunctionalAnalysisId = functionalAnalysisId;
            ConditionId = conditionId;
            BehaviorId = behaviorId;
            // The parameter is a plain Guid, so the nullable property always holds a value after
            // construction.
            TherapistId = therapistId;
            Identifier = identifier;
            TimeStamp = timestamp;
            StartTime = startTime;
            EndTime = endTime;
            LocationId = locationId;
        }

        /// <summary>
        /// Three ids must be non-empty, and EndTime must be strictly after StartTime: a start of
        /// 10:00:00 with an end of 10:00:00 throws, while an end of 10:00:01 passes.
        /// FunctionalAnalysisDataId, Identifier and TherapistId are not checked.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(FunctionalAnalysisId);
            ValidateGuid(ConditionId);
            ValidateGuid(BehaviorId);
            ValidateGreaterThan(EndTime, StartTime);
        }
    }
}
