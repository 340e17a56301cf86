/*
 * String names for the kinds of stored entity, one public const per kind, each value spelled
 * exactly like its field name. As consts they are compiled into calling code, so a changed value
 * reaches other assemblies only after they are rebuilt.
 */
namespace QuadeVio.Catalyst.Shared
{
    public class EntityName
    {
        public const string Organization = "Organization";

        public const string User = "User";

        public const string AssignedStudent = "AssignedStudent";

        public const string SecurityPolicy = "SecurityPolicy";

        public const string Forms = "Forms";

        public const string SoapNoteTemplate = "SoapNoteTemplate";

        public const string FormResponses = "FormResponses";

        public const string FormEntries = "FormEntries";

        public const string FormEntryParameters = "FormEntryParameters";

        public const string Condition = "Condition";

        public const string PromptCode = "PromptCode";

        public const string Document = "Document";

        public const string Note = "Note";

        public const string Reminder = "Reminder";

        public const string PartialIntervalSession = "PartialIntervalSession";

        public const string Antecedent = "Antecedent";

        public const string Consequence = "Consequence";

        public const string Location = "Location";

        public const string Step = "Step";

        /// <summary>
        /// A separate name from FunctionalAnalysis below; the value matches the field name letter
        /// for letter.
        /// </summary>
        public const string FuntionalAnalysisOrderedSession = "FuntionalAnalysisOrderedSession";

        public const string FunctionalAnalysis = "FunctionalAnalysis";

        public const string Preference = "Preference";

        public const string PromptScheduleCode = "PromptScheduleCode";

        public const string IntervalSchedule = "IntervalSchedule";

        public const string SoapNoteResponse = "SoapNoteResponse";

        public const string SessionGroupAssignment = "SessionGroupAssignment";

        public const string Target = "Target";

        public const string TargetNote = "TargetNote";

        public const string FormResponseAnswers = "FormResponseAnswers";

        public const string PreferenceItem = "PreferenceItem";

        public const string TeachingSessions = "TeachingSessions";

        public const string SessionGroup = "SessionGroup";

        public const string Behavior = "Behavior";

        public const string Student = "Student";
    }
}
