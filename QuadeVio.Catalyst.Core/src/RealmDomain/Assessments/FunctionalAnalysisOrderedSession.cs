/*
 * Stores one ordered session of a functional analysis as a Realm object. Each referenced id is
 * kept as a Guid converted to a string so Realm can persist and query it. The full constructor
 * converts and copies every value, while Realm uses the parameterless constructor when it reads
 * objects back.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.Assessments
{
    // A child record of a FunctionalAnalysis
    [Preserve(AllMembers = true, Conditional = false)]
    public class FunctionalAnalysisOrderedSession : RealmObject
    {
        public FunctionalAnalysisOrderedSession(Guid orderedSessionId, Guid studentCaseId, Guid functionalAnalysisId, Guid conditionId, int sequence, Guid? identifier, string note, DateTimeOffset? dateCompleted, DateTimeOffset dateLastUpdated, bool isDeleted)
        {
            OrderedSessionId = orderedSessionId.ToString();
            StudentCaseId = studentCaseId.ToString();
            FunctionalAnalysisId = functionalAnalysisId.ToString();
            ConditionId = conditionId.ToString();
            Sequence = sequence;
            // A null identifier becomes an empty string here, because calling ToString on an empty
            // nullable Guid returns "" rather than null.
            Identifier = identifier.ToString();
            Note = note;
            DateCompleted = dateCompleted;
            DateLastUpdated = dateLastUpdated;
            IsDeleted = isDeleted;
        }

        // parameterless constructor is needed for the Realm framework
        [Preserve]
        public FunctionalAnalysisOrderedSession() { }


        [Preserve]
        [PrimaryKey]
        public string OrderedSessionId { get; set; }

        /// <summary>
        /// The constructor sets only StudentCaseId, not this link, so the related Student has to be
        /// assigned separately.
        /// </summary>
        [Preserve]
        public Student StudentCase { get; set; }

        [Preserve]
        public string StudentCaseId { get; set; }

        /// <summary>
        /// The constructor does not set this link either; it fills only FunctionalAnalysisId from
        /// its argument.
        /// </summary>
        [Preserve]
        public FunctionalAnalysis FunctionalAnalysis { get; set; }

        [Preserve]
        public string FunctionalAnalysisId { get; set; }

        [Preserve]
        public string ConditionId { get; set; }

        [Preserve]
        public int Sequence { get; set; }

        [Preserve]
        public string Identifier { get; set; }

        [Preserve]
        public string Note { get; set; }

        [Preserve]
        public DateTimeOffset? DateCompleted { get; set; }

        [Preserve]
        public DateTimeOffset DateLastUpdated { get; set; }

        [Preserve]
        public bool IsDeleted { get; set; }
    }
}
