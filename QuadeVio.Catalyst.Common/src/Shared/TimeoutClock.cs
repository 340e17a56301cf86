/*
 * Tracks the time since the last user action and raises TimedOut once that time reaches the
 * configured number of minutes. Start records the first action time and launches a loop that
 * checks every 10 seconds. Reset moves the action time forward while the clock runs, and Stop
 * clears it and ends the loop after the current wait. After firing, CheckTimeout restarts the
 * count from now, so the event repeats every full interval until a Reset arrives.
 */
using System;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Shared
{
	public class TimeoutClock
    {
        /// <summary>
        /// The default is 20 minutes, or 5 in demo mode, and SetTimeout overrides either value.
        /// </summary>
        private int TIMEOUT_IN_MINUTES = 20;
        bool isRunable = false;
        protected DateTime? lastActionTime = null;

        public event EventHandlers.TimedOutEventHandler TimedOut;
		
        public TimeoutClock(bool demoMode)
        {
			if(demoMode){
				TIMEOUT_IN_MINUTES = 5;
			}
        }

        public void SetTimeout(int timeOut = 20)
        {
            TIMEOUT_IN_MINUTES = timeOut;
        }

        private async void BackgoundWorker()
        {
            while (isRunable)
            {
                await Task.Delay(10 * 1000); // thread wakes every 10 seconds
                CheckTimeout();
            }
        }

        public void Start()
        {
            // Start does nothing while the loop runs, or while an action time is still set, so it
            // starts only a clock that is fresh or has been stopped.
            if (isRunable)
                return;

            if (!lastActionTime.HasValue)
            {
                lastActionTime = DateTime.Now;
                isRunable = true;
                Task.Factory.StartNew(BackgoundWorker);
            }
        }

        public void Stop()
        {
            lastActionTime = null;
            isRunable = false;
        }

        /// <summary>
        /// Ignored until Start has run, so activity before Start can't begin a count.
        /// </summary>
        public void Reset()
        {
            if (lastActionTime.HasValue)
            {
                lastActionTime = DateTime.Now;
            }
        }

        public void CheckTimeout()
        {
            // Compares fractional minutes, so 20.05 minutes against a timeout of 20 fires. With no
            // action time, ElapsedTime gives -1, which never reaches a timeout of zero or more.
            if (ElapsedTime() >= TIMEOUT_IN_MINUTES)
            {
                lastActionTime = DateTime.Now;
                if (TimedOut!=null)
                    TimedOut(this, new EventArgs());
            }
        }

        private double ElapsedTime()
        {
            var now = DateTime.Now;
            var diff = now - lastActionTime;
            return diff != null ? diff.Value.TotalMinutes : -1;
        }

        public override string ToString()
        {
            // The current value is elapsed minutes, or -1 while the clock is stopped.
            return $"TimeoutClock: {TIMEOUT_IN_MINUTES} interval, {ElapsedTime()} current";
        }
    }
}
