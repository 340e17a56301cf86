/*
 * Hands out the client objects that callers use during synchronization, building each one only
 * when it is first asked for and reusing it afterwards. The constructor only stores five shared
 * dependencies. Each property then checks its own backing field, builds the client from those
 * dependencies if the field is still null, and stores it. Every client except SaveVideoService
 * gets the same request provider, unit of work and auth token service. SaveVideoService instead
 * gets the Azure client, the request provider and both token services.
 */
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    /// <summary>
    /// Holds one cached instance per client type for as long as this provider instance lives, so
    /// the clients it returns share its dependencies.
    /// </summary>
    public class SynchronizationProvider : ISynchronizationProvider
    {
        /// <summary>
        /// The five fields from here to azureTokenService are set once in the constructor and never
        /// reassigned; every lazily built client receives them as they are at that moment.
        /// </summary>
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        /// <summary>
        /// Used only when SaveVideoService is built, together with azureTokenService.
        /// </summary>
        private IAzureClient azureClient;
        private IAuthTokenService authTokenService;
        private IAzureTokenService azureTokenService;
        /// <summary>
        /// The fields below start as null and act as the cache for the matching properties; a null
        /// value means that client has not been requested yet on this provider.
        /// </summary>
        private UserClient userClient;
        private SaveVideoService saveVideoService;
        private OrganizationClient organizationClient;
        private RegistrationClient registrationClient;
        private AccessibleStudentClient accessibleStudentClient;
        private FormEntryClient formEntryClient;
        private SoapNoteTemplateClient templateClient;
        private FormClient formClient;
        private SecurityPolicyClient policyClient;
        private PromptCodeClient promptCodeClient;
        private TargetNoteClient targetNoteClient;
        private StepClient stepClient;
        private TeachingSessionClient teachingSessionClient;
        private StudentClient studentClient;
        private SoapNoteResponseClient soapNoteResponseClient;
        private ReminderClient reminderClient;
        private PreferenceItemClient preferenceItemClient;
        private PreferenceClient preferenceClient;
        private NoteClient noteClient;
        private DocumentClient documentClient;
        private LocationClient locationClient;
        private IntervalScheduleClient intervalScheduleClient;
        private BehaviorClient behaviorClient;
        private AntecedentClient antecedentClient;
        private ConditionClient conditionClient;
        private ConsequenceClient consequenceClient;
        private FaOrderedSessionClient faOrderedSessionClient;
        private FormEntryParameterClient formEntryParameterClient;
        private FormResponseAnswerClient formResponseAnswerClient;
        private FunctionalAnalsysisClient functionalAnalsysisClient;
        private PromptScheduleCodeClient promptScheduleCodeClient;
        private SessionGroupAssignmentClient sessionGroupAssignmentClient;
        private SessionGroupClient sessionGroupClient;
        private TargetClient targetClient;

        /// <summary>
        /// Stores the arguments as given, with no checks, and builds no client here, so a null
        /// argument is only passed on when a client is first requested.
        /// </summary>
        public SynchronizationProvider(IUnitOfWork unitOfWork, IRequestProvider requestProvider, IAzureTokenService azureTokenService, IAuthTokenService authTokenService, IAzureClient azureClient)
        {
            this.unitOfWork = unitOfWork;
            this.requestProvider = requestProvider;
            this.authTokenService = authTokenService;
            this.azureClient = azureClient;
            this.azureTokenService = azureTokenService;
        }

        /// <summary>
        /// On the first read, targetClient is null, so the right side of ?? runs: it builds a
        /// TargetClient, stores it in the field and yields that same instance. On a second read the
        /// field is non-null and is returned without building anything.
        /// </summary>
        public TargetClient TargetClient => targetClient ?? (targetClient = new TargetClient(this.requestProvider, this.unitOfWork, authTokenService));

        /// <summary>
        /// Every property from here down follows the same null-check, build and store pattern as
        /// TargetClient. Only the type built, the backing field and, for SaveVideoService, the
        /// constructor arguments differ.
        /// </summary>
        public SessionGroupClient SessionGroupClient => sessionGroupClient ?? (sessionGroupClient = new SessionGroupClient(this.requestProvider, this.unitOfWork, authTokenService));
        public SessionGroupAssignmentClient SessionGroupAssignmentClient => sessionGroupAssignmentClient ?? (sessionGroupAssignmentClient = new SessionGroupAssignmentClient(this.requestProvider, this.unitOfWork, authTokenService));
        public PromptScheduleCodeClient PromptScheduleCodeClient => promptScheduleCodeClient ?? (promptScheduleCodeClient = new PromptScheduleCodeClient(this.requestProvider, this.unitOfWork, authTokenService));
        /// <summary>
        /// The property is named FunctionalAnalysisClient, while its type and backing field keep
        /// the spelling FunctionalAnalsysis; callers use the property name.
        /// </summary>
        public FunctionalAnalsysisClient FunctionalAnalysisClient => functionalAnalsysisClient ?? (functionalAnalsysisClient = new FunctionalAnalsysisClient(this.requestProvider, this.unitOfWork, authTokenService));
        public FormResponseAnswerClient FormResponseAnswerClient => formResponseAnswerClient ?? (formResponseAnswerClient = new FormResponseAnswerClient(this.requestProvider, this.unitOfWork, authTokenService));
        public FormEntryParameterClient FormEntryParameterClient => formEntryParameterClient ?? (formEntryParameterClient = new FormEntryParameterClient(this.requestProvider, this.unitOfWork, authTokenService));
        public FormEntryClient FormEntryClient => formEntryClient ?? (formEntryClient = new FormEntryClient(this.requestProvider, this.unitOfWork, authTokenService));
        public FaOrderedSessionClient FaOrderedSessionClient => faOrderedSessionClient ?? (faOrderedSessionClient = new FaOrderedSessionClient(this.requestProvider, this.unitOfWork, authTokenService));
        public ConsequenceClient ConsequenceClient => consequenceClient ?? (consequenceClient = new ConsequenceClient(this.requestProvider, this.unitOfWork, authTokenService));
        public DocumentClient DocumentClient => documentClient ?? (documentClient = new DocumentClient(this.requestProvider, this.unitOfWork, authTokenService));
        public ConditionClient ConditionClient => conditionClient ?? (conditionClient = new ConditionClient(this.requestProvider, this.unitOfWork, authTokenService));
        public AntecedentClient AntecedentClient => antecedentClient ?? (antecedentClient = new AntecedentClient(this.requestProvider, this.unitOfWork, authTokenService));
        public BehaviorClient BehaviorClient => behaviorClient ?? (behaviorClient = new BehaviorClient(this.requestProvider, this.unitOfWork, authTokenService));
        public IntervalScheduleClient IntervalScheduleClient => intervalScheduleClient ?? (intervalScheduleClient = new IntervalScheduleClient(this.requestProvider, this.unitOfWork, authTokenService));
        public LocationClient LocationClient => locationClient ?? (locationClient = new LocationClient(this.requestProvider, this.unitOfWork, authTokenService));
        public NoteClient NoteClient => noteClient ?? (noteClient = new NoteClient(this.requestProvider, this.unitOfWork, authTokenService));
        public PreferenceClient PreferenceClient => preferenceClient ?? (preferenceClient = new PreferenceClient(this.requestProvider, this.unitOfWork, authTokenService));
        public PreferenceItemClient PreferenceItemClient => preferenceItemClient ?? (preferenceItemClient = new PreferenceItemClient(this.requestProvider, this.unitOfWork, authTokenService));
        public ReminderClient ReminderClient => reminderClient ?? (reminderClient = new ReminderClient(this.requestProvider, this.unitOfWork, authTokenService));
        /// <summary>
        /// Like the other clients, this one is built with the request provider, unit of work and
        /// auth token service, in that argument order.
        /// </summary>
        public SoapNoteResponseClient SoapNoteResponseClient => soapNoteResponseClient ?? (soapNoteResponseClient = new SoapNoteResponseClient(this.requestProvider, this.unitOfWork, authTokenService));
        public StudentClient StudentClient => studentClient ?? (studentClient = new StudentClient(this.requestProvider, this.unitOfWork, authTokenService));
        public TeachingSessionClient TeachingSessionClient => teachingSessionClient ?? (teachingSessionClient = new TeachingSessionClient(this.requestProvider, this.unitOfWork, authTokenService));
        public StepClient StepClient => stepClient ?? (stepClient = new StepClient(this.requestProvider, this.unitOfWork, authTokenService));
        public TargetNoteClient TargetNoteClient => targetNoteClient ?? (targetNoteClient = new TargetNoteClient(this.requestProvider, this.unitOfWork, authTokenService));
        public PromptCodeClient PromptCodeClient => promptCodeClient ?? (promptCodeClient = new PromptCodeClient(this.requestProvider, this.unitOfWork, authTokenService));
        public FormClient FormClient => formClient ?? (formClient = new FormClient(this.requestProvider, this.unitOfWork, authTokenService));
        /// <summary>
        /// Exposed as TemplateClient, though the type it builds and returns is
        /// SoapNoteTemplateClient.
        /// </summary>
        public SoapNoteTemplateClient TemplateClient => templateClient ?? (templateClient = new SoapNoteTemplateClient(this.requestProvider, this.unitOfWork, authTokenService));
        public RegistrationClient RegistrationClient => registrationClient ?? (registrationClient = new RegistrationClient(this.requestProvider, this.unitOfWork, authTokenService));
        public UserClient UserClient => userClient ?? (userClient = new UserClient(this.requestProvider, this.unitOfWork, authTokenService));
        /// <summary>
        /// Exposed as PolicyClient, while the object built is a SecurityPolicyClient.
        /// </summary>
        public SecurityPolicyClient PolicyClient => policyClient ?? (policyClient = new SecurityPolicyClient(this.requestProvider, this.unitOfWork, authTokenService));
        /// <summary>
        /// Despite the Service suffix in its name, this property returns an OrganizationClient
        /// built like the other clients, and it is cached in organizationClient.
        /// </summary>
        public OrganizationClient OrganizationService => organizationClient ?? (organizationClient = new OrganizationClient(this.requestProvider, this.unitOfWork, authTokenService));
        /// <summary>
        /// Also named with a Service suffix, yet it returns an AccessibleStudentClient built and
        /// cached in the same way as the other clients.
        /// </summary>
        public AccessibleStudentClient AccessibleStudentService => accessibleStudentClient ?? (accessibleStudentClient = new AccessibleStudentClient(this.requestProvider, this.unitOfWork, authTokenService));
        /// <summary>
        /// The only property built from a different set of arguments: it takes the Azure client,
        /// the request provider and both token services, and it does not receive the unit of work.
        /// It is still cached in saveVideoService after the first read.
        /// </summary>
        public SaveVideoService SaveVideoService => saveVideoService ?? (saveVideoService = new SaveVideoService(this.azureClient, this.requestProvider, azureTokenService, authTokenService));
    }
}
