/*
 * Keeps one timer per id in a dictionary, each with a start, an end and an optional automatic end.
 * Starting records the current time, stopping records an end capped at the automatic end, and
 * CheckAutomaticTimers stops every running timer whose automatic end has passed. All dictionary
 * reads and writes happen under one lock, and LoadFromDb rebuilds a timer from stored times.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public class TimerManager
    {
        /// <summary>
        /// Guards currentTimers; a C# lock is reentrant on the same thread, so methods that call
        /// each other while holding it do not deadlock.
        /// </summary>
        private object locker = new object();

        public TimerManager()
        {
            Platform.Console.WriteLine("Timer here");
        }

        /// <summary>
        /// Dictionary for holding timers for each target
        /// </summary>
        Dictionary<Guid, Timer> currentTimers = new Dictionary<Guid, Timer>();

        public void StartTimer(Guid id)
        {
            lock (locker)
            {
                // Restarting an existing timer resets its start to now and clears its end, but
                // keeps any automatic end already set.
                if (currentTimers.ContainsKey(id))
                {
                    currentTimers[id].StartTime = DateTime.Now;
                    currentTimers[id].EndTime = null;
                    return;
                }

                Add(id);
            }
        }

        public void StartTimer(Guid id, DateTime? automaticEnd)
        {
            StartTimer(id);

            lock (locker)
            {
                // Overwrites any earlier automatic end; null removes it.
                currentTimers[id].AutomaticEndTime = automaticEnd;
            }
        }

        // Checking automatic time ends and setting status if we are received a time end in past
        public bool CheckAutomaticTimers()
        {
            var find = false;

            // Where is deferred, so this filter actually runs at ToList below, inside the lock.
            var timers = currentTimers.Where(x =>
                    x.Value.AutomaticEndTime.HasValue
                        && x.Value.AutomaticEndTime.Value <= DateTime.Now
                        && x.Value.EndTime == null)
                    .Select(x => new { x.Value.Id });

            lock (locker)
            {
                foreach (var timer in timers.ToList())
                {
                    StopTimer(timer.Id);
                    find = true;
                }
            }

            return find;
        }

        public void StopTimer(Guid id)
        {
            lock (locker)
            {
                if (currentTimers.ContainsKey(id))
                {
                    Platform.Console.WriteLine("Automatic End: " + currentTimers[id].AutomaticEndTime.ToString());
                    // The automatic end is used when set, but never later than now: with an
                    // automatic end of 10:05, a stop at 10:02 records 10:02; with 09:55, it
                    // records 09:55.
                    var endTime = currentTimers[id].AutomaticEndTime.GetValueOrDefault(DateTime.Now);
                    if (endTime > DateTime.Now)
                        endTime = DateTime.Now;

                    currentTimers[id].EndTime = endTime;
                }
            }
        }

        public void ClearTimer(Guid id)
        {
            lock (locker)
            {
                if (currentTimers.ContainsKey(id))
                {
                    currentTimers[id].StartTime = null;
                    currentTimers[id].EndTime = null;
                    currentTimers.Remove(id);
                }
            }
        }

        private void Add(Guid id)
        {
            lock (locker)
            {
                var timer = new Timer(
                    id,
                    DateTime.Now,
                    null);

                currentTimers.Add(id, timer);
            }
        }

        /// <summary>
        /// Checks time is running
        /// </summary>
        public bool IsTimerRunning(Guid id)
        {
            lock (locker)
            {
                return currentTimers.ContainsKey(id) && currentTimers[id].StartTime.HasValue &&
                    !currentTimers[id].EndTime.HasValue;
            }
        }

        /// <summary>
        /// Gets the elapsed seconds of a timer
        /// </summary>
        public int ElapsedTimeInSeconds(Guid id)
        {
            lock (locker)
            {
                if (currentTimers.ContainsKey(id))
                {
                    // A missing start or end counts as now; for example, start 10:00:00 and end
                    // 10:01:29.6 give 89.6 seconds, rounded to 90, and midpoints round to even.
                    var r = currentTimers[id].EndTime.GetValueOrDefault(DateTime.Now)
                        - currentTimers[id].StartTime.GetValueOrDefault(DateTime.Now);

                    return (int)Math.Round(r.TotalSeconds);
                }
            }
            // An unknown id gives 0, the same as a timer with neither start nor end.
            return 0;
        }

        public bool IsTimerStopped(Guid id)
        {
            lock (locker)
            {
                return currentTimers.ContainsKey(id) && currentTimers[id].EndTime.HasValue;
            }
        }

        /// <summary>
        /// Load an stopped timestamp from database
        /// </summary>
        /// <param name="id">Target PiR Id</param>
        /// <param name="endTime">Timestamp end from database.</param>
        public void LoadFromDb(Guid id, DateTime? startTime, DateTime? endTime)
        {
            // The stored end becomes the automatic end and the stored start replaces now.
            // CheckAutomaticTimers then stops the timer at that end if it lies in the past, so a
            // finished record comes back stopped with its stored times, while a null end leaves it
            // running from the stored start.
            StartTimer(id, endTime);

            lock (locker)
            {
                currentTimers[id].StartTime = startTime;
            }
            
            CheckAutomaticTimers();
        }

        /// <summary>
        /// Check if exists timer value in the currenttimers list.
        /// </summary>
        /// <returns><c>true</c>, if a timer exists, <c>false</c> otherwise.</returns>
        /// <param name="targetId">Target identifier.</param>
        public bool Exists(Guid targetId)
        {
            lock (locker)
            {
                return currentTimers.ContainsKey(targetId);
            }
        }
    }
}
