/*
 * Hands out one instance of each repository, creating it only when its property is first read.
 * Most getters store the new object in a private backing field, so later reads on the same
 * UnitOfWork return that same object. The TeachingStateRepository, TAStepDataRepository,
 * PreferenceItemDataRepository, target-data and TeachingSessionRepository getters return a new
 * object without storing it, so they build a fresh repository on every read. Repositories whose
 * constructors appear below read CatalystDB.Instance.Config when they are built, so lazy creation
 * also delays that read until first use.
 */
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    /// <summary>
    /// Has no constructor and takes no dependencies. Each repository is built with its
    /// parameterless constructor on demand, and nothing in this class disposes or resets a
    /// repository.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Backing fields, all null until a getter assigns them. A field only ever changes from
        /// null to an instance, and only in the caching getters.
        /// </summary>
        private FormEntryRepository formEntryRepository;
        private PromptScheduleCodeRepository promptScheduleCodeRepository;
        private TargetNoteRepository targetNoteRepository;
        private StepRepository stepRepository;
        private ConsequenceRepository consequenceRepository;
        private AntecedentRepository antecedentRepository;
        private SessionGroupRepository sessionGroupRepository;
        private FormsRepository formsRepository;
        private SessionGroupAssignmentRepository sessionGroupAssignmentRepository;
        private FormEntryParameterRepository formEntryParameterRepository;
        private FormResponseAnswerRepository formResponseAnswerRepository;
        private SoapNoteDraftRepository soapNoteDraftRepository;
        private SoapNoteResponseRepository soapNoteRepository;
        private SoapNoteTemplateRepository soapNoteTemplateRepository;
        private StudentRepository studentRepository;
        private TeachingSessionsRepository teachingSessionsRepository;
        private UserRepository userRepository;
        private UserRegistrationRepository userRegistrationRepository;
        private NoteRepository noteRepository;
        private BehaviorRepository behaviorRepository;
        private EventLogRepository eventLogRepository;
        private ConditionRepository conditionRepository;
        private VideoRepository videoRepository;
        private SiteRepository siteRepository;
        private TargetRepository targetRepository;
        private FormResponseRepository formResponseRepository;
        private SecurityPolicyRepository securityPolicyRepository;
        private PromptCodeRepository promptCodeRepository;
        private PreferenceItemRepository preferenceItemRepository;
        private PreferenceRepository preferenceRepository;
        private RegistrationRepository registrationRepository;
        private OrganizationRepository organizationRepository;
        private DocumentRepository documentRepository;
        private VideoTransmissionLogRepository videoLogRepository;
        private FunctionalAnalysisRepository functionalAnalysisRepository;
        private LocationRepository locationRepository;
        private ReminderRepository reminderRepository;
        private AssignedStudentRepository assignedStudentRepository;
        /// <summary>
        /// A second TeachingSessionsRepository field, separate from teachingSessionsRepository. It
        /// backs the singular TeachingSessionRepository property, which never assigns it, so it
        /// stays null.
        /// </summary>
        private TeachingSessionsRepository teachingSessionRepository;
        private IntervalScheduleRepository intervalScheduleRepository;
        private FAOrderedSessionRepository faOrderedSessionRepository;
        private PartialIntervalSessionRepository partialIntervalSessionRepository;
        private AuthenticationHistoryRepository authHistoryRepository;
        private SyncingQueueRepository queueRepository;
        private TargetQuantityDataRepository targetQuantityDataRepository;
        private TargetAnecdoteDataRepository targetAnecdoteDataRepository;
        private TargetToiletDataRepository targetToiletDataRepository;
        private PreferenceItemDataRepository preferenceItemDataRepository;
        private TAStepDataRepository taStepDataRepository;
        private TargetDataRepository targetDataRepository;
        private TargetDurationDataRepository targetDurationDataRepository;
        private TargetEchoicDataRepository targetEchoicDataRepository;
        private TargetFluencyDataRepository targetFluencyDataRepository;
        private TeachingStateRepository teachingStateRepository;

        /// <summary>
        /// Non-caching getter: the new repository is returned without being stored, so
        /// teachingStateRepository is never assigned in this class and stays null. Every read
        /// therefore builds a new TeachingStateRepository, and two reads give two separate objects.
        /// </summary>
        public TeachingStateRepository TeachingStateRepository
        {
            get
            {
                if (teachingStateRepository == null)
                {
                    // Returned at once rather than assigned to the field, which is why the null
                    // check above passes on every read.
                    return new TeachingStateRepository();
                }
                return teachingStateRepository;
            }
        }

        /// <summary>
        /// Same pattern as TeachingStateRepository: taStepDataRepository is never set, so each read
        /// builds a new TAStepDataRepository. Any state one caller leaves in it is not seen by the
        /// next read.
        /// </summary>
        public TAStepDataRepository TAStepDataRepository
        {
            get
            {
                if (taStepDataRepository == null)
                {
                    return new TAStepDataRepository();
                }
                return taStepDataRepository;
            }
        }

        /// <summary>
        /// Builds a new PreferenceItemDataRepository on every read. PreferenceItemRepository
        /// further down works differently: it is stored after its first read and reused.
        /// </summary>
        public PreferenceItemDataRepository PreferenceItemDataRepository
        {
            get
            {
                if (preferenceItemDataRepository == null)
                {
                    return new PreferenceItemDataRepository();
                }
                return preferenceItemDataRepository;
            }
        }

        /// <summary>
        /// Per-read construction again. The field is private and never assigned anywhere in this
        /// class, so its null check always passes.
        /// </summary>
        public TargetToiletDataRepository TargetToiletDataRepository
        {
            get
            {
                if (targetToiletDataRepository == null)
                {
                    return new TargetToiletDataRepository();
                }
                return targetToiletDataRepository;
            }
        }
        /// <summary>
        /// Each read returns a distinct TargetAnecdoteDataRepository. Code that needs the same
        /// object across several calls should hold on to one reference rather than read the
        /// property again.
        /// </summary>
        public TargetAnecdoteDataRepository TargetAnecdoteDataRepository
        {
            get
            {
                if (targetAnecdoteDataRepository == null)
                {
                    return new TargetAnecdoteDataRepository();
                }
                return targetAnecdoteDataRepository;
            }
        }

        /// <summary>
        /// Non-caching like the target-data getters around it, so the cost of building a
        /// TargetQuantityDataRepository is paid on every read.
        /// </summary>
        public TargetQuantityDataRepository TargetQuantityDataRepository
        {
            get
            {
                if (targetQuantityDataRepository == null)
                {
                    return new TargetQuantityDataRepository();
                }
                return targetQuantityDataRepository;
            }
        }

        /// <summary>
        /// Returns a new TargetEchoicDataRepository each time. The final return of the field has
        /// the same shape as in the caching getters, but it is not reached because the field stays
        /// null.
        /// </summary>
        public TargetEchoicDataRepository TargetEchoicDataRepository
        {
            get
            {
                if (targetEchoicDataRepository == null)
                {
                    return new TargetEchoicDataRepository();
                }
                return targetEchoicDataRepository;
            }
        }

        /// <summary>
        /// Per-read instance, as with the other target-data getters from TAStepDataRepository
        /// through TargetFluencyDataRepository.
        /// </summary>
        public TargetDurationDataRepository TargetDurationDataRepository
        {
            get
            {
                if (targetDurationDataRepository == null)
                {
                    return new TargetDurationDataRepository();
                }
                return targetDurationDataRepository;
            }
        }

        /// <summary>
        /// Per-read TargetDataRepository, while TargetRepository further down is cached. The two
        /// are separate types with separate lifetimes.
        /// </summary>
        public TargetDataRepository TargetDataRepository
        {
            get
            {
                if (targetDataRepository == null)
                {
                    return new TargetDataRepository();
                }
                return targetDataRepository;
            }
        }

        /// <summary>
        /// Last of the non-caching target-data getters: a new TargetFluencyDataRepository is built
        /// on each read.
        /// </summary>
        public TargetFluencyDataRepository TargetFluencyDataRepository
        {
            get
            {
                if (targetFluencyDataRepository == null)
                {
                    return new TargetFluencyDataRepository();
                }
                return targetFluencyDataRepository;
            }
        }

        /// <summary>
        /// From here on the getters cache, except TeachingSessionRepository. The first read assigns
        /// queueRepository, and every later read on the same UnitOfWork returns that one
        /// SyncingQueueRepository.
        /// </summary>
        public SyncingQueueRepository QueueRepository
        {
            get
            {
                if (queueRepository == null)
                {
                    // Assigning the field here is what lets later reads skip construction. For
                    // example, ReferenceEquals(uow.QueueRepository, uow.QueueRepository) is true,
                    // while the same test on uow.TargetDataRepository is false.
                    queueRepository = new SyncingQueueRepository();
                }
                return queueRepository;
            }
        }

        /// <summary>
        /// Cached per UnitOfWork: a second UnitOfWork gets its own AuthenticationHistoryRepository,
        /// so caching never shares an instance across units of work.
        /// </summary>
        public AuthenticationHistoryRepository AuthHistoryRepository
        {
            get
            {
                if (authHistoryRepository == null)
                {
                    authHistoryRepository = new AuthenticationHistoryRepository();
                }
                return authHistoryRepository;
            }
        }

        /// <summary>
        /// Cached on first read and kept for the life of this UnitOfWork, since no member clears
        /// the field.
        /// </summary>
        public TargetRepository TargetRepository
        {
            get
            {
                if (targetRepository == null)
                {
                    targetRepository = new TargetRepository();
                }
                return targetRepository;
            }
        }

        /// <summary>
        /// Cached the same way as the getters around it; a PartialIntervalSessionRepository is
        /// built at most once per UnitOfWork.
        /// </summary>
        public PartialIntervalSessionRepository PartialIntervalSessionRepository
        {
            get
            {
                if (partialIntervalSessionRepository == null)
                {
                    partialIntervalSessionRepository = new PartialIntervalSessionRepository();
                }
                return partialIntervalSessionRepository;
            }
        }

        public ReminderRepository ReminderRepository
        {
            get
            {
                if (reminderRepository == null)
                {
                    reminderRepository = new ReminderRepository();
                }
                return reminderRepository;
            }
        }

        /// <summary>
        /// The property is spelled FaOrderedSessionRepository while its type is
        /// FAOrderedSessionRepository, and callers must use the property spelling. The instance is
        /// cached after the first read.
        /// </summary>
        public FAOrderedSessionRepository FaOrderedSessionRepository
        {
            get
            {
                if (faOrderedSessionRepository == null)
                {
                    faOrderedSessionRepository = new FAOrderedSessionRepository();
                }
                return faOrderedSessionRepository;
            }
        }


        /// <summary>
        /// Cached SessionGroupAssignmentRepository, held apart from the cached
        /// SessionGroupRepository further down. Each lives in its own field.
        /// </summary>
        public SessionGroupAssignmentRepository SessionGroupAssignmentRepository
        {
            get
            {
                if (sessionGroupAssignmentRepository == null)
                {
                    sessionGroupAssignmentRepository = new SessionGroupAssignmentRepository();
                }
                return sessionGroupAssignmentRepository;
            }
        }

        /// <summary>
        /// Cached IntervalScheduleRepository, built on first read with no arguments.
        /// </summary>
        public IntervalScheduleRepository IntervalScheduleRepository
        {
            get
            {
                if (intervalScheduleRepository == null)
                {
                    intervalScheduleRepository = new IntervalScheduleRepository();
                }
                return intervalScheduleRepository;
            }
        }

        /// <summary>
        /// Singular name, unlike TeachingSessionsRepository further down. Both return the
        /// TeachingSessionsRepository type, but this one builds a new instance on every read, while
        /// the plural property caches its instance in its own field.
        /// </summary>
        public TeachingSessionsRepository TeachingSessionRepository
        {
            get
            {
                if (teachingSessionRepository == null)
                {
                    // No assignment here, so teachingSessionRepository stays null. The instance
                    // cached by TeachingSessionsRepository is never returned through this
                    // property.
                    return new TeachingSessionsRepository();
                }
                return teachingSessionRepository;
            }
        }

        /// <summary>
        /// Cached PromptScheduleCodeRepository, a different type and field from
        /// PromptCodeRepository further down.
        /// </summary>
        public PromptScheduleCodeRepository PromptScheduleCodeRepository
        {
            get
            {
                if (promptScheduleCodeRepository == null)
                {
                    promptScheduleCodeRepository = new PromptScheduleCodeRepository();
                }
                return promptScheduleCodeRepository;
            }
        }

        /// <summary>
        /// Cached. The UserRegistrationRepository constructor reads CatalystDB.Instance.Config, so
        /// the cached instance keeps using the configuration that was in place at first read.
        /// </summary>
        public UserRegistrationRepository UserRegistrationRepository
        {
            get
            {
                if (userRegistrationRepository == null)
                {
                    userRegistrationRepository = new UserRegistrationRepository();
                }
                return userRegistrationRepository;
            }
        }

        public TargetNoteRepository TargetNoteRepository
        {
            get
            {
                if (targetNoteRepository == null)
                {
                    targetNoteRepository = new TargetNoteRepository();
                }
                return targetNoteRepository;
            }
        }

        /// <summary>
        /// Cached ConsequenceRepository. Like AntecedentRepository just below, it is built
        /// independently; no getter passes one repository into another.
        /// </summary>
        public ConsequenceRepository ConsequenceRepository
        {
            get
            {
                if (consequenceRepository == null)
                {
                    consequenceRepository = new ConsequenceRepository();
                }
                return consequenceRepository;
            }
        }

        public AntecedentRepository AntecedentRepository
        {
            get
            {
                if (antecedentRepository == null)
                {
                    antecedentRepository = new AntecedentRepository();
                }
                return antecedentRepository;
            }
        }

        public SessionGroupRepository SessionGroupRepository
        {
            get
            {
                if (sessionGroupRepository == null)
                {
                    sessionGroupRepository = new SessionGroupRepository();
                }
                return sessionGroupRepository;
            }
        }

        public StepRepository StepRepository
        {
            get
            {
                if (stepRepository == null)
                {
                    stepRepository = new StepRepository();
                }
                return stepRepository;
            }
        }

        /// <summary>
        /// Cached AssignedStudentRepository, a separate object from the UserStudentRepository near
        /// the end of the class.
        /// </summary>
        public AssignedStudentRepository AssignedStudentRepository
        {
            get
            {
                if (assignedStudentRepository == null)
                {
                    assignedStudentRepository = new AssignedStudentRepository();
                }
                return assignedStudentRepository;
            }
        }

        public BehaviorRepository BehaviorRepository
        {
            get
            {
                if (behaviorRepository == null)
                {
                    behaviorRepository = new BehaviorRepository();
                }
                return behaviorRepository;
            }
        }

        /// <summary>
        /// Cached FormResponseRepository, separate from FormResponseAnswerRepository, which has its
        /// own field and instance.
        /// </summary>
        public FormResponseRepository FormResponseRepository
        {
            get
            {
                if (formResponseRepository == null)
                {
                    formResponseRepository = new FormResponseRepository();
                }
                return formResponseRepository;
            }
        }

        /// <summary>
        /// Cached VideoRepository. Its constructor captures CatalystDB.Instance.Config at first
        /// read, and that captured config stays with the cached instance.
        /// </summary>
        public VideoRepository VideoRepository
        {
            get
            {
                if (videoRepository == null)
                {
                    videoRepository = new VideoRepository();
                }
                return videoRepository;
            }
        }

        public LocationRepository LocationRepository
        {
            get
            {
                if (locationRepository == null)
                {
                    locationRepository = new LocationRepository();
                }
                return locationRepository;
            }
        }

        public FunctionalAnalysisRepository FunctionalAnalysisRepository
        {
            get
            {
                if (functionalAnalysisRepository == null)
                {
                    functionalAnalysisRepository = new FunctionalAnalysisRepository();
                }
                return functionalAnalysisRepository;
            }
        }

        /// <summary>
        /// Named VideoLogRepository but yields a VideoTransmissionLogRepository, stored in
        /// videoLogRepository after the first read.
        /// </summary>
        public VideoTransmissionLogRepository VideoLogRepository
        {
            get
            {
                if (videoLogRepository == null)
                {
                    videoLogRepository = new VideoTransmissionLogRepository();
                }
                return videoLogRepository;
            }
        }

        public DocumentRepository DocumentRepository
        {
            get
            {
                if (documentRepository == null)
                {
                    documentRepository = new DocumentRepository();
                }
                return documentRepository;
            }
        }

        public OrganizationRepository OrganizationRepository
        {
            get
            {
                if (organizationRepository == null)
                {
                    organizationRepository = new OrganizationRepository();
                }
                return organizationRepository;
            }
        }

        public RegistrationRepository RegistrationRepository
        {
            get
            {
                if (registrationRepository == null)
                {
                    registrationRepository = new RegistrationRepository();
                }
                return registrationRepository;
            }
        }

        /// <summary>
        /// Cached PreferenceItemRepository. Unlike PreferenceItemDataRepository near the top,
        /// repeated reads return the same object.
        /// </summary>
        public PreferenceItemRepository PreferenceItemRepository
        {
            get
            {
                if (preferenceItemRepository == null)
                {
                    preferenceItemRepository = new PreferenceItemRepository();
                }
                return preferenceItemRepository;
            }
        }

        public PreferenceRepository PreferenceRepository
        {
            get
            {
                if (preferenceRepository == null)
                {
                    preferenceRepository = new PreferenceRepository();
                }
                return preferenceRepository;
            }
        }

        public PromptCodeRepository PromptCodeRepository
        {
            get
            {
                if (promptCodeRepository == null)
                {
                    promptCodeRepository = new PromptCodeRepository();
                }
                return promptCodeRepository;
            }
        }

        /// <summary>
        /// Cached FormsRepository, separate from the FormEntry and FormResponse repositories, each
        /// with its own field.
        /// </summary>
        public FormsRepository FormsRepository
        {
            get
            {
                if (formsRepository == null)
                {
                    formsRepository = new FormsRepository();
                }
                return formsRepository;
            }
        }

        public SecurityPolicyRepository SecurityPolicyRepository
        {
            get
            {
                if (securityPolicyRepository == null)
                {
                    securityPolicyRepository = new SecurityPolicyRepository();
                }
                return securityPolicyRepository;
            }
        }

        public SiteRepository SiteRepository
        {
            get
            {
                if (siteRepository == null)
                {
                    siteRepository = new SiteRepository();
                }
                return siteRepository;
            }
        }

        public ConditionRepository ConditionRepository
        {
            get
            {
                if (conditionRepository == null)
                {
                    conditionRepository = new ConditionRepository();
                }
                return conditionRepository;
            }
        }

        /// <summary>
        /// Cached FormEntryRepository. FormEntryParameterRepository just below is created
        /// independently on its own first read.
        /// </summary>
        public FormEntryRepository FormEntryRepository
        {
            get
            {
                if (formEntryRepository == null)
                {
                    formEntryRepository = new FormEntryRepository();
                }
                return formEntryRepository;
            }
        }

        public FormEntryParameterRepository FormEntryParameterRepository
        {
            get
            {
                if (formEntryParameterRepository == null)
                {
                    formEntryParameterRepository = new FormEntryParameterRepository();
                }
                return formEntryParameterRepository;
            }
        }

        public FormResponseAnswerRepository FormResponseAnswerRepository
        {
            get
            {
                if (formResponseAnswerRepository == null)
                {
                    formResponseAnswerRepository = new FormResponseAnswerRepository();
                }
                return formResponseAnswerRepository;
            }
        }

        public SoapNoteDraftRepository SoapNoteDraftRepository
        {
            get
            {
                if (soapNoteDraftRepository == null)
                {
                    soapNoteDraftRepository = new SoapNoteDraftRepository();
                }
                return soapNoteDraftRepository;
            }
        }

        /// <summary>
        /// Named SoapNoteRepository but returns a SoapNoteResponseRepository held in
        /// soapNoteRepository. It is a separate instance from the SoapNoteDraft and
        /// SoapNoteTemplate repositories.
        /// </summary>
        public SoapNoteResponseRepository SoapNoteRepository
        {
            get
            {
                if (soapNoteRepository == null)
                {
                    soapNoteRepository = new SoapNoteResponseRepository();
                }
                return soapNoteRepository;
            }
        }

        public SoapNoteTemplateRepository SoapNoteTemplateRepository
        {
            get
            {
                if (soapNoteTemplateRepository == null)
                {
                    soapNoteTemplateRepository = new SoapNoteTemplateRepository();
                }
                return soapNoteTemplateRepository;
            }
        }

        /// <summary>
        /// Cached StudentRepository, built once per UnitOfWork on first read.
        /// </summary>
        public StudentRepository StudentRepository
        {
            get
            {
                if (studentRepository == null)
                {
                    studentRepository = new StudentRepository();
                }
                return studentRepository;
            }
        }

        public EventLogRepository EventLogRepository
        {
            get
            {
                if (eventLogRepository == null)
                {
                    eventLogRepository = new EventLogRepository();
                }
                return eventLogRepository;
            }
        }

        /// <summary>
        /// Cached UserRepository. Its constructor reads CatalystDB.Instance.Config, so that
        /// database must be configured before this property is first read.
        /// </summary>
        public UserRepository UserRepository
        {
            get
            {
                if (userRepository == null)
                {
                    userRepository = new UserRepository();
                }
                return userRepository;
            }
        }

        /// <summary>
        /// Caching counterpart of TeachingSessionRepository: same return type, but stored in
        /// teachingSessionsRepository, so repeated reads share one instance.
        /// </summary>
        public TeachingSessionsRepository TeachingSessionsRepository
        {
            get
            {
                if (teachingSessionsRepository == null)
                {
                    teachingSessionsRepository = new TeachingSessionsRepository();
                }
                return teachingSessionsRepository;
            }
        }

        public NoteRepository NoteRepository
        {
            get
            {
                if (noteRepository == null)
                {
                    noteRepository = new NoteRepository();
                }
                return noteRepository;
            }
        }

        /// <summary>
        /// Fields declared beside their properties rather than in the block at the top. They follow
        /// the same null-until-first-read rule.
        /// </summary>
        private CommandLogRepository commandLogRepository;
        private SyncLogRepository syncLogRepository;
        private StudentSyncQueueRepository studentSyncQueueRepository;

        /// <summary>
        /// Cached CommandLogRepository, created on first read like the other getters in this group.
        /// </summary>
        public CommandLogRepository CommandLogRepository
        {
            get
            {
                if (commandLogRepository == null)
                {
                    commandLogRepository = new CommandLogRepository();
                }
                return commandLogRepository;
            }
        }

        public SyncLogRepository SyncLogRepository
        {
            get
            {
                if (syncLogRepository == null)
                {
                    syncLogRepository = new SyncLogRepository();
                }
                return syncLogRepository;
            }
        }

        /// <summary>
        /// Cached, and separate from QueueRepository's SyncingQueueRepository; each queue has its
        /// own type and field.
        /// </summary>
        public StudentSyncQueueRepository StudentSyncQueueRepository
        {
            get
            {
                if (studentSyncQueueRepository == null)
                {
                    studentSyncQueueRepository = new StudentSyncQueueRepository();
                }
                return studentSyncQueueRepository;
            }
        }

        private UserStudentRepository userStudentRepository;

        /// <summary>
        /// Cached UserStudentRepository. That class keeps no fields and works through
        /// AppSingleton.Repository, so caching it only saves the allocation.
        /// </summary>
        public UserStudentRepository UserStudentRepository
        {
            get
            {
                if (userStudentRepository == null)
                {
                    userStudentRepository = new UserStudentRepository();
                }
                return userStudentRepository;
            }
        }

        private SupportedMobileVersionsRepository supportedMobileVersionsRepository;

        /// <summary>
        /// Cached like the rest, with its field declared directly above instead of in the top
        /// block.
        /// </summary>
        public SupportedMobileVersionsRepository SupportedMobileVersionsRepository {
            get {
                if (supportedMobileVersionsRepository == null) {
                    supportedMobileVersionsRepository = new SupportedMobileVersionsRepository();
                }
                return supportedMobileVersionsRepository;
            }
        }
    }
}
