/*
 * Queues commands and runs them in batches, journalling each one before it is executed. Handlers
 * are found at start-up by scanning assemblies for classes that implement ICommandHandler<T>, and
 * are stored in a static map from exact command type to handler type. Flush first writes each
 * queued command to the event log in both stores. Commands that fail there go back on the queue,
 * while the rest run through new handler instances inside a single session transaction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using Newtonsoft.Json;
using System.Diagnostics;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using Device = Xamarin.Forms.Device;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    /// <summary>
    /// The default instance takes its session from AppSingleton when it is first accessed, so that
    /// session must already exist.
    /// </summary>
    public class CommandBus
    {
        private readonly ConcurrentQueue<ICommand> commands = new ConcurrentQueue<ICommand>();
        /// <summary>
        /// Static and shared by every bus. Lookup uses the command's runtime type, so a subclass of
        /// a command is not routed to the base command's handler.
        /// </summary>
        static Dictionary<Type, Type> commandHandlers = new Dictionary<Type, Type>();
        private ISession session;
        private readonly ConcurrentDictionary<ICommand, Guid> sessionLogged = new ConcurrentDictionary<ICommand, Guid>();
        private static CommandBus instance;

        /// <summary>
        /// One static unit of work, shared by all instances, is used for the Realm copies of the
        /// event log.
        /// </summary>
        static UnitOfWork unitOfWork = new UnitOfWork();

        public static void RegisterCommandHandlers(Assembly assembly)
        {
            RegisterAllCommandHandlers(new[] { assembly });
        }

        public static CommandBus Instance { get { return instance ?? (instance = new CommandBus()); } }

        public static void UnRegisterCommandHandlers()
        {
            commandHandlers = new Dictionary<Type, Type>();
        }

        /// <summary>
        /// A non-abstract class that implements ICommandHandler&lt;A&gt; and
        /// ICommandHandler&lt;B&gt; is registered for both A and B. A duplicate throws after the
        /// earlier entries have already been added.
        /// </summary>
        public static void RegisterAllCommandHandlers(IEnumerable<Assembly> assemblies)
        {
            var commandHandlerOpenGenericType = typeof(ICommandHandler<>);

            // get all assembly defined types from the provided assemblies
            var assemblyDefinedTypes = new List<TypeInfo>();
            foreach (var assembly in assemblies)
            {
                assemblyDefinedTypes.AddRange(assembly.DefinedTypes.Where(x => x.IsClass && !x.IsAbstract && x.ImplementedInterfaces.Any(i =>
                {
                    var typeInfo = i.GetTypeInfo();

                    return typeInfo.IsGenericType && i.GetGenericTypeDefinition() == commandHandlerOpenGenericType;
                })));
            }

            // register the target commands and destination command handlers.
            foreach (var commandHandlerTypeInfo in assemblyDefinedTypes)
            {
                var commandTypes = commandHandlerTypeInfo.ImplementedInterfaces
                                                         .Where(
                                                             i =>
                                                             {
                                                                 var typeInfo = i.GetTypeInfo();

                                                                 return
                                                                     typeInfo.IsGenericType
                                                                     && i.GetGenericTypeDefinition() == commandHandlerOpenGenericType;
                                                             })
                                                         .Select(x => x.GetTypeInfo().GenericTypeArguments.FirstOrDefault())
                                                         .ToList();

                foreach (var commandType in commandTypes)
                {
                    if (commandHandlers.ContainsKey(commandType))
                    {
                        throw new InvalidOperationException("Command of type [" + commandType.Name +
                                                            "] is registered to multiple command handlers.");
                    }

                    commandHandlers.Add(commandType, commandHandlerTypeInfo.AsType());
                }
            }
        }

        private CommandBus()
        {
            session = AppSingleton.Instance.Session;
        }

        public CommandBus(ISession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Validate runs before the command is queued. Returning the bus allows chaining, as in
        /// Send(a).Send(b).Flush().
        /// </summary>
        public CommandBus Send(ICommand command)
        {
            command.Validate();
            commands.Enqueue(command);
            return this;
        }

        /// <summary>
        /// Nothing is executed until Flush runs. Commands are journalled first, then executed in
        /// queue order inside one transaction.
        /// </summary>
        public void Flush()
        {
            ICommand command = null;
            IList<ICommand> successfullyLogged = new List<ICommand>() ;
            IList<ICommand> failedLogging = new List<ICommand>();

            // Because of the Count check, commands enqueued while this loop runs are drained in
            // the same pass.
            while (commands.Count > 0)
            {
                if (commands.TryDequeue(out command))
                {
                    try
                    {
                        WriteToEventLog(command);
                        successfullyLogged.Add(command);                      
                    }
                    catch (Exception ex)
                    {
                        failedLogging.Add(command);
                        Serilog.Log.Error(ex, "Error writing command to event log");
                    }
                }
            }

            // Commands whose journalling failed are put back on the queue and are not executed in
            // this Flush; the next Flush tries them again.
            foreach(ICommand cmd in failedLogging)
            {
                commands.Enqueue(cmd);
            }

            session.BeginTransaction();

            // An exception from a handler rolls the transaction back and reaches the caller, as a
            // failed commit does.
            foreach(ICommand cmd in successfullyLogged)
            {
                try
                {
                    ExecuteCommand(cmd);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex);
                    session.RollBack();
                    throw;
               }
            }
           
            try
            {
                session.Commit();
                return;
            }
            catch(Exception)
            {
                session.RollBack(); 
                 throw;
            }
        }

        private void WriteToEventLog(ICommand command)
        {
            // Commands not meant for the server are not journalled, but Flush still counts them as
            // logged and executes them.
            if (!command.ShouldSendToServer) { return; }
            
            string commandType = command.GetType().Name;
            string commandText = Newtonsoft.Json.JsonConvert.SerializeObject(command);
            int utcOffset = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
            string deviceId = AppSingleton.Instance.DeviceInfo.UniqueIdentifier;
            // The same new Guid is the RealmId of the session entry and the Id of the Realm entry,
            // which links the two copies of one command.
            Guid realmId;
            bool inSession = sessionLogged.TryGetValue(command, out realmId);
            if (!inSession) { realmId = Guid.NewGuid(); }

            var eventLog = new Domain.EventLog
            {
                CommandType = commandType,
                DeviceId = deviceId,
                RealmId = realmId,
                TimeStamp = DateTime.Now,
                UTCOffset = Convert.ToInt64(utcOffset),
                CommandText = commandText
            };

            if (!inSession) { session.AddToEventLog(eventLog); sessionLogged[command] = realmId; }

            var eventLogRealm = new Domain.EventLogR()
            {
                Id = realmId.ToString(),
                CommandType = commandType,
                DeviceId = deviceId,
                TimeStamp = DateTimeOffset.Now,
                UTCOffset = Convert.ToInt64(utcOffset),
                CommandText = commandText,
            };
            unitOfWork.EventLogRepository.Save(eventLogRealm);
            sessionLogged.TryRemove(command, out realmId);
        }

        private void ExecuteCommand(ICommand command)
        {
            var type = command.GetType();
            if (!commandHandlers.ContainsKey(type))
            {
                throw new InvalidOperationException("Could not find command handler for command type [" + type.Name + "]");
            }

            // The handler must have a constructor that takes the session, and must implement the
            // non-generic ICommandHandler so that Execute can be called.
            var commandHandler = Activator.CreateInstance(commandHandlers[type], session) as ICommandHandler;
            commandHandler.Execute(command);
        }

        /// <summary>
        /// This also clears the static handler map and drops the instance. Handlers must be
        /// registered again before the next Flush, and commands still queued on this instance are
        /// discarded with it.
        /// </summary>
        public void Close() {
            session.Close();
            commandHandlers = new Dictionary<Type, Type>();
            instance = null;
        }
    }
}
