/*
 * Runs named asynchronous actions on a repeating interval, with at most three running at once. The
 * loop started by Start wakes on each interval or on TriggerImmediately and tries every registered
 * action through StartSyncAction. That method refuses actions already running or over their
 * failure limit, queues them when all slots are busy, and otherwise runs them on the thread pool.
 * When a run ends its slot is released and DequeueNext starts the next queued action that is still
 * registered. Each outcome is reported through the action's Notify callback.
 */
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.V1.Services
{
    public class Scheduler
    {
        public class ScheduleEventArgs : EventArgs
        {
            public ScheduleEvent Event;
            /// <summary>
            /// Set only for Refused events.
            /// </summary>
            public string Details;

            public ScheduleEventArgs()
            {
            }
        }

        public enum ScheduleEvent
        {
            None,
            Queued,
            Refused,
            Started
        }

        /// <summary>
        /// Wait between passes; the queue backoff doubles it and this class never shortens it.
        /// </summary>
        private TimeSpan interval;
        private ConcurrentDictionary<string, ScheduledActionContainer> actions;
        private AutoResetEvent trigger;
        private CancellationTokenSource cts;
        /// <summary>
        /// Zero or negative disables the failure limit.
        /// </summary>
        private int maxFailures;

        /// <summary>
        /// Read and changed only under lock_obj.
        /// </summary>
        private int numberRunning = 0;
        private int maxNumberRunning = 3;
        /// <summary>
        /// Queue length that triggers a backoff; it doubles each time it is reached.
        /// </summary>
        private int queueBackoffLimit = 20;

        private object lock_obj;

        /// <summary>
        /// Can hold the same container more than once, because every pass that finds no free slot
        /// enqueues it again.
        /// </summary>
        private ConcurrentQueue<ScheduledActionContainer> queue;

        private class ScheduledActionContainer
        {
            public string Name;
            public Func<Task> Action;
            public Task Instance;
            public int FailureCount;
            public EventHandler<ScheduleEventArgs> Notify;
        }

        /// <summary>
        /// The interval defaults to 45 seconds; the default maxFailures of -1 means no failure
        /// limit.
        /// </summary>
        public Scheduler(TimeSpan? interval = null, int maxFailures = -1)
        {
            this.interval = ( interval == null ? TimeSpan.FromSeconds(45) : interval.Value);
            this.actions = new ConcurrentDictionary<string, ScheduledActionContainer>();
            this.trigger = new AutoResetEvent(false);
            this.cts = new CancellationTokenSource();
            this.maxFailures = maxFailures;
            this.queue = new ConcurrentQueue<ScheduledActionContainer>();
            this.numberRunning = 0;
            this.maxNumberRunning = 3;
            this.lock_obj = new object();
        }

        /// <summary>
        /// Stops any earlier loop, then starts a new one with its own token. When no earlier loop
        /// is waiting, the Set from Stop leaves the AutoResetEvent signaled, so the new loop's
        /// first pass runs without waiting.
        /// </summary>
        public void Start()
        {
            Stop();
            this.cts = new CancellationTokenSource();
            var token = cts.Token;

            Task.Run(() =>
            {
                while (true)
                {
                    // Returns on a Set or after the interval, whichever comes first. The interval
                    // is read again on each pass, so a backoff applies to the next wait.
                    trigger.WaitOne(interval);
                    if (token.IsCancellationRequested) break;
                    foreach (var scheduledAction in actions)
                    {
                        StartSyncAction(scheduledAction.Value);
                    }
                }
            }).ConfigureAwait(false);
        }

        public void Stop()
        {
            // Cancels first, then wakes the loop so it sees the cancellation instead of sleeping
            // out the interval.
            cts?.Cancel();
            TriggerImmediately();
            cts?.Dispose();
            cts = null;
        }

        public void TriggerImmediately()
        {
            trigger.Set();
        }

        public void AddAction(string name, Func<Task> action, bool runImmediately = true)
        {
            AddAction(name, action, (object sender, ScheduleEventArgs args) => { }, runImmediately);
        }

        /// <summary>
        /// Notify is never null, because the shorter overload passes an empty handler. With
        /// runImmediately the action starts before it is registered. Replacing an existing name
        /// drops the old container without stopping its task, and the new container starts with a
        /// failure count of zero.
        /// </summary>
        public void AddAction(string name, Func<Task> action, EventHandler<ScheduleEventArgs> callback, bool runImmediately = true)
        {
            ScheduledActionContainer schedulerEntry = new ScheduledActionContainer()
            {
                Name = name,
                Action = action,
                Notify = callback
            };

            if (runImmediately)
            {
                StartSyncAction(schedulerEntry);
            }

            actions.TryRemove(name, out ScheduledActionContainer value);
            actions.TryAdd(name, schedulerEntry);
        }

        public void RemoveAction(string name)
        {
            // Does not stop a running task; any queued copies are skipped when DequeueNext reaches
            // them.
            actions.TryRemove(name, out ScheduledActionContainer value);
        }

        /// <summary>
        /// Queued containers whose name is no longer registered are skipped by recursing to the
        /// next one; the chosen container starts on a new thread-pool task.
        /// </summary>
        private void DequeueNext()
        {
            if (queue.TryDequeue(out ScheduledActionContainer next))
            {
                if (actions.ContainsKey(next.Name))
                {
                    Task.Run(() =>
                    {
                        return StartSyncAction(next);
                    });
                }
                else
                {
                    //Get Next
                    DequeueNext();
                }
            }
        }

        private bool StartSyncAction(ScheduledActionContainer container)
        {
            // A Task.Run over an async lambda reports WaitingForActivation until the awaited work
            // finishes, so this check stops an action from overlapping with itself.
            if (container.Instance?.Status == TaskStatus.Running ||
                container.Instance?.Status == TaskStatus.WaitingForActivation)
            {
                container.Notify(this, new ScheduleEventArgs() { Event = ScheduleEvent.Refused, Details = string.Format("Error: {0} {1}", container.FailureCount, container.Instance.Status) });
                return false;
            }

            if (maxFailures > 0)
            {
                // The failure count is never reset after a success. With maxFailures 3, every
                // attempt after the fourth failure is refused.
                if (container.FailureCount > maxFailures)
                {
                    container.Notify(this, new ScheduleEventArgs() { Event = ScheduleEvent.Refused, Details = string.Format("Error: {0} {1}", container.FailureCount, container.Instance.Status) });
                    return false;
                }
            }

            bool wasQueued = false;

            lock (lock_obj)
            {
                if(numberRunning >= maxNumberRunning)
                {
                    queue.Enqueue(container);
                    // For example, when the queue reaches 20 entries the interval goes from 45 to
                    // 90 seconds and the limit rises to 40.
                    if (queue.Count >= queueBackoffLimit)
                    {
                        this.interval = TimeSpan.FromTicks(this.interval.Ticks * 2);
                        queueBackoffLimit = queueBackoffLimit * 2;
                    }
                    wasQueued = true;
                }
                else
                {
                    numberRunning += 1;
                }
            }

            if (wasQueued)
            {
                container.Notify(this, new ScheduleEventArgs() { Event = ScheduleEvent.Queued });
                return false;
            }

            container.Notify(this, new ScheduleEventArgs() { Event = ScheduleEvent.Started });

            // Exceptions from the action are counted and logged, not rethrown. The finally block
            // frees the slot and starts the next queued action whether or not the run failed.
            container.Instance = Task.Run(async () =>
            {
                try
                {
                    await container.Action();
                }
                catch (Exception ex)
                {
                    container.FailureCount++;
                    Platform.Console.WriteLine("Exception in scheduled sync task " + container.Name + " :: " + ex.Message);
                    Log.Error(ex, "Exception in scheduled sync task");
                }
                finally
                {
                    lock(lock_obj)
                    {
                        numberRunning -= 1;
                    }

                    DequeueNext();
                }
            });

            return true;
        }
    }
}
