/*
 * Runs a background loop that polls the repository's dirty count and the remote connection, then
 * reports them through events. The loop starts in the constructor and never ends; Start and Stop
 * only flip IsRunning, which the loop checks at each step. Interval is set in seconds and stored
 * in milliseconds, and one pass of the loop waits one full interval.
 */
using QuadeVio.Catalyst.Shared.EventHandlers;
using System;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.V1.Network;
using Newtonsoft.Json;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.Services
{
	public class SyncService : ISyncService
	{
		public event ConnectionChangedEventHandler ConnectionChanged = delegate { };
		public event NetworkActivityHandler NetworkActivityChanged = delegate { };
		public event DirtyCountChangedHandler DirtyCountChanged = delegate { };
	    public event EventHandler PlatformSpecificCallback = delegate { };
        private static readonly int MULTIPLIER = 1000;
		/// <summary>
		/// The default is 90 s, stored as 90000 ms; setting Interval to 30 stores 30000.
		/// </summary>
		private static int _interval = 90 * MULTIPLIER;
		public static int Interval
		{
			get
			{
				return _interval / MULTIPLIER;
			}
			set
			{
				_interval =  value * MULTIPLIER;
			}
		}

		private ConnectionState currentConnectionState;
		private readonly IRemoteAPI remoteAPI;
		private int currentDirtyCount;

		public bool IsRunning { get; set; }
		public SyncService() : this(new RemoteAPI())
		{
		}
		public SyncService(IRemoteAPI remoteAPI)
		{
			this.remoteAPI = remoteAPI;
			// Starting at -1 makes the first real count differ, so the first check always raises
			// DirtyCountChanged unless the repository itself returns -1.
			currentDirtyCount = -1;

			// BackgoundWorker is async void, so the task ends at its first await and Wait returns
			// at once rather than blocking on the loop.
			Task.Factory.StartNew(BackgoundWorker, System.Threading.CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default).Wait();
		}

		private async void BackgoundWorker()
		{
			// The first poll comes about 10 s after construction.
			await Task.Delay(10000);

			while (true)
			{
				// While stopped, the loop adds a quarter-interval wait before it checks the flag
				// again.
				if (!IsRunning)
					await Task.Delay(_interval / 4);

				if (IsRunning)
				{
					NetworkActivityChanged.Invoke(this, true);
                    NetworkActivityChanged.Invoke(this, false);
				    CheckForUnSyncedData();

				    // Only the platform callback is wrapped, so its exceptions are logged and do
				    // not stop the loop.
				    TryActionAndLogError(() =>
				    {
				        PlatformSpecificCallback.Invoke(this, new EventArgs());
				    });
				}

			    // Four quarter waits make one interval: 90000 / 4 = 22500 ms each.
			    for (int i = 0; i < 4; i++)
			    {
			        await Task.Delay(_interval / 4);
			    }

				if (IsRunning)
				{
					NetworkActivityChanged.Invoke(this, true);

					CheckConnection();
					CheckForUnSyncedData();

					NetworkActivityChanged.Invoke(this, false);
				}
			}
		}

		private void CheckForUnSyncedData()
		{
			if(!IsRunning)
				return;
			
			var dirtyTableCount = AppSingleton.Repository.GetDirtyCount();
            // The event fires only when the count changes.
            if (dirtyTableCount == currentDirtyCount)
				return;

			currentDirtyCount = dirtyTableCount;
		    DirtyCountChanged.Invoke(this, dirtyTableCount);
		}

		public void Start()
		{
		    SyncLog.Write($"Started Sync Service");
            AppSingleton.Instance.DisplayAdditionalUserAlert("Info", "Sync Service started");
            IsRunning = true;
		}

		/// <summary>
		/// Stopping does not end the loop; it keeps ticking and skips its work.
		/// </summary>
		public void Stop()
		{
            AppSingleton.Instance.DisplayAdditionalUserAlert("Info", "Sync Service stopped");
            IsRunning = false;
		}

		private void CheckConnection()
		{
			var connectionResult = remoteAPI.GetConnectionState();

			currentConnectionState = connectionResult;
			ConnectionChanged.Invoke(this, new ConnectionChangedEventArgs(connectionResult));
		}

        private void TryActionAndLogError(System.Action action)
        {
            try
            {
                action();
            }
            catch (Exception er)
            {
                Serilog.Log.Error(er, "Sync Try Action SyncService line 166");
                AppSingleton.Instance.LogError(er);
            }
        }

        public void SendLocalDbToBELVEVIO(Guid orgainizationId)
        {
            remoteAPI.SendDatabaseFile(orgainizationId);
        }

        /// <summary>
        /// The log files are cleared only after SendLogFiles returns.
        /// </summary>
        public void SendLogsToBELVEVIO(Guid orgainizationId)
        {
            //send log files
            remoteAPI.SendLogFiles(orgainizationId);

            //delete log file 
            Log.Clear();
            SyncLog.Clear();
        }
    }
}
