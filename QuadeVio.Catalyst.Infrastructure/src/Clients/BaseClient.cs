/*
 * Shared base for the sync clients: it holds the unit of work they read and write through and
 * supplies helpers for last-sync timestamps, batch counts, timing logs and exception logging.
 * Subclasses pass their IUnitOfWork to the constructor, and the helpers keep no state of their
 * own.
 */
using System;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public abstract class BaseClient
    {
        protected IUnitOfWork unitOfWork;

        public BaseClient(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Returns the queue entry's last update time as local-time ticks in a string. It returns
        /// an empty string when no entry exists for the student or the stored date is
        /// DateTime.MinValue.
        /// </summary>
        protected string GetStudentLastSyncDate(Guid studentCaseId)
        {
            var student = unitOfWork.QueueRepository.GetById(studentCaseId);
            if (student == null)
            {
                return "";
            }

            var UpdateDateTimeOffset = student.LastUpdateDate.DateTime;
            if (UpdateDateTimeOffset == DateTime.MinValue)
            {
                return "";
            }
            var localTime = UpdateDateTimeOffset.ToLocalTime();
            long ticks = localTime.Ticks;
            return ticks.ToString();
        }

        /// <summary>
        /// Gives the number of requests needed to fetch total items batchSize at a time, rounding
        /// up. (50, 120) gives 2 full batches plus 1 for the remaining 20, so 3; (50, 100) gives 2;
        /// any total up to batchSize, including 0, gives 1. batchSize must be positive whenever
        /// total exceeds it, since it is then divided by.
        /// </summary>
        public int CalculateBatches(int batchSize, int total)
        {
            // No pagination needed -- request all if batch size is greater than total.
            int batches = 1;

            if (total > batchSize)
            {
                batches = total / batchSize;

                // 0 remainder requires there to be a batch for 1 -> batchSize shared across both.
                if (total % batchSize > 0)
                {
                    batches++;
                }
            }

            return batches;
        }

        public void DebugLog(string methodName, string url, int count, string variableName)
        {
        }

        /// <summary>
        /// Writes an error-level log only when the call took more than 20 seconds; faster calls
        /// leave no trace. The text uses TimeSpan components, so hours are not shown: 1h 2m 3s
        /// prints as "2m 3s 0ms".
        /// </summary>
        public void HttpCallLog(string callName, TimeSpan ts, Guid organizationId, Guid studentCaseId)
        {
            var elapsedSeconds = ts.TotalSeconds;

            string elapsedTime = String.Format("{0}m {1}s {2}ms", ts.Minutes, ts.Seconds, ts.Milliseconds);

            if (elapsedSeconds > 20)
            {
                string log = "HttpCallLog : " + callName + "ElapsedTime : " + elapsedTime + "OrgId " + organizationId.ToString() + " StudentId " + studentCaseId.ToString();
                Log.Error(log);
            }
        }

        /// <summary>
        /// Unlike the overload above, writes to the console on every call regardless of duration,
        /// through Console rather than Serilog.
        /// </summary>
        public void HttpCallLog(string callName, TimeSpan ts, Guid? organizationId)
        {
            string elapsedTime = String.Format("{0}m {1}s {2}ms", ts.Minutes, ts.Seconds, ts.Milliseconds);
            Console.WriteLine("=============== " + callName + " ===============");
            Console.WriteLine("Organization ID : " + organizationId + "\nRunTime " + elapsedTime);
        }
        public void HttpCallLog(string callName, TimeSpan ts, string count)
        {
            string elapsedTime = String.Format("{0}m {1}s {2}ms", ts.Minutes, ts.Seconds, ts.Milliseconds);
            Console.WriteLine("=============== " + callName + " ===============");
            Console.WriteLine("Count : " + count + "\nRunTime " + elapsedTime);
        }

        /// <summary>
        /// Logs at error level with the exception attached; callers such as GetBehaviorAsync then
        /// log the same exception again themselves.
        /// </summary>
        public void TrackException(Exception exception, string functionName)
        {
            string log = "HttpCallLog : " + "Message " + exception.Message + " Function Name " + functionName;
            Log.Error(exception, log);
        }
    }
}
