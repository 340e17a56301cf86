/*
 * Holds the app-wide state and services in one lazily created instance and starts the app in a
 * fixed order. Bootstrap is guarded so it runs once: it checks the device info, fills the static
 * Platform services, initializes the database, registers command handlers with CommandBus and
 * CommandLogService, creates the video folders, then builds the Session, Repository and timers in
 * Initialize. CommandBus's default instance reads Session from here, so Bootstrap or Initialize
 * must run before that bus is first used. It also routes alerts and exception reports through an
 * optional dialog, and purges soft-deleted rows table by table.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.V1.DataAccess;
using Xamarin.Forms;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared.EventHandlers;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using System.Linq;
using QuadeVio.Catalyst.Extensions;
using Behavior = QuadeVio.Catalyst.Domain.Behavior;
using Condition = QuadeVio.Catalyst.Domain.Condition;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public class AppSingleton
    {
        /// <summary>
        /// Created on first read of Instance and never replaced afterwards.
        /// </summary>
        private static AppSingleton instance;
        /// <summary>
        /// Set only after every Bootstrap step has finished, so a Bootstrap that throws part-way
        /// (for example on invalid device info) can be called again.
        /// </summary>
        private bool isBootstrapped;
        private Repository repository;
        private IDatabaseEncryption databaseEncryption;
        private AppPlatform platform;
        private CatalystPrefrences _catalystPrefrences = new CatalystPrefrences();

        /// <summary>
        /// Each event starts with an empty handler, so raising it without a null check, as
        /// InvalidateTimeoutClock does, works even when no one has subscribed.
        /// </summary>
        public event EventHandler TimeoutInvalidated = (sender, args) => { };
        public event ConnectionChangedEventHandler ConnectionChanged = (sender, args) => { };
        public event NetworkActivityHandler NetworkActivityChanged = (sender, active) => { };
        public event DirtyCountChangedHandler DirtyCountChanged = (sender, active) => { };
        public event EventHandler PlatformSpecificCallback = (sender, active) => { };
        public CatalystPrefrences Preferences => _catalystPrefrences;

        public Guid NavigationOrganizationId { get; set; }
        public Guid NavigationUserId { get; set; }
        public string NavigationStudentCaseId { get; set; }
        public bool NavigationIsSoapNoteOpen { get; set; }
        public string NavigationSoapNoteStudentCaseId { get; set; }
        public TimeoutClock TimeoutClock { get; set; }

        public bool CheckedRegistration { get; set; }
        public bool SyncServiceRunning { get; set; }

        public DeviceInfo DeviceInfo { get; private set; }
        public ISession Session { get; private set; }
        public TimerManager Timers { get; private set; }

        /// <summary>
        /// Static, so these stay null until Bootstrap assigns them.
        /// </summary>
        public static string ServerAddress { get; private set; }
        public static string ApiAddress { get; private set; }

        public bool WasUpgraded { get; private set; }
        public bool FirstTimeStudentsListOpen { get; set; }
        public DateTime? LastSyncCheck { get; set; }
        public Shared.Enums.SoapNoteOrigin OriginOfSoapNotePage { get; set; }
        public bool SoapDraftAccepted { get; set; }
        public void ClearUpgradedFlag()
        {
            WasUpgraded = false;
        }

        public bool IsFirstTimeLoginToday { get; set; }

        /// <summary>
        /// Null until Initialize has run, because the repository is built over the session created
        /// there.
        /// </summary>
        public static Repository Repository { get { return Instance.repository; } }
        public static AppSingleton Instance { get { return instance ?? (instance = new AppSingleton()); } }
        public string CurrentUsername { get; set; }
        public Guid? CurrentOrganizationId { get; private set; }
        public bool DisplayAdditionalUserAlerts { get; set; }

        public void DisplayAdditionalUserAlert(string title, string message)
        {
            if (DisplayAdditionalUserAlerts)
            {
                DisplaySimpleAlert(title, message);
            }
        }

        public void CreateEmptyTestDeviceInfo()
        {
            DeviceInfo = new DeviceInfo();
        }

        /// <summary>
        /// The message is always logged, but the dialog appears only when
        /// DisplayAdditionalUserAlerts is true, and Bootstrap sets that to false. The text joins
        /// the declared type T, the runtime type, the message and any inner exception message.
        /// </summary>
        public void DisplayAdditionalExceptionUserAlert<T>(T exception, string message)
        where T: System.Exception
        {
            Serilog.Log.Information(message);

            if (DisplayAdditionalUserAlerts)
            {
                Instance.DisplayAdditionalUserAlert("Exception reported", $"Exception of type {typeof(T).Name} reported:  {message}:\n{exception.GetType().Name} {exception.Message} {(exception.InnerException != null ? exception.InnerException.Message : "")}");
            }
        }

        public void InvalidateTimeoutClock()
        {
            TimeoutInvalidated(this, new EventArgs());
        }

        public static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            LogUnhandledException(new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception));
        }

        /// <summary>
        /// Any exception thrown while reporting is swallowed, so this handler never throws back
        /// into the caller that reported the failure.
        /// </summary>
        public static void LogUnhandledException(Exception exception)
        {
            try
            {
                Instance.DisplayAdditionalExceptionUserAlert(exception, "Unhandled exception caught");
            }
            catch(Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Call once at start-up with the platform implementations; the steps run in a fixed order
        /// because later steps depend on earlier ones.
        /// </summary>
        public void Bootstrap(DeviceInfo deviceInfo, string applicationDirectory, IConsole console,IFileSystem fileSystem,IWebStreamReader webStreamReader, string serverAddress, string apiAddress, bool wasUpgraded, AppPlatform app, ICrypto crypto, IDatabaseEncryption databaseEncryption)
        {
            // A second call does nothing, even if it passes different arguments.
            if (isBootstrapped) { return; }

            DisplayAdditionalUserAlerts = false;
            this.databaseEncryption = databaseEncryption;
            // Throws InvalidOperationException when the device info is not valid, before any
            // platform service is set.
            DeviceInfo = ValidateDeviceInfo(deviceInfo);
            platform = app;
            WasUpgraded = wasUpgraded;
            ServerAddress = serverAddress;
            ApiAddress = apiAddress;
            // The Platform services must be set here, before the database is initialized and
            // before CreateDirectories, which calls Platform.FileSystem.
            Platform.ApplicationDirectory = applicationDirectory;
            Platform.Console = console;
            Platform.FileSystem = fileSystem;
            Platform.Log = console;
            Platform.WebStreamReader = webStreamReader;
            Platform.AppPlatform = app;
            Platform.Crypto = crypto;
            DatabaseBootstrapper.Initialize("", "");
            // Command handlers are found by scanning this assembly. CommandBus throws if the same
            // command type is registered twice; the isBootstrapped guard stops a second Bootstrap
            // from doing that.
            CommandBus.RegisterCommandHandlers(typeof(AppSingleton).GetTypeInfo().Assembly);
            CommandLogService.RegisterCommandHandlers(typeof(AppSingleton).GetTypeInfo().Assembly);
            CreateDirectories();
            Initialize();
            isBootstrapped = true;
        }

        public bool HasInternetConnection { get { return true; } }

        /// <summary>
        /// Each call makes a new Session and Repository. An existing CommandBus instance keeps the
        /// session it captured when it was created.
        /// </summary>
        public void Initialize()
        {
            Session = new Session();
            repository = new Repository(Session);
            Timers = new TimerManager();
        }

        public void LogError(Exception ex)
        {
            Platform.Console.WriteLine(ex.ToString());
        }

        /// <summary>
        /// Needs Initialize to have run first, because Remove uses Session.
        /// </summary>
        public void RemoveItemsMarkedForDeletion()
        {
            Platform.Console.WriteLine("Removing Deleted Items");

            Remove<DiagnosticCommand>();
            Remove<Behavior>();
            Remove<SessionGroup>();
            Remove<SessionGroupAssignment>();
            Remove<Student>();
            Remove<User>();
            Remove<Antecedent>();
            Remove<Consequence>();
            Remove<Location>();
            Remove<Step>();
            Remove<Note>();
            Remove<PromptCode>();
            Remove<Document>();
            Remove<Target>();
            Remove<Condition>();
            Remove<Domain.Assessments.FunctionalAnalysis>();
            Remove<Domain.Assessments.FuntionalAnalysisOrderedSession>();
            Remove<Reminder>();
            Remove<IntervalSchedule>();
            Remove<Domain.Assessments.Preference>();
            Remove<Domain.Assessments.PreferenceItem>();
            Remove<TargetNote>();
            Remove<Domain.FormBuilder.Forms>();
            Remove<FormEntryParameters>();
        }

        /// <summary>
        /// The table name comes from the short type name only, so Remove&lt;Student&gt;() runs
        /// "delete from Student where IsDeleted = 1", and
        /// Remove&lt;Domain.Assessments.Preference&gt;() targets the table Preference.
        /// </summary>
        public void Remove<T>()
        {
            Session.ExecuteNonQuery($"delete from {typeof(T).Name} where IsDeleted = 1");
        }

        /// <summary>
        /// Each folder is created only when it is missing, so running this on every start is
        /// harmless.
        /// </summary>
        private void CreateDirectories()
        {
            if (!Platform.FileSystem.DirectoryExists(Paths.VideoCacheFolder))
            {
                Platform.FileSystem.CreateDirectory(Paths.VideoCacheFolder);
            }

            if (!Platform.FileSystem.DirectoryExists(Paths.VideoFolder))
            {
                Platform.FileSystem.CreateDirectory(Paths.VideoFolder);
            }
        }

        private DeviceInfo ValidateDeviceInfo(DeviceInfo deviceInfo)
        {
            if (deviceInfo.IsValid())
            {
                return deviceInfo;
            }
            else
            {
                throw new InvalidOperationException("All properties of DeviceInfo must be initalized");
            }
        }

        /// <summary>
        /// Stays null until InitializeSimpleAlertDialog runs; until then, alerts are silently
        /// skipped.
        /// </summary>
        IDialog SimpleAlertDialog = null;

        public void InitializeSimpleAlertDialog(IDialog dialog)
        {
            SimpleAlertDialog = dialog;
        }

        /// <summary>
        /// A failure in the dialog is logged rather than thrown, so showing an alert never breaks
        /// the caller.
        /// </summary>
        public void DisplaySimpleAlert(string title, string message)
        {
            if (SimpleAlertDialog != null)
            {
                try
                {
                    SimpleAlertDialog.ShowDialog(title, message);
                }
                catch (Exception e)
                {
                    Serilog.Log.Information("Attempt to show a dialog with title {0} message {1} failed: {2}", title, message, e.Message);
                }
            }
        }
    }
}
