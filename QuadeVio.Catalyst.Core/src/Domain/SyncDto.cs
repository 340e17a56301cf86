/*
 * Carries one sync payload: an optional organization, one list for each synced entity type, the
 * last sync date and a version number. The constructor starts every list empty, so a new instance
 * reports nothing to sync until a list is filled or Organization is set. HasAny checks whether
 * anything is present, and Organizations exposes the single organization in list form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Domain.FormBuilder;

namespace QuadeVio.Catalyst.Domain
{
    public class SyncDto
    {
        public Organization Organization { get; set; }
        /// <summary>
        /// These properties are typed as IList, so any list implementation can be assigned; the
        /// constructor fills them with List&lt;T&gt;, which supports adding items directly.
        /// </summary>
        public IList<Student> Students { get; set; }
        public IList<Document> Documents { get; set; } 
        public IList<User> Users { get; set; }
        public IList<Target> Targets { get; set; }
        public IList<Behavior> Behaviors { get; set; }
        public IList<SessionGroup> SessionGroups { get; set; }
        public IList<SessionGroupAssignment> SessionGroupAssignments { get; set; }
        public IList<Antecedent> Antecedents { get; set; }
        public IList<Consequence> Consequences { get; set; }
        public IList<Location> Locations { get; set; }
        public IList<Step> Steps { get; set; }        
        public IList<Note> Notes { get; set; }
        public IList<SecurityPolicy> SecurityPolicy { get; set; }                 
        /// <summary>
        /// HasAny does not look at LastSyncDate or CurrentVersion, so a payload that sets only
        /// these still counts as empty.
        /// </summary>
        public DateTime LastSyncDate { get; set; }
        public IList<PromptCode> PromptCodes { get; set; }
        public IList<PromptScheduleCode> PromptScheduleCodes { get; set; }
        public IList<DiagnosticCommand> DiagnosticCommands { get; set; }
        public IList<Condition> Conditions { get; set; }
        /// <summary>
        /// Sessions holds FuntionalAnalysisOrderedSession items from the Assessments namespace and
        /// is separate from TeachingSessions below.
        /// </summary>
        public IList<QuadeVio.Catalyst.Domain.Assessments.FunctionalAnalysis> FunctionalAnalysis { get; set; }
        public IList<QuadeVio.Catalyst.Domain.Assessments.FuntionalAnalysisOrderedSession> Sessions { get; set; }
        public IList<IntervalSchedule> IntervalScheduleItems { get; set; }
        public IList<Reminder> Reminders { get; set; }
        public IList<Preference> Preferences { get; set; }
        public IList<PreferenceItem> PreferenceItems { get; set; }
        public IList<TargetNote> TargetNotes { get; set; } 

        /// <summary>
        /// Form builder collections come from the FormBuilder namespace. HasAny checks them like
        /// every other list, so a single form response or answer is enough to make the payload
        /// non-empty.
        /// </summary>
        public IList<Forms> Forms { get; set; }
        public IList<FormEntries> FormEntries { get; set; }
        public IList<FormResponses> FormResponses { get; set; }
        public IList<FormResponseAnswers> FormResponseAnswers { get; set; }
        public IList<FormEntryParameters> FormEntryParameters { get; set; }
        public IList<TeachingSessions> TeachingSessions { get; set; }
        public IList<SoapNoteTemplates> SoapNoteTemplates { get; set; }
        public IList<Service> Services { get; set; }        
        public IList<ServiceLocation> ServiceLocations { get; set; }


        
        public int CurrentVersion { get; set; }

        /// <summary>
        /// Builds a new array on every read, holding zero or one element. Arrays are fixed-size, so
        /// calling Add or Remove through this IList throws NotSupportedException.
        /// </summary>
        public IList<Organization> Organizations => Organization != null ? new [] { Organization } : new Organization[]{};
        /// <summary>
        /// All 33 list properties are set to empty lists here. HasAny depends on this, because most
        /// of its checks call Any() without first testing for null.
        /// </summary>
        public SyncDto()
        {
            Targets = new List<Target>();
            Behaviors = new List<Behavior>();
            DiagnosticCommands = new List<DiagnosticCommand>();
            SessionGroups = new List<SessionGroup>();
            SessionGroupAssignments = new List<SessionGroupAssignment>();
            Students = new List<Student>();
            Users = new List<User>();
            Antecedents = new List<Antecedent>();
            Consequences = new List<Consequence>();
            Locations = new List<Location>();
            Steps = new List<Step>();
            Notes = new List<Note>();
            PromptCodes = new List<PromptCode>();
            PromptScheduleCodes = new List<PromptScheduleCode>();
            SecurityPolicy = new List<SecurityPolicy>();
            Documents = new List<Document>();
            Conditions = new List<Condition>();
            FunctionalAnalysis = new List<QuadeVio.Catalyst.Domain.Assessments.FunctionalAnalysis>();
            Sessions = new List<QuadeVio.Catalyst.Domain.Assessments.FuntionalAnalysisOrderedSession>();
            Reminders = new List<Reminder>();
            IntervalScheduleItems = new List<IntervalSchedule>();
            Preferences = new List<QuadeVio.Catalyst.Domain.Assessments.Preference>();
            PreferenceItems = new List<QuadeVio.Catalyst.Domain.Assessments.PreferenceItem>();
            TargetNotes = new List<TargetNote>();
            Forms = new List<QuadeVio.Catalyst.Domain.FormBuilder.Forms>();
            FormEntries = new List<FormEntries>();
            FormEntryParameters = new List<FormEntryParameters>();
            FormResponses = new List<QuadeVio.Catalyst.Domain.FormBuilder.FormResponses>();
            FormResponseAnswers = new List<FormResponseAnswers>();
            TeachingSessions = new List<TeachingSessions>();
            SoapNoteTemplates = new List<SoapNoteTemplates>();
            Services = new List<Service>();
            ServiceLocations = new List<ServiceLocation>();
        }

        /// <summary>
        /// Returns true when Organization is set or when any of the 33 lists has at least one item.
        /// </summary>
        public bool HasAny()
        {
            // The checks run in order and return on the first hit. Only SecurityPolicy and
            // PromptScheduleCodes are tested for null, so every other list must be non-null before
            // this is called, or Any() throws ArgumentNullException.
            if (SecurityPolicy != null && SecurityPolicy.Any()) return true;
            if (PromptCodes.Any()) return true;
            if (PromptScheduleCodes != null && PromptScheduleCodes.Any()) return true;
            // An organization alone is enough to count as data, even when every list is empty.
            if (Organization != null) return true;
            if (Students.Any()) return true;
            if (Users.Any()) return true;
            if (SessionGroups.Any()) return true;
            if (Targets.Any()) return true;
            if (Behaviors.Any()) return true;
            if (SessionGroupAssignments.Any()) return true;
            if (Antecedents.Any()) return true;
            if (Consequences.Any()) return true;
            if (Locations.Any()) return true;
            if (Steps.Any()) return true;
            if (DiagnosticCommands.Any()) return true;
            if (Notes.Any()) return true;
            if (Documents.Any()) return true;
            if (Conditions.Any()) return true;
            if (FunctionalAnalysis.Any()) return true;
            if (Sessions.Any()) return true;
            if (Reminders.Any()) return true;
            if (Preferences.Any()) return true;
            if (PreferenceItems.Any()) return true;
            if (IntervalScheduleItems.Any()) return true;
            if (TargetNotes.Any()) return true;
            if (Forms.Any()) return true;
            if (FormEntries.Any()) return true;
            if (FormEntryParameters.Any()) return true;
            if (FormResponses.Any()) return true;
            if (FormResponseAnswers.Any()) return true;
            if (TeachingSessions.Any()) return true;
            if (SoapNoteTemplates.Any()) return true;
            if (ServiceLocations.Any()) return true;
            if (Services.Any()) return true;

            // Reached only when Organization is null and every list is empty, which is the result
            // for a freshly constructed instance.
            return false;
        }
    }
}
