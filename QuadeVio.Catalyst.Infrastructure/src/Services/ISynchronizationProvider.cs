/*
 * Gathers one client or service for each kind of synchronized data behind a single object, so sync
 * code can reach every one from the same place. The kinds include users, organizations, forms,
 * notes, targets, sessions, preferences and videos. Each member is a get-only property typed as a
 * concrete class, not an interface, so implementations and callers are bound to those classes.
 */
using QuadeVio.Catalyst.Infrastructure.Clients;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface ISynchronizationProvider
    {
        UserClient UserClient { get; }
        /// <summary>
        /// Named as a service even though its type is OrganizationClient; AccessibleStudentService
        /// follows the same pattern.
        /// </summary>
        OrganizationClient OrganizationService { get; }
        SoapNoteTemplateClient TemplateClient { get; }
        AccessibleStudentClient AccessibleStudentService { get; }
        FormClient FormClient { get; }
        SecurityPolicyClient PolicyClient { get; }
        PromptCodeClient PromptCodeClient { get; }
        PromptScheduleCodeClient PromptScheduleCodeClient { get; }
        FormEntryClient FormEntryClient { get; }
        FormEntryParameterClient FormEntryParameterClient { get; }
        /// <summary>
        /// Video saving is reached through this class alongside the clients, not through
        /// ISaveVideoService.
        /// </summary>
        SaveVideoService SaveVideoService { get; }
        ConditionClient ConditionClient { get;}
        StudentClient StudentClient { get; }
        NoteClient NoteClient { get; }
        ReminderClient ReminderClient { get; }
        BehaviorClient BehaviorClient { get; }
        AntecedentClient AntecedentClient { get; }
        ConsequenceClient ConsequenceClient { get; }
        LocationClient LocationClient { get; }
        DocumentClient DocumentClient { get; }
        SessionGroupClient SessionGroupClient { get; }
        SessionGroupAssignmentClient SessionGroupAssignmentClient { get; }
        TargetClient TargetClient { get; }
        TargetNoteClient TargetNoteClient { get; }
        StepClient StepClient { get; }
        SoapNoteResponseClient SoapNoteResponseClient { get; }
        FormResponseAnswerClient FormResponseAnswerClient { get; }
        IntervalScheduleClient IntervalScheduleClient { get; }
        FunctionalAnalsysisClient FunctionalAnalysisClient { get; }
        FaOrderedSessionClient FaOrderedSessionClient { get; }
        PreferenceClient PreferenceClient { get; }
        PreferenceItemClient PreferenceItemClient { get; }
        TeachingSessionClient TeachingSessionClient { get; }

    }
}
