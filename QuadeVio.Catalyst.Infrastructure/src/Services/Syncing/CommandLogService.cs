/*
 * Keeps a local queue of user actions and uploads it to the server. AddToCommandLog runs each
 * command right away through the handler registered for its type, inside a session transaction. If
 * the command is meant for the server, it then saves it as a CommandLog row and starts an upload.
 * StartUpload either waits for internet through a connectivity handler or drains the queue oldest
 * first, posting one entry at a time and stopping after six failures in a row. Bootstrap and the
 * static handler registration must both run before commands are added. Older EventLog entries can
 * be copied into the new queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Shared;
using Newtonsoft.Json;
using Serilog;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Services.Syncing
{
    /// <summary>
    /// Handles Saving Initial Records And Processing Commands
    /// </summary>
    public class CommandLogService
    {
        /// <summary>
        /// Created on first read of Instance, so every caller shares one object and its
        /// bootstrapped dependencies.
        /// </summary>
        private static CommandLogService instance;

        /// <summary>
        /// These stay null until Bootstrap runs, so any upload or logging call before then fails.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private IAnalyticsService analyticsService;
        private IAuthTokenService authTokenService;
        private IRequestProvider requestProvider;

        /// <summary>
        /// Static flags shared by all instances: one blocks a second upload loop, the other keeps
        /// the connectivity handler from being attached twice.
        /// </summary>
        private static bool IsUploadInProgress;
        private static bool IsInternetConnectivityEventHandlerAttached = false;

        public static CommandLogService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CommandLogService();
                }

                return instance;
            }
        }

        public CommandLogService()
        {

        }

        public void Bootstrap(IUnitOfWork unitOfWork,
            IAnalyticsService analyticsService,
            IAuthTokenService authTokenService,
            IRequestProvider requestProvider)
        {
            this.unitOfWork = unitOfWork;
            this.analyticsService = analyticsService;
            this.authTokenService = authTokenService;
            this.requestProvider = requestProvider;
        }

        #region Handle Commands

        /// <summary>
        /// Save Commands To Database
        /// </summary>
        /// <param name="command"></param>
        /// <param name="userId"></param>
        /// <param name="organizationId"></param>
        public void AddToCommandLog(ICommand command, Guid userId, Guid organizationId)
        {
            try
            {
                // The command runs locally first. If it or its handler lookup throws, the outer
                // catch tracks the error and nothing is queued.
                this.ExecuteCommand(command);
                // Commands that only change local data end here and never reach the queue.
                if (command.ShouldSendToServer == false)
                {
                    return;
                }
                CommandLog newCommand = new CommandLog()
                {
                    OrganizationId = organizationId,
                    UserId = userId,
                    CommandType = command.GetType().Name,
                    CommandText = JsonConvert.SerializeObject(command)
                };

                #region Record Backup OrgId
                try
                {
                    // An empty organization id falls back to the organization from
                    // TeachingService. Any error here is only logged, so the command is still
                    // queued.
                    if (newCommand.OrganizationId == Guid.Empty)
                    {
                        newCommand.OrganizationId = TeachingService.Instance.OrganizationId;
                        analyticsService.TrackAction("CommandLogService",
                            "Org is null. Command Type : " + newCommand.CommandType);
                        Log.Information("Mobile : Org is null. Command Type : "
                            + newCommand.CommandType + " Backup Org : " +
                            newCommand.OrganizationId);

                        Log.Information("Mobile : Org is null. Use Logged In Org : "
                            + newCommand.OrganizationId);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error setting Backup OrgId");
                }

                #endregion

                // SyncAttempts starts at 0 and UTCOffset is the local offset in minutes. CreatedDate is
                // local time and decides upload order in GetNextCommand.
                newCommand.CreatedDate = DateTime.Now;
                newCommand.UTCOffset = (long)TimeZoneInfo.Local.GetUtcOffset(newCommand.CreatedDate).TotalMinutes;
                newCommand.DeviceId = AppSingleton.Instance.DeviceInfo.UniqueIdentifier;
                newCommand.SyncAttempts = 0;
                unitOfWork.CommandLogRepository.CreateCommandLog(newCommand);
                // Each new queue entry triggers an upload. If one is already running, its loop
                // picks up the new row on its next count.
                this.StartUpload();
            }
            catch (Exception ex)
            {
                analyticsService.TrackErrorByMethodName(ex, "AddToCommandLog");
            }
        }

        /// <summary>
        /// Get All Commands From Repo
        /// </summary>
        /// <returns></returns>
        public List<CommandLog> GetAllCommandLogs()
        {
            // Reads the whole queue. UploadToAPI calls this on every loop pass to decide whether
            // rows are left.
            return unitOfWork.CommandLogRepository.GetCommandLogs().ToList();
        }

        /// <summary>
        /// Migrates Records From EventLog To CommandLog
        /// </summary>
        /// <param name="pendingCommands"></param>
        public void MigrateFromOldToNewCommandLog(IList<EventLog> pendingCommands)
        {
            // Copies each old entry into a new CommandLog row. OrganizationId, UserId and
            // SyncAttempts are not copied, so they keep the CommandLog defaults.
            foreach (EventLog oldLog in pendingCommands)
            {
                CommandLog newLog = new CommandLog()
                {
                    CommandType = oldLog.CommandType,
                    CommandText = oldLog.CommandText,
                    CreatedDate = oldLog.TimeStamp,
                    UTCOffset = oldLog.UTCOffset,
                    DeviceId = oldLog.DeviceId
                };

                unitOfWork.CommandLogRepository.CreateCommandLog(newLog);
            }
        }

        /// <summary>
        /// Start Upload Commands From Pin Screen
        /// </summary>
        public void StartPinScreenUpload()
        {
            // Old-format entries are moved into the new queue before the upload starts, so they go
            // out in the same oldest-first pass.
            var pendingCommands = AppSingleton.Repository.GetPendingCommands();
            if (pendingCommands.Count > 0)
            {
                MigrateFromOldToNewCommandLog(pendingCommands);
            }
            this.StartUpload();
        }

        /// <summary>
        /// Start Uploading Command Logs
        /// </summary>
        public async void StartUpload()
        {
            // Without internet, the method attaches Connectivity_ConnectivityChanged once and
            // returns. The upload is retried when connectivity returns.
            var network = Connectivity.NetworkAccess;
            if (network != NetworkAccess.Internet)
            {
                // Add Event Handler if has no internet
                if (IsInternetConnectivityEventHandlerAttached == false)
                {
                    Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    IsInternetConnectivityEventHandlerAttached = true;
                }
                return;
            }

            // This check-then-set stops a second call from starting another loop while the first
            // is still awaiting the server.
            if (IsUploadInProgress)
            {
                Console.WriteLine("Upload in Progress");
                return;
            }

            IsUploadInProgress = true;
            try
            {
                await this.UploadToAPI();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "StartUpload");
            }
            finally
            {
                // The flag is cleared only after UploadToAPI has returned or thrown.
                IsUploadInProgress = false;
            }
        }

        /// <summary>
        /// Upload Command Logs To API
        /// </summary>
        /// <returns></returns>
        private async Task UploadToAPI()
        {
            // The token is fetched once and reused for every post in this pass.
            string syncCommandsEndPoint = "/v2/SyncCommands";
            string uri = GlobalSetting.Instance.ApiEndPointUrl + syncCommandsEndPoint;

            // Get Auth Token
            string authToken = await this.authTokenService.GetToken();

            // Counts failures in a row, not in total. A success resets it, so the sequence fail,
            // fail, success, fail leaves it at 1.
            int failureCount = 0;
            // ensure Db still has events to be uploaded
            while (this.GetAllCommandLogs().Count > 0)
            {
                // After six failures in a row the pass ends with rows still queued. They stay
                // until the next StartUpload.
                if (failureCount >= 6)
                {
                    return;
                }

                // A failed row is not removed and stays the oldest, so the next pass of the loop
                // retries the same row.
                var log = this.GetNextCommand();

                // Records the current run of failures on the row before it is sent, so the server
                // sees how many tries came before this one.
                log.SyncAttempts = failureCount;

                if (log.OrganizationId == Guid.Empty)
                {
                    Log.Information("Mobile Upload to API : Org is null. Command Type : "
                        + log.CommandType);
                }

                try
                {
                    // The entry is posted as a one-element array.
                    var response = await requestProvider.PostAsync(uri, new object[] { log }, authToken);

                    if (response.IsSuccessStatusCode)
                    {
                        // Only a success status removes the row. A non-success status or an
                        // exception leaves it queued and counts as a failure.
                        this.unitOfWork.CommandLogRepository.RemoveCommandLog(log);
                        failureCount = 0;
                    }
                    else
                    {
                        Log.Error("API returned no success for command: " + log.CommandType);
                        failureCount++;
                    }
                }
                catch (Exception ex)
                {
                    failureCount++;
                    analyticsService.TrackErrorByMethodName(ex, "HttpCall To Upload API. v2/syncCommands" + log.CommandType);
                    Log.Error(ex, "HttpCall To Upload API. v2/syncCommands" + log.CommandType);
                }
            }
        }

        private CommandLog GetNextCommand()
        {
            // Returns the row with the earliest CreatedDate. FirstOrDefault gives null on an empty
            // queue, but the loop's count check comes first.
            return this.unitOfWork.CommandLogRepository.GetCommandLogs()
                .OrderBy(d => d.CreatedDate)
                .FirstOrDefault();
        }

        /// <summary>
        /// Connectivity Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // On the switch to internet, the upload starts and the handler detaches itself. The
            // next offline StartUpload attaches it again.
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                this.StartUpload();
                // Remove event handler
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                IsInternetConnectivityEventHandlerAttached = false;
            }
        }

        public void StartDownload()
        {

        }

        public void FirstTimeDownload()
        {

        }

        /// <summary>
        /// Throws InvalidCommandException for Guid.Empty.
        /// </summary>
        protected void ValidateGuid(Guid value)
        {
            if (value == Guid.Empty)
            {
                throw new InvalidCommandException("Guid not valid");
            }
        }

        /// <summary>
        /// Validates string not null or empty
        /// </summary>
        /// <param name="value"></param>
        protected void ValidateString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidCommandException("String not valid");
            }
        }

        /// <summary>
        /// Passes only when object1 is strictly greater. For example, 5 against 3 passes, while 3
        /// against 3 or 2 against 3 throws.
        /// </summary>
        protected void ValidateGreaterThan(IComparable object1, IComparable object2)
        {
            if (object1.CompareTo(object2) <= 0)
            {
                throw new InvalidCommandException("object1 is less than or equal object2");
            }
        }

        /// <summary>
        /// Wraps a single assembly for RegisterAllCommandHandlers. Calling it again with the same
        /// assembly throws on the first duplicate.
        /// </summary>
        public static void RegisterCommandHandlers(Assembly assembly)
        {
            RegisterAllCommandHandlers(new[] { assembly });
        }

        public static void RegisterAllCommandHandlers(IEnumerable<Assembly> assemblies)
        {
            // Finds every concrete class that implements ICommandHandler<T> for some T.
            Type commandHandlerOpenGenericType = typeof(ICommandHandler<>);
            var commandHandlerTypes = new List<TypeInfo>();
            foreach (var assembly in assemblies)
            {
                commandHandlerTypes.AddRange(assembly.DefinedTypes
                    .Where(x => x.IsClass && !x.IsAbstract && x.ImplementedInterfaces.Any(i => i.GetTypeInfo().IsGenericType && i.GetGenericTypeDefinition() == commandHandlerOpenGenericType)));
            }

            foreach (var commandHandlerType in commandHandlerTypes)
            {
                // A class that implements ICommandHandler<A> and ICommandHandler<B> is registered
                // as the handler for both A and B.
                var commandTypes = commandHandlerType.ImplementedInterfaces.Where(i => i.GetTypeInfo().IsGenericType && i.GetGenericTypeDefinition() == commandHandlerOpenGenericType).Select(x => x.GetTypeInfo().GenericTypeArguments.FirstOrDefault()).ToList();
                foreach (var commandType in commandTypes)
                {
                    // Each command type may have exactly one handler. A second one, even from
                    // another assembly, throws. Entries added before the duplicate stay
                    // registered.
                    if (commandHandlers.ContainsKey(commandType))
                    {
                        throw new InvalidOperationException("Command of type [" + commandType.Name + "] is registered to multiple command handlers.");
                    }

                    commandHandlers.Add(commandType, commandHandlerType.AsType());
                }
            }
        }

        #endregion Handle Commands

        #region Private Methods

        /// <summary>
        /// Static map from command type to handler class. It is filled by registration and read by
        /// ExecuteCommand through the command's exact runtime type.
        /// </summary>
        private static Dictionary<Type, Type> commandHandlers = new Dictionary<Type, Type>();

        private void ExecuteCommand(ICommand command)
        {
            // The transaction opens before the handler lookup. Commit runs only when Execute
            // returns without throwing.
            AppSingleton.Instance.Session.BeginTransaction();
            try
            {
                var type = command.GetType();
                if (!commandHandlers.ContainsKey(type))
                {
                    throw new InvalidOperationException("Could not find command handler for command type [" + type.Name + "]");
                }
                // A new handler is built for each command, with the session passed as its one
                // constructor argument. Handler classes therefore need a constructor that takes the
                // session.
                ICommandHandler commandHandler = Activator.CreateInstance(commandHandlers[type], AppSingleton.Instance.Session) as ICommandHandler;
                commandHandler.Execute(command);
                AppSingleton.Instance.Session.Commit();
            }
            catch
            {
                AppSingleton.Instance.Session.RollBack();
                throw;
            }
        }

        #endregion Private Methods
    }
}
