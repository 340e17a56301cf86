
/*
 * Gathers every repository the infrastructure uses behind one object, so a caller can reach any of
 * them through a single dependency instead of constructing each one. Every member is a get-only
 * property typed as a concrete repository class, so an implementation or test double must supply
 * those exact classes. The interface says nothing about lifetime, so whether a property returns a
 * shared instance or a new one each time is left to the implementation.
 */
namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public interface IUnitOfWork
    {
        TargetRepository TargetRepository { get; }
        AssignedStudentRepository AssignedStudentRepository { get; }
        PartialIntervalSessionRepository PartialIntervalSessionRepository { get; }
        BehaviorRepository BehaviorRepository { get; }
        ReminderRepository ReminderRepository { get; }
        /// <summary>
        /// The property is spelled FaOrderedSessionRepository, while its type uses the capitalised
        /// FAOrderedSessionRepository.
        /// </summary>
        FAOrderedSessionRepository FaOrderedSessionRepository { get; }
        SessionGroupAssignmentRepository SessionGroupAssignmentRepository { get; }
        IntervalScheduleRepository IntervalScheduleRepository { get; }
        TeachingSessionsRepository TeachingSessionRepository { get; }
        PromptScheduleCodeRepository PromptScheduleCodeRepository { get; }
        UserRegistrationRepository UserRegistrationRepository { get; }
        TargetNoteRepository TargetNoteRepository { get; }
        ConsequenceRepository ConsequenceRepository { get; }
        AntecedentRepository AntecedentRepository { get; }
        SessionGroupRepository SessionGroupRepository { get; }
        StepRepository StepRepository { get; }
        FormResponseRepository FormResponseRepository { get; }
        VideoRepository VideoRepository { get; }
        LocationRepository LocationRepository { get; }
        FunctionalAnalysisRepository FunctionalAnalysisRepository { get; }
        /// <summary>
        /// The property name and the type name differ here: VideoLogRepository returns a
        /// VideoTransmissionLogRepository.
        /// </summary>
        VideoTransmissionLogRepository VideoLogRepository { get; }
        DocumentRepository DocumentRepository { get; }
        OrganizationRepository OrganizationRepository { get; }
        RegistrationRepository RegistrationRepository { get; }
        PreferenceItemRepository PreferenceItemRepository { get; }
        PreferenceRepository PreferenceRepository { get; }
        PromptCodeRepository PromptCodeRepository { get; }
        FormsRepository FormsRepository { get; }
        SecurityPolicyRepository SecurityPolicyRepository { get; }
        SiteRepository SiteRepository { get; }
        ConditionRepository ConditionRepository { get; }
        FormEntryRepository FormEntryRepository { get; }
        FormEntryParameterRepository FormEntryParameterRepository { get; }
        FormResponseAnswerRepository FormResponseAnswerRepository { get; }
        SoapNoteDraftRepository SoapNoteDraftRepository { get; }
        /// <summary>
        /// SoapNoteRepository returns SoapNoteResponseRepository, a different type from
        /// SoapNoteDraftRepository above.
        /// </summary>
        SoapNoteResponseRepository SoapNoteRepository { get; }
        SoapNoteTemplateRepository SoapNoteTemplateRepository { get; }
        StudentRepository StudentRepository { get; }
        EventLogRepository EventLogRepository { get; }
        UserRepository UserRepository { get; }
        TeachingSessionsRepository TeachingSessionsRepository { get; }
        NoteRepository NoteRepository { get; }
        /// <summary>
        /// AuthHistoryRepository is typed as AuthenticationHistoryRepository.
        /// </summary>
        AuthenticationHistoryRepository AuthHistoryRepository { get; }
        /// <summary>
        /// QueueRepository is typed as SyncingQueueRepository, while StudentSyncQueueRepository
        /// further down is a separate type.
        /// </summary>
        SyncingQueueRepository QueueRepository { get; }
        CommandLogRepository CommandLogRepository { get; }
        SyncLogRepository SyncLogRepository { get; }
        TargetEchoicDataRepository TargetEchoicDataRepository { get; }
        TargetDataRepository TargetDataRepository { get; }
        TargetDurationDataRepository TargetDurationDataRepository { get; }
        TargetFluencyDataRepository TargetFluencyDataRepository { get; }
        TargetQuantityDataRepository TargetQuantityDataRepository { get; }
        TargetToiletDataRepository TargetToiletDataRepository { get; }
        TargetAnecdoteDataRepository TargetAnecdoteDataRepository { get; }
        PreferenceItemDataRepository PreferenceItemDataRepository { get; }
        TAStepDataRepository TAStepDataRepository { get; }
        TeachingStateRepository TeachingStateRepository { get; }
        StudentSyncQueueRepository StudentSyncQueueRepository { get; }
        UserStudentRepository UserStudentRepository { get; }
        /// <summary>
        /// Adding a property to this interface requires every implementing class to provide it.
        /// </summary>
        SupportedMobileVersionsRepository SupportedMobileVersionsRepository { get; }
    }
}
